using Microsoft.Practices.Prism.Events;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    /// <summary>
    /// Prism event carrying the Site that has just been closed.
    /// </summary>
    public class SiteClosedEvent : CompositePresentationEvent<Site>
    {
    }
}
