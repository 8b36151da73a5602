using System.Windows.Forms;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// Something drawn over a D3DGraph's plots, such as a cursor. The graph hands it the device
    /// resources, span changes, mouse and keys; any of the input handlers may set handled to keep
    /// the graph from acting on the same input.
    /// </summary>
    public abstract class GraphAdornment
    {
        //
        // The graph this adornment belongs to; set through Graph by GraphAdornmentCollection
        protected D3DGraph graph;

        public D3DGraph Graph
        {
            get
            {
                return graph;
            }
            set
            {
                graph = value;
            }
        }

        /// <summary>
        /// Whether the adornment is drawn.
        /// </summary>
        public abstract bool Visible { get; set; }

        /// <summary>
        /// Creates the device resources. Called when the device is created or reset, and when the
        /// adornment joins a graph whose device exists.
        /// </summary>
        public abstract void AllocateD3DResources(Device d3dDevice);

        /// <summary>
        /// Releases the device resources before the device is reset or disposed.
        /// </summary>
        public abstract void DestroyD3DResources(Device d3dDevice);

        /// <summary>
        /// Draws the adornment; called between BeginScene and EndScene with the World transform
        /// mapping axis values into the graph bounds.
        /// </summary>
        public abstract void Render(Device d3dDevice);

        public virtual void OnXSpanChanged()
        {
        }

        public virtual void OnYSpanChanged()
        {
        }

        public virtual void OnMouseDown(MouseEventArgs args, ref bool handled)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs args, ref bool handled)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs args, ref bool handled)
        {
        }

        public virtual void ProcessKey(Keys key, ref bool handled)
        {
        }

        public virtual void OnKeyDown(KeyEventArgs e, ref bool handled)
        {
        }

        public virtual void OnKeyUp(KeyEventArgs e, ref bool handled)
        {
        }
    }
}
