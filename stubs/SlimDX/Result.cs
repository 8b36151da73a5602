// Stand-in for SlimDX's Result (SlimDX is not served): the outcome code of a Direct3D call, compared
// against the codes in SlimDX.Direct3D9.ResultCode. Only what SpectrumPC's code calls.
namespace SlimDX {

    /// <summary>
    /// The result of a Direct3D call, wrapping its HRESULT.
    /// </summary>
    public struct Result {
        private readonly int code;

        /// <summary>
        /// Creates a result from an HRESULT.
        /// </summary>
        public Result(int code) {
            this.code = code;
        }

        public static bool operator ==(Result left, Result right) {
            return left.code == right.code;
        }

        public static bool operator !=(Result left, Result right) {
            return left.code != right.code;
        }

        public override bool Equals(object obj) {
            return obj is Result && ((Result)obj).code == code;
        }

        public override int GetHashCode() {
            return code;
        }
    }
}
