using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using MitaLor.SpectrumPC.Common.Views;
using MitaLor.SpectrumPC.Infrastructure.Events;

namespace MitaLor.SpectrumPC.Common
{
    /// <summary>
    /// Opens HTML files, such as the quick start guide of the Help menu, each in an HtmlView in
    /// "MainRegion".
    /// </summary>
    public class CommonModule : IModule
    {
        private static readonly string[] HtmlExtensions = new string[] { ".html", ".htm" };

        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        public CommonModule(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            eventAggregator.GetEvent<FileOpenEvent>().Subscribe(OnFileOpen);
        }

        /// <summary>
        /// Takes the HTML files among those opened; files of other types are left to their modules.
        /// </summary>
        private void OnFileOpen(FileOpenEventArgs args)
        {
            foreach (string fileName in args.FileNames.Where(x => HtmlExtensions.Contains(Path.GetExtension(x), StringComparer.OrdinalIgnoreCase)))
            {
                IRegion mainRegion = regionManager.Regions["MainRegion"];
                HtmlView view = container.Resolve<HtmlView>();
                view.ViewModel.Title = Path.GetFileNameWithoutExtension(fileName);
                view.ViewModel.Source = new Uri(fileName);

                // The handler removes itself, so the closed view is taken out of the region once.
                EventHandler closedHandler = null;
                closedHandler = (o, e) =>
                {
                    mainRegion.Remove(view);
                    view.Closed -= closedHandler;
                };
                view.Closed += closedHandler;
                mainRegion.Add(view);
            }
        }
    }
}
