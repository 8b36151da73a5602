/*
 * An empty view model: it has only a parameterless constructor and holds no state.
 */
namespace MitaLor.SpectrumPC.Sites.Views
{
    public class SiteExplorerViewModel
    {
        public SiteExplorerViewModel()
        {
        }
    }
}
