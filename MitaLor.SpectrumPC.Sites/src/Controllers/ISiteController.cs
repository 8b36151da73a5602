namespace MitaLor.SpectrumPC.Sites.Controllers
{
    /// <summary>
    /// The site controller, registered and resolved by SiteModule so that it exists from start-up
    /// and handles the site menus and tool windows.
    /// </summary>
    public interface ISiteController
    {
    }
}
