using System;
using System.ComponentModel;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;
using MitaLor.SpectrumPC.Waterfall.Models;
using VALRADOR.Data.Waterfall;

namespace MitaLor.SpectrumPC.Waterfall.ViewModels
{
    /// <summary>
    /// One spectrogram window: the waterfall, its visible frequency span, the selected trace and
    /// frequency band, and the RSSI plot. The selected trace and the RSSI cursor time follow each
    /// other.
    /// </summary>
    public class WaterfallAnalysisViewModel : ViewModelBase, IRemovable
    {
        private string title;
        private WaterfallDataSource waterfall;
        private int selectedTraceIndex = -1;
        /// <summary>
        /// Set while the selected trace is copied into the RSSI cursor time, so the time change
        /// that copy raises is not turned back into a trace.
        /// </summary>
        private bool sync;

        public WaterfallAnalysisViewModel()
        {
            FrequencySpan = new GraphSpan();
            RssiViewModel = new RssiViewModel();
            RssiViewModel.PropertyChanged += OnRssiViewModelPropertyChanged;
        }

        /// <summary>
        /// Shown as the docking window's title.
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// The recording shown; null detaches it from the views before its owner disposes it.
        /// </summary>
        public WaterfallDataSource Waterfall
        {
            get { return waterfall; }
            set
            {
                // The viewer checks a selected trace against its waterfall, so the selection is
                // cleared before the waterfall changes.
                SelectedTraceIndex = -1;
                waterfall = value;
                if (waterfall != null)
                {
                    FrequencySpan.SetStartStop(waterfall.StartFrequency, waterfall.StopFrequency);
                }

                sync = true;
                RssiViewModel.Waterfall = value;
                sync = false;
                RaisePropertyChanged(() => Waterfall);
            }
        }

        /// <summary>
        /// The frequency span the waterfall view shows.
        /// </summary>
        public GraphSpan FrequencySpan { get; private set; }

        /// <summary>
        /// The trace under the waterfall's trace cursor, -1 for none. As in the viewer, any other
        /// value outside the recording's traces throws ArgumentOutOfRangeException, which refuses
        /// a trace number typed outside the recording.
        /// </summary>
        public int SelectedTraceIndex
        {
            get { return selectedTraceIndex; }
            set
            {
                if (selectedTraceIndex == value)
                {
                    return;
                }

                if (value < -1 || value >= (waterfall == null ? 0 : waterfall.Traces))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                selectedTraceIndex = value;
                RaisePropertyChanged(() => SelectedTraceIndex);
                MoveTimeToSelectedTrace();
            }
        }

        /// <summary>
        /// The frequency band selected in the waterfall view; the RSSI plot is taken over it.
        /// </summary>
        public FrequencyRange FrequencySelection
        {
            get { return RssiViewModel.FrequencySelection; }
            set
            {
                if (!RssiViewModel.FrequencySelection.Equals(value))
                {
                    RssiViewModel.FrequencySelection = value;
                    RaisePropertyChanged(() => FrequencySelection);
                }
            }
        }

        public RssiViewModel RssiViewModel { get; private set; }

        /// <summary>
        /// A time chosen on the RSSI plot or typed as the time to go to selects the trace at or
        /// nearest that time.
        /// </summary>
        private void OnRssiViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sync || e.PropertyName != "TimePosition")
            {
                return;
            }

            int trace = RssiViewModel.FindNearestTrace(RssiViewModel.TimePosition);
            if (trace != -1)
            {
                SelectedTraceIndex = trace;
                MoveTimeToSelectedTrace();
            }
        }

        /// <summary>
        /// Puts the RSSI cursor on the selected trace's time.
        /// </summary>
        private void MoveTimeToSelectedTrace()
        {
            RssiTrace trace = RssiViewModel.RssiTrace;
            if (selectedTraceIndex != -1 && trace != null && selectedTraceIndex < trace.Samples.Length)
            {
                sync = true;
                RssiViewModel.TimePosition = trace.Samples[selectedTraceIndex].Time;
                sync = false;
            }
        }
    }
}
