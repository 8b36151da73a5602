// Stand-in for the theme settings of the Actipro WPF suite (ActiproSoftware.Windows.Themes), written
// from their callers in this repository. The stand-in draws with the plain WPF styles, so the theme
// settings are only kept: whether native controls are themed and the name of the current theme; a
// theme catalog has nothing to register.

namespace ActiproSoftware.Windows.Themes
{
    /// <summary>
    /// The application's theme settings.
    /// </summary>
    public static class ThemeManager
    {
        /// <summary>
        /// Whether the native WPF controls take the current theme.
        /// </summary>
        public static bool AreNativeThemesEnabled { get; set; }

        /// <summary>
        /// The name of the current theme (a <see cref="ThemeName"/> as text).
        /// </summary>
        public static string CurrentTheme { get; set; }
    }

    /// <summary>
    /// Names of the themes.
    /// </summary>
    public enum ThemeName
    {
        Office2010Black
    }

    /// <summary>
    /// The catalog of the Office themes.
    /// </summary>
    public class ThemesOfficeThemeCatalog
    {
    }

    /// <summary>
    /// Registers the theme catalog <typeparamref name="T"/> with the <see cref="ThemeManager"/>.
    /// </summary>
    public abstract class ThemeCatalogRegistrarBase<T>
    {
        /// <summary>
        /// Registers the catalog: the stand-in draws with the plain WPF styles, so there is nothing
        /// to add.
        /// </summary>
        public static void Register()
        {
        }
    }
}
