/*
 * Opens spectrogram files when a file-open event arrives and shows each one in its own window. The
 * constructor subscribes to FileOpenEvent and adds the .wfl filter to the file menu. OnOpenFiles
 * keeps only .wfl names and opens each as a waterfall data source. Open failures and per-data-file
 * load errors are recorded on the event args. Every file is attempted before any window is built;
 * each opened waterfall then gets a view in "MainRegion" and a view model. Closing the view takes
 * it out of the region, and the view model's Removed event disposes the waterfall.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using WaterfallModel = VALRADOR.Data.Waterfall.WaterfallDataSource;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Waterfall.ViewModels;
using MitaLor.SpectrumPC.Waterfall.Views;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Unity;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Waterfall.Controllers
{
    public class WaterfallController : IWaterfallController
    {
        private IUnityContainer container;
        private IRegionManager regionManager;
        private IEventAggregator eventAggregator;
        private IFileMenu fileMenu;
        private const string WaterfallDescription = "Spectrograms";
        private const string WaterfallExtension = ".wfl";

        public WaterfallController(IUnityContainer container, IRegionManager regionManager,
            IEventAggregator eventAggregator, IFileMenu fileMenu)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.fileMenu = fileMenu;

            // Every FileOpenEvent published after construction reaches OnOpenFiles, including
            // events carrying no .wfl names.
            eventAggregator.GetEvent<FileOpenEvent>().Subscribe(OnOpenFiles);
            fileMenu.RegisterFileExtension(new FileExtensionFilter(WaterfallDescription,WaterfallExtension));
        }

        public void OnOpenFiles(FileOpenEventArgs args)
        {
            // The extension is matched case-insensitively, so "scan.WFL" is kept, while
            // "scan.wfl.bak" is dropped because GetExtension returns ".bak".
            IEnumerable<string> waterfallFileNames =
                args.FileNames.Where(x => WaterfallExtension.Equals(Path.GetExtension(x), System.StringComparison.OrdinalIgnoreCase));

            // All files are opened first, so every failure is on args before the first window is
            // created.
            LinkedList<WaterfallModel> waterfallFiles = new LinkedList<WaterfallModel>();
            foreach (string fileName in waterfallFileNames)
            {
                WaterfallModel waterfall;
                try
                {
                    waterfall = WaterfallModel.Open(fileName, true);
                }
                catch (System.Exception e)
                {
                    // A file that cannot be opened yields one error with the exception message and
                    // gets no window; the loop goes on with the next name.
                    args.AddError(new FileNoticationMessage(fileName, e.Message));
                    continue;
                }

                // A partly loaded waterfall is still shown, and each failing data file is reported
                // under its own name with its exception message.
                if (waterfall.HasLoadErrors)
                {
                    foreach (FileNoticationMessage error in
                        waterfall.DataFileLoadErrors.Select(x => new FileNoticationMessage(x.FileName, x.Exception.Message)))
                    {
                        args.AddError(error);
                    }
                }
                waterfallFiles.AddLast(waterfall);
            }

            foreach (WaterfallModel waterfall in waterfallFiles)
            {
                WaterfallAnalysisView window = CreateViewWindow();
                WaterfallAnalysisViewModel vm = CreateViewModel(waterfall);
                // The view is already in the region when its DataContext is set.
                window.DataContext = vm;
            }
        }

        private WaterfallAnalysisView CreateViewWindow()
        {
            // "MainRegion" must already be registered with the region manager.
            IRegion mainRegion = regionManager.Regions["MainRegion"];
            WaterfallAnalysisView view = container.Resolve<WaterfallAnalysisView>();
            // Declared as null first so the lambda can refer to itself and unsubscribe after its
            // one run.
            EventHandler closedHandler = null;
            closedHandler = (o, e) =>
            {
                mainRegion.Remove(view);
                view.Closed -= closedHandler;
            };
            view.Closed += closedHandler;
            mainRegion.Add(view);
            return view;
        }

        private WaterfallAnalysisViewModel CreateViewModel(WaterfallModel waterfall)
        {
            WaterfallAnalysisViewModel vm = container.Resolve<WaterfallAnalysisViewModel>();
            vm.Waterfall = waterfall;
            // The title drops the directory and extension, e.g. "C:\data\scan1.wfl" gives "scan1".
            vm.Title = Path.GetFileNameWithoutExtension(waterfall.Filename);
            EventHandler viewModelRemoved = null;
            // The waterfall is disposed when the view model is removed, not when the window
            // closes. Waterfall is cleared before Dispose so the view model no longer holds the
            // source it is about to release.
            viewModelRemoved = (o, e) =>
            {
                vm.Waterfall = null;
                waterfall.Dispose();
                vm.Removed -= viewModelRemoved;
            };
            vm.Removed += viewModelRemoved;
            return vm;
        }
    }
}
