/*
 * Declares a single Finished event, with plain EventArgs, for implementers.
 */
using System;

namespace VALRADOR.Expression.Interactivity
{
    public interface IInteraction
    {
        event EventHandler Finished;
    }
}
