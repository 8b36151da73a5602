using MitaLor.SpectrumPC.Infrastructure.Events;

namespace MitaLor.SpectrumPC.Waterfall.Controllers
{
    /// <summary>
    /// WaterfallModule registers an implementation of this as one shared instance.
    /// </summary>
    public interface IWaterfallController
    {
        /// <summary>
        /// Opens the .wfl files among the given files, each in a new window in MainRegion.
        /// </summary>
        void OnOpenFiles(FileOpenEventArgs args);
    }
}
