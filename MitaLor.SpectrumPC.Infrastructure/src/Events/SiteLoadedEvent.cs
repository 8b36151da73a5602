/*
 * Prism event whose payload is a Site; it adds no members.
 */
using Microsoft.Practices.Prism.Events;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class SiteLoadedEvent : CompositePresentationEvent<Site>
    {
    }
}
