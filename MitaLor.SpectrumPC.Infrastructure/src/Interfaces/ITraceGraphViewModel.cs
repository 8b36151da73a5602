namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// The view model of a trace graph.
    /// </summary>
    public interface ITraceGraphViewModel
    {
    }
}
