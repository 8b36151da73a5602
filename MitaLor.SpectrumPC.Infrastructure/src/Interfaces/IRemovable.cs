using System;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// A view model that is told when its view has been closed, so its owner can release what the
    /// view model holds.
    /// </summary>
    public interface IRemovable
    {
        /// <summary>
        /// Raises Removed.
        /// </summary>
        void Remove();

        event EventHandler Removed;
    }
}
