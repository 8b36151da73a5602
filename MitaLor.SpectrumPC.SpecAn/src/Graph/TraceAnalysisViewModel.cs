/*
 * View model of one trace analysis window. It owns the collection of traces and hands the same
 * instance to TraceGraphViewModel, so adds and removes made here reach the graph. Selection is
 * made exclusive: the collection handler clears the flag on incoming traces and selects the first
 * trace when none is selected, and the per-trace handler deselects the others when one becomes
 * Selected. Commands open files into the collection, remove a trace, move a trace to a new window
 * through the controller, and fit the graph span to a trace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using VALRADOR.Data;
using VALRADOR.Data.IO;
using VALRADOR.Windows.MVVM;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;
using MitaLor.SpectrumPC.SpecAn.Controllers;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    public class TraceAnalysisViewModel : ViewModelBase
    {
        string title = "Untitled Graph";
        ObservableCollection<ITraceViewModel> traces;
        ISpecAnController controller;
        IDialogService dialogService;
        ITraceViewModel selectedTrace;

        public DelegateCommand OpenFileCommand { get; private set; }
        public DelegateCommand<TraceViewModel> RemoveTraceCommand { get; private set; }
        public DelegateCommand<TraceViewModel> CreateNewViewCommand { get; private set; }
        public ICommand SnapSpanCommand { get; private set; }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public ITraceViewModel SelectedTrace
        {
            get { return selectedTrace; }
            set
            {
                if (selectedTrace != value)
                {
                    // The field is set before Selected is raised on the trace, so the resulting
                    // OnTracePropertyChanged call assigns the same value here and stops at the
                    // inequality check instead of recursing.
                    selectedTrace = value;

                    // Setting Selected triggers OnTracePropertyChanged, which clears Selected on
                    // every other trace in Traces.
                    if (selectedTrace != null && !selectedTrace.Selected)
                        selectedTrace.Selected = true;

                    TraceGraphViewModel.SelectedTrace = value;

                    RaisePropertyChanged(() => SelectedTrace);
                }
            }
        }

        public ObservableCollection<ITraceViewModel> Traces
        {
            get { return traces; }
            set
            {
                // The CollectionChanged subscription moves from the old collection to the new one,
                // so only one collection drives the selection logic.
                if (Traces != value)
                {
                    if (traces != null)
                        traces.CollectionChanged -= OnTracesCollectionChanged;

                    traces = value;
                    RaisePropertyChanged(() => Traces);

                    if (traces != null)
                        traces.CollectionChanged += OnTracesCollectionChanged;
                }
            }
        }

        public TraceGraphViewModel TraceGraphViewModel { get; private set; }

        /// <summary>
        /// Leaves the collection, the commands and TraceGraphViewModel null; the other constructors
        /// chain through it.
        /// </summary>
        public TraceAnalysisViewModel()
        {
        }

        public TraceAnalysisViewModel(TraceGraphViewModel traceGraphViewModel)
            : this()
        {
            this.TraceGraphViewModel = traceGraphViewModel;

            traces = new ObservableCollection<ITraceViewModel>();
            Traces.CollectionChanged += OnTracesCollectionChanged;
            // The graph view model receives this same instance, so it sees every change made here.
            TraceGraphViewModel.Traces = Traces;

            OpenFileCommand = new DelegateCommand(ExecuteOpenFile);
            SnapSpanCommand = new DelegateCommand<TraceViewModel>(SnapSpan);
            RemoveTraceCommand = new DelegateCommand<TraceViewModel>(RemoveTrace, CanRemoveTrace);
            CreateNewViewCommand = new DelegateCommand<TraceViewModel>(CreateNewView, CanCreateNewView);
        }

        void OnTracesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // Items are cast to TraceViewModel, so adding any other ITraceViewModel throws
                // InvalidCastException here.
                foreach (TraceViewModel item in e.NewItems)
                {
                    // A trace that arrives already Selected, such as one moved from another
                    // window, is cleared so it does not compete with the current selection; the
                    // auto-select below may set it again.
                    if (item.Selected)
                        item.Selected = false;

                    item.PropertyChanged += OnTracePropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (TraceViewModel item in e.OldItems)
                    item.PropertyChanged -= OnTracePropertyChanged;
            }

            // Clear previously selected trace if not in collection
            if (SelectedTrace != null && !Traces.Contains(SelectedTrace))
                SelectedTrace = null;

            // If no trace is selected, select the first trace
            if (SelectedTrace == null && Traces.Count > 0)
                SelectedTrace = Traces[0];

            // Both commands test Traces.Count, so they are re-queried after every change; adding a
            // second trace to a one-trace window enables them.
            CreateNewViewCommand.RaiseCanExecuteChanged();
            RemoveTraceCommand.RaiseCanExecuteChanged();
        }

        void OnTracePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TraceViewModel trace = sender as TraceViewModel;

            if (e.PropertyName == "Selected")
            {
                // Only a change to true has an effect; clearing Selected leaves SelectedTrace
                // pointing at that trace.
                if (trace.Selected)
                {
                    foreach (var item in Traces.Where(x => x != trace && x.Selected))
                        item.Selected = false;

                    SelectedTrace = trace;
                }
            }
        }

        public TraceAnalysisViewModel(TraceGraphViewModel traceGraphViewModel, IDialogService dialogService, ISpecAnController controller)
            : this(traceGraphViewModel)
        {
            this.dialogService = dialogService;
            this.controller = controller;
        }

        void ExecuteOpenFile()
        {
            // The dialog offers both file types OpenFiles accepts.
            string[] files = dialogService.OpenFileDialogMulti("Trace Files|*.peak;*.avg");
            OpenFiles(files);
        }

        public void OpenFiles(string[] files)
        {
            string[] exts = new string[] { ".peak", ".avg" };

            // Uses the same exact extension check as the controller; files that do not match are
            // dropped without a message.
            var validFiles = files.Where(x => exts.Contains(Path.GetExtension(x)));

            if (!validFiles.Any())
                return;

            LinkedList<TraceViewModel> models = new LinkedList<TraceViewModel>();
            LinkedList<string> errors = new LinkedList<string>();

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
                    errors.AddLast(Path.GetFileName(file));
                }
            }

            // All failures are reported in one warning; if "b.avg" and "c.peak" fail, the message
            // ends with "b.avg, c.peak", and any traces that did load are still added below.
            if (errors.Count > 0)
            {
                string message = "The following traces failed to load. The file format may be invalid or corrupted.\n\n";
                message += string.Join(", ", errors);
                dialogService.ShowException(message, DialogImage.Warning);
            }

            if (models.Any())
            {
                // Each Add raises its own CollectionChanged, so the first trace added to an empty
                // window becomes SelectedTrace.
                foreach (var item in models)
                    Traces.Add(item);
            }
        }

        void CreateNewView(TraceViewModel trace)
        {
            // Removing the trace first detaches this window's handler before the new window's view
            // model takes the trace.
            Traces.Remove(trace);
            controller.NewGraphWindow(trace);
        }

        bool CanCreateNewView(TraceViewModel trace)
        {
            // The argument is ignored; the command stays disabled while the window holds one trace
            // or none, so the last trace can be neither moved out nor removed.
            return Traces.Count > 1;
        }

        void RemoveTrace(TraceViewModel trace)
        {
            Traces.Remove(trace);
        }

        bool CanRemoveTrace(TraceViewModel trace)
        {
            return Traces.Count > 1;
        }

        void SnapSpan(TraceViewModel traceViewModel)
        {
            VALRADOR.Data.Trace trace = traceViewModel.Trace;
            // Sets the graph span to run from the trace's lowest frequency to its highest.
            TraceGraphViewModel.GraphSpan.SetStartStop(trace.MinFrequency, trace.MaxFrequency);
        }
    }
}
