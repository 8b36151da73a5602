/*
 * Prism event carrying FileOpenEventArgs; it adds no members of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class FileOpenEvent : CompositePresentationEvent<FileOpenEventArgs>
    {
    }
}
