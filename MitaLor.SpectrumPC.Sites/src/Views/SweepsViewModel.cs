/*
 * An internal view model with no members other than an empty constructor.
 */
namespace MitaLor.SpectrumPC.Sites.Views
{
    internal class SweepsViewModel
    {
        public SweepsViewModel()
        {
        }
    }
}
