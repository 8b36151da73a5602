using System;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// The sender is typed as the Span whose range changed, instead of object.
    /// </summary>
    public delegate void SpanChangeEventHandler(Span sender, SpanEventArgs args);
}
