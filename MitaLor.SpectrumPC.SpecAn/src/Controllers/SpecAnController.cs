/*
 * Opens spectrum trace files into graph windows. The constructor subscribes OnOpenFiles to the
 * shared FileOpenEvent and registers the .peak and .avg filters with the file menu. OnOpenFiles
 * reads each matching file into a TraceViewModel and puts every trace that loads into one new
 * TraceAnalysisView. Both NewGraphWindow overloads go through CreateNewTracesView, which places
 * the view in "MainRegion" and takes it out again when the view closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Unity;
using VALRADOR.Windows.MVVM;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.SpecAn.Graph;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using VALRADOR.Data.IO;

namespace MitaLor.SpectrumPC.SpecAn.Controllers
{
    public class SpecAnController : ISpecAnController
    {
        const string TraceDescription = "Traces";
        const string XmlTraceExtension = ".tracex";

        const string O2TraceDescription = "Peak Traces";
        const string OldTraceExtension = ".peak";
        
        const string AverageTraceDescription = "Average Traces";
        const string AverageTraceExtension = ".avg";

        IUnityContainer container;
        IRegionManager regionManager;
        IEventAggregator eventAggregator;
        IFileMenu fileMenu;

        public SpecAnController(IUnityContainer container, IRegionManager regionManager, 
            IEventAggregator eventAggregator, IFileMenu fileMenu)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.fileMenu = fileMenu;

            // Every FileOpenEvent published after construction reaches OnOpenFiles, whichever
            // window raised it.
            eventAggregator.GetEvent<FileOpenEvent>().Subscribe(OnOpenFiles);

            fileMenu.RegisterFileExtension(new FileExtensionFilter(O2TraceDescription, OldTraceExtension));
            fileMenu.RegisterFileExtension(new FileExtensionFilter(AverageTraceDescription, AverageTraceExtension));
        }

        public void OnOpenFiles(FileOpenEventArgs args)
        {
            string[] exts = new string[] { OldTraceExtension, AverageTraceExtension };

            // Extensions are compared by exact string equality, so "a.PEAK" is skipped just like
            // "a.txt".
            var validFiles = args.FileNames.Where(x => exts.Contains(Path.GetExtension(x)));

            if (!validFiles.Any())
                return;

            LinkedList<TraceViewModel> models = new LinkedList<TraceViewModel>();

            foreach (string file in validFiles)
            {
                try
                {
                    ITraceReader reader = file.GetReader();
                    VALRADOR.Data.Trace trace = reader.ReadTrace();
                    models.AddLast(new TraceViewModel() { Name = Path.GetFileNameWithoutExtension(file), Trace = trace });
                }
                catch (Exception)
                {
                    // A failure is reported on args and the loop goes on, so one unreadable file
                    // does not stop the rest from loading.
                    args.AddError(new FileNoticationMessage(file, "The file format may be invalid or corrupted"));
                }
            }

            // No window opens when every file failed; with two files of which one reads, the new
            // window holds just that trace.
            if (models.Any())
            {
                var view = CreateNewTracesView();
                foreach (var item in models)
                    view.ViewModel.Traces.Add(item);
            }
        }

        public void NewGraphWindow()
        {
            CreateNewTracesView();
        }

        public void NewGraphWindow(TraceViewModel trace)
        {
            var view = CreateNewTracesView();
            view.ViewModel.Traces.Add(trace);
        }

        TraceAnalysisView CreateNewTracesView()
        {
            IRegion mainRegion = regionManager.Regions["MainRegion"];
            var view = container.Resolve<TraceAnalysisView>();

            // The handler starts as null so the lambda can refer to itself and detach after the
            // first close.
            EventHandler closedHandler = null;
            closedHandler = (o, e) =>
                {
                    mainRegion.Remove(view);
                    view.Closed -= closedHandler;
                };

            // The handler is attached before the view enters the region, so closing the view at
            // any point while it is shown removes it.
            view.Closed += closedHandler;

            mainRegion.Add(view);

            return view;
        }
    }
}
