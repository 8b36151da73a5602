/*
 * Checks the spectrogram module and the analysis and RSSI view models without WPF, using a 6 x 32
 * recording written into a temporary folder for each test. Each test writes the recording with
 * TestFiles, opens it with WaterfallDataSource.Open and gives it to a new
 * WaterfallAnalysisViewModel. The opened source is kept in a field so Dispose can close it before
 * deleting the folder. Level computes the dB the view models should report from the same byte
 * formula the data uses.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Waterfall;
using MitaLor.SpectrumPC.Waterfall.Controllers;
using MitaLor.SpectrumPC.Waterfall.Controls;
using MitaLor.SpectrumPC.Waterfall.Models;
using MitaLor.SpectrumPC.Waterfall.ViewModels;
using Unity;
using VALRADOR.Data.Waterfall;
using Xunit;

namespace SpectrumPC.Tests
{
    /// <summary>
    /// 012, the spectrogram windows: what runs without WPF. The module and controller up to the
    /// first view, and the view models behind the waterfall view, the RSSI plot and the go-to fields,
    /// on recordings written by TestFiles: 6 traces one second apart, 32 columns from base bin 100,
    /// byte 4 * column + trace (amplitude = byte * 0.5 - 120 dBm).
    /// </summary>
    public class WaterfallModuleTests : IDisposable
    {
        /// <summary>
        /// Time of trace 0; trace n is stamped First + n seconds.
        /// </summary>
        static readonly DateTime First = new DateTime(2026, 1, 1, 12, 0, 0);
        /// <summary>
        /// Frequency of column 0: base bin 100, matching the startBin that WriteRecording passes.
        /// </summary>
        static readonly double StartFrequency = 100 * TestFiles.BaseBin;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly string folder = TestFiles.NewFolder();
        WaterfallDataSource waterfall;

        public void Dispose()
        {
            // The source is disposed before its folder is deleted recursively.
            if (waterfall != null) waterfall.Dispose();
            Directory.Delete(folder, true);
        }

        string WriteRecording()
        {
            // Byte 4 * column + trace: within any trace, a higher column always holds a larger
            // value, so the peak over a band is its highest column. The largest byte is 4 * 31 + 5
            // = 129, which fits in a byte.
            var data = new byte[6, 32];
            for (int r = 0; r < 6; r++)
                for (int c = 0; c < 32; c++)
                    data[r, c] = (byte)(4 * c + r);
            // Uses the default scale 1 and no peak sweeps, so only rec1.dat, rec.imt and rec.wfl
            // are written.
            return TestFiles.WriteRecording(folder, data, 100, First, TimeSpan.FromSeconds(1));
        }

        WaterfallAnalysisViewModel OpenViewModel()
        {
            waterfall = WaterfallDataSource.Open(WriteRecording(), true);
            return new WaterfallAnalysisViewModel { Waterfall = waterfall };
        }

        /// <summary>
        /// Expected amplitude of a cell, for example Level(31, 5) = 129 * 0.5 - 120 = -55.5 dB.
        /// </summary>
        static double Level(int column, int trace)
        {
            return (4 * column + trace) * 0.5 - 120;
        }

        /// <summary>
        /// Keeps the last filter registered so a test can inspect it; PrintCommand returns null.
        /// </summary>
        class FileMenu : IFileMenu
        {
            public FileExtensionFilter Registered;
            public CompositeCommand PrintCommand { get { return null; } }
            public void RegisterFileExtension(FileExtensionFilter extension) { Registered = extension; }
        }

        /// <summary>
        /// Regions returns null.
        /// </summary>
        class RegionManager : IRegionManager
        {
            public IRegionCollection Regions { get { return null; } }
        }

        [Fact]
        public void ModuleStartsOneControllerThatRegistersWflWithTheFileMenu()
        {
            var container = new UnityContainer();
            var fileMenu = new FileMenu();
            container.RegisterInstance<IFileMenu>(fileMenu);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IRegionManager>(new RegionManager());

            new WaterfallModule(container).Initialize();

            // Opening files reaches the WPF views, which do not load here.
            Assert.Same(container.Resolve<IWaterfallController>(), container.Resolve<IWaterfallController>());
            Assert.Equal("Spectrograms", fileMenu.Registered.Name);
            Assert.Equal(new[] { ".wfl" }, fileMenu.Registered.Extensions);
        }

        [Fact]
        public void RssiHasOneSamplePerTraceAtItsTimeWithThePeakLevelOfTheWholeSpan()
        {
            var vm = OpenViewModel();

            RssiTrace trace = vm.RssiViewModel.RssiTrace;
            Assert.Equal(Enumerable.Range(0, 6).Select(n => First.AddSeconds(n)), trace.Samples.Select(x => x.Time));
            // With no band selected, the span covers all 32 columns, so sample n is the level of
            // column 31 in trace n.
            Assert.Equal(Enumerable.Range(0, 6).Select(n => Level(31, n)), trace.Samples.Select(x => x.dB));
            Assert.Equal(First, trace.StartTime);
            // The end is one time unit after the last trace, so (end - start) / samples is the unit.
            Assert.Equal(TimeSpan.FromSeconds(1), trace.TimeUnit);
            Assert.Equal(First.AddSeconds(6), trace.EndTime);
            Assert.Equal(waterfall.StartFrequency, vm.FrequencySpan.Start);
            Assert.Equal(waterfall.StopFrequency, vm.FrequencySpan.Stop);
        }

        // A plot made from a trace is shown.
        [Fact]
        public void RssiPlotFromATraceIsVisible()
        {
            var vm = OpenViewModel();
            var plot = new RssiPlot(vm.RssiViewModel.RssiTrace, new TimeAxisConverter(First, TimeSpan.FromSeconds(1)));

            Assert.True(plot.Visible);
        }

        [Theory]
        [InlineData(8, 8, 15)]      // whole columns 8..15
        [InlineData(28, 12, 31)]    // beyond the recorded stop: clipped
        public void RssiLevelIsThePeakOverTheSelectedBand(double startColumn, double columns, int peakColumn)
        {
            var vm = OpenViewModel();

            // A band centred at startColumn + columns / 2 and columns bins wide covers whole
            // columns: for (8, 8) the centre is column 12 and the band is columns 8..15, so the
            // peak is column 15. For (28, 12) the band is 28..40, but the data stops at 31.
            vm.FrequencySelection = FrequencyRange.FromCenterWidth(
                StartFrequency + (startColumn + columns / 2) * TestFiles.BaseBin, columns * TestFiles.BaseBin);

            Assert.Equal(Enumerable.Range(0, 6).Select(n => Level(peakColumn, n)),
                vm.RssiViewModel.RssiTrace.Samples.Select(x => x.dB));
        }

        /// <summary>
        /// Traces are one second apart: 2500 ms lies midway between traces 2 and 3 and resolves to
        /// 2. 2600 ms goes to 3, and -5000 ms, before the first trace, goes to 0.
        /// </summary>
        [Theory]
        [InlineData(-5000, 0)]
        [InlineData(2500, 2)]   // halfway: the earlier trace
        [InlineData(2600, 3)]
        public void GoToTimeSelectsTheNearestTraceAndPutsTheCursorOnIt(int milliseconds, int expected)
        {
            var vm = OpenViewModel();

            vm.RssiViewModel.TimePosition = First.AddMilliseconds(milliseconds);

            Assert.Equal(expected, vm.SelectedTraceIndex);
            Assert.Equal(First.AddSeconds(expected), vm.RssiViewModel.TimePosition);
        }

        [Theory]
        [InlineData(3, true)]
        [InlineData(-1, true)]  // no trace
        [InlineData(6, false)]
        public void GoToTraceNumberAcceptsOnlyTracesOfTheRecording(int number, bool accepted)
        {
            var vm = OpenViewModel();
            // Selecting trace 1 first puts the cursor at First + 1 s, which the cases below
            // compare against.
            vm.SelectedTraceIndex = 1;

            if (accepted)
            {
                vm.SelectedTraceIndex = number;
                Assert.Equal(number, vm.SelectedTraceIndex);
                // -1 clears the selection and leaves the time position at trace 1's time.
                Assert.Equal(First.AddSeconds(number == -1 ? 1 : number), vm.RssiViewModel.TimePosition);
            }
            else
            {
                Assert.Throws<ArgumentOutOfRangeException>(() => vm.SelectedTraceIndex = number);
                // A rejected index leaves the earlier selection in place.
                Assert.Equal(1, vm.SelectedTraceIndex);
            }
        }

        [Fact]
        public void ClearingTheWaterfallOnCloseClearsTheSelectionAndTheRssiTrace()
        {
            var vm = OpenViewModel();
            vm.SelectedTraceIndex = 4;

            vm.Waterfall = null;

            Assert.Equal(-1, vm.SelectedTraceIndex);
            Assert.Null(vm.RssiViewModel.RssiTrace);
        }

        [Fact]
        public void RecordingWithoutTimestampsOpensWithoutRssi()
        {
            string wfl = WriteRecording();
            // With the .imt file removed, the recording has no timestamps to build an RSSI trace
            // from.
            File.Delete(Path.Combine(folder, "rec.imt"));
            waterfall = WaterfallDataSource.Open(wfl, true);

            var vm = new WaterfallAnalysisViewModel { Waterfall = waterfall };

            Assert.Null(vm.RssiViewModel.RssiTrace);
        }
    }
}
