/*
 * Declares a Raised event whose handlers receive InteractionRequestedEventArgs.
 */
using System;
namespace VALRADOR.Expression.Interactivity
{
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }
}
