using Microsoft.Practices.Prism.Events;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    /// <summary>
    /// Prism event published by File > Exit before the application shuts down; a subscriber sets
    /// Cancel to keep it running.
    /// </summary>
    public class ApplicationExitEvent : CompositePresentationEvent<ApplicationExitEventArgs>
    {
    }
}
