/*
 * Prism event with an untyped object payload; it adds no members.
 */
using Microsoft.Practices.Prism.Events;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class ShellLoaded : CompositePresentationEvent<object>
    {
    }
}
