using System;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.SpectrumPC.Common.Views
{
    /// <summary>
    /// The HTML page shown by an <see cref="HtmlView"/>, and the title of its window.
    /// </summary>
    public class HtmlViewModel : ViewModelBase
    {
        private Uri source;
        private string title;

        /// <summary>
        /// The page to show.
        /// </summary>
        public Uri Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
                RaisePropertyChanged(() => Source);
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }
    }
}
