using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Direct3D9
{
    /// <summary>
    /// Holds what all Direct3D 9 controls of the process share: the one Direct3D root.
    /// </summary>
    public sealed class D3D9Constants
    {
        private static readonly D3D9Constants instance = new D3D9Constants();

        private readonly Direct3D direct3D;

        private D3D9Constants()
        {
            direct3D = new Direct3D();
        }

        public static D3D9Constants Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The Direct3D root, created once per process.
        /// </summary>
        public Direct3D Direct3D
        {
            get
            {
                return direct3D;
            }
        }
    }
}
