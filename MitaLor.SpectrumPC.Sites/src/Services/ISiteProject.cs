/*
 * Exposes the site create, open, close and save commands, the current site, and whether one is
 * loaded.
 */
using System.Windows.Input;

namespace MitaLor.SpectrumPC.Sites.Services
{
    public interface ISiteProject
    {
        ICommand CreateSiteCommand { get; }
        ICommand OpenSiteCommand { get; }
        ICommand CloseSiteCommand { get; }
        ICommand SaveSiteCommand { get; }
        VALRADOR.Data.Site CurrentSite { get; }
        bool HasSite { get; }
    }
}
