using System;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// The sender is typed as the Span whose range changed, instead of object.
    /// </summary>
    public delegate void SpanChangeEventHandler(Span sender, SpanEventArgs args);

    /// <summary>
    /// Arguments of Span.SpanChanged; the sender holds the new range.
    /// </summary>
    public class SpanEventArgs : EventArgs
    {
    }
}
