// Stand-in for Prism 4's IActiveAware (Microsoft.Practices.Prism), written from its callers in this
// repository: views, view models and commands that know whether they are the active one.
using System;

namespace Microsoft.Practices.Prism
{
    /// <summary>
    /// An object that can be the active one of several, and tells when that changes.
    /// </summary>
    public interface IActiveAware
    {
        /// <summary>
        /// Whether the object is active.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Raised when <see cref="IsActive"/> changes.
        /// </summary>
        event EventHandler IsActiveChanged;
    }
}
