using System;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// One trace shown in a graph.
    /// </summary>
    public interface ITraceViewModel
    {
        bool Selected { get; set; }

        Trace Trace { get; }

        /// <summary>
        /// Raised when the trace's data or its look changes, so the graph redraws it.
        /// </summary>
        event EventHandler TraceChanged;
    }
}
