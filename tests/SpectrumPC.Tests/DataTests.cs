/*
 * Builds small spectrogram recordings and trace files on disk through TestFiles, each in a fresh
 * folder from TestFiles.NewFolder, then reads them back. WaterfallDataSource.Open is checked for
 * resolutions, frequency range, regions, timestamps, reconstructed traces and the peak trace. The
 * string GetReader extension is checked for picking a reader by file extension, and for turning a
 * missing, foreign, truncated or malformed file into an exception. Cell values come from Pattern,
 * so any value the readers return can be predicted from its row and column.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using VALRADOR.Data;
using VALRADOR.Data.IO;
using VALRADOR.Data.Waterfall;
using Xunit;

namespace SpectrumPC.Tests
{
    /// <summary>
    /// 003 and 004: opening a spectrogram recording and reading trace files.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Frequencies in these tests are bin numbers times Bin; a recording written with start bin
        /// 128 begins at 128 * Bin.
        /// </summary>
        const double Bin = TestFiles.BaseBin;
        /// <summary>
        /// First trace's timestamp; with a one-second interval, trace n is stamped T0 plus n
        /// seconds, as the reader checks below.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2020, 1, 2, 3, 4, 5);

        /// <summary>data[r, c] = r * 7 + c * 3 (mod 256).</summary>
        internal static byte[,] Pattern(int traces, int width)
        {
            // Row r is trace r and column c is bin c; the byte cast wraps, so r = 33, c = 20 gives
            // 231 + 60 = 291, stored as 35.
            var data = new byte[traces, width];
            for (int r = 0; r < traces; r++)
                for (int c = 0; c < width; c++)
                    data[r, c] = (byte)(r * 7 + c * 3);
            return data;
        }

        static byte[] Bytes(TraceSegment segment)
        {
            // Segments from byte-valued files hold one byte per point, so Count bytes are copied
            // from the unmanaged Data pointer; float segments are copied separately below.
            var points = new byte[segment.Count];
            Marshal.Copy(segment.Data, points, 0, segment.Count);
            return points;
        }

        // Job 1: open a recording, both through the block cache and straight from the files.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OpenRecording_GivesResolutionsRegionsTimestampsTracesAndPeak(bool cache)
        {
            // Forty traces of 64 bins each.
            var data = Pattern(40, 64);
            // Starts at bin 128 with a one-second interval, a peak trace of 77 sweeps, and
            // resolutions of one and four bins, as the assertions below read back.
            var wfl = TestFiles.WriteRecording(TestFiles.NewFolder(), data, 128, T0, TimeSpan.FromSeconds(1), 77, new[] { 1, 4 });

            // The cache flag picks between reading through the block cache and reading the files
            // directly; both must give the same results.
            using (var source = WaterfallDataSource.Open(wfl, cache))
            {
                Assert.Empty(source.DataFileLoadErrors);
                Assert.Equal(new[] { Bin, 4 * Bin }, source.Resolutions);
                Assert.Equal(40, source.Traces);
                Assert.Equal(128 * Bin, source.StartFrequency);
                // The stop frequency is one bin past the last: 128 + 64 = 192.
                Assert.Equal(192 * Bin, source.StopFrequency);

                // Index 1 is the four-bin resolution, so the width drops from 64 to 16.
                source.SelectedResolutionIndex = 1;
                Assert.Equal(16, source.Width);
                var coarse = source.GetDataRegion(0, 0, 16, 40);
                // A coarse cell holds the largest of the four fine bins it covers: coarse column 5
                // covers columns 20 to 23, which in row 33 hold 35, 38, 41 and 44, so it must read
                // 44.
                Assert.Equal(Math.Max(Math.Max(data[33, 20], data[33, 21]), Math.Max(data[33, 22], data[33, 23])), coarse[33, 5]);

                source.SelectedResolutionIndex = 0;
                Assert.Equal(64, source.Width);
                // Arguments are first column, first row, width and height; the result is indexed
                // [row, column], so region[r, c] is data[13 + r, 10 + c].
                var region = source.GetDataRegion(10, 13, 30, 7);
                for (int r = 0; r < 7; r++)
                    for (int c = 0; c < 30; c++)
                        Assert.Equal(data[13 + r, 10 + c], region[r, c]);

                using (var times = source.CreateTimestampReader())
                {
                    Assert.Equal(40, times.Count);
                    Assert.Equal(T0.AddSeconds(39), times.ReadTime(39));
                }

                // With no frequency range, ConstructTrace returns the whole row at the selected
                // resolution: 64 points, one Bin apart.
                var trace = Assert.IsType<WaterfallReconstructedTrace>(source.CreateTraceReconstructor().ConstructTrace(7));
                var segment = Assert.Single(trace.TraceSegments);
                Assert.Equal(64, segment.Count);
                Assert.Equal(Bin, segment.FrequencySpan.Resolution);
                Assert.Equal(source.StartFrequency, trace.MinFrequency);
                Assert.Equal(source.StopFrequency, trace.MaxFrequency);
                // Stored bytes map to amplitudes as offset -120 plus 0.5 per step.
                Assert.Equal(-120, segment.AmplitudeSpan.Offset);
                Assert.Equal(0.5, segment.AmplitudeSpan.Resolution);
                Assert.Equal(data[7, 63], Bytes(segment)[63]);
                Assert.Equal(T0.AddSeconds(7), trace.BeginTime);
                // A waterfall trace comes from a single timestamp, so it begins and ends at the
                // same time.
                Assert.Equal(trace.BeginTime, trace.EndTime);

                Assert.True(source.HasPeakTrace);
                var peak = Assert.IsType<PeakTrace>(source.OpenPeakTrace());
                Assert.Equal(77, peak.Sweeps);
                // The peak trace ends at the recording's stop frequency.
                Assert.Equal(source.StopFrequency, peak.MaxFrequency);
            }
        }

        // Requested ranges are widened to whole bins and clipped to the recording.
        [Theory]
        [InlineData(10.5, 20, 10, 10)]
        [InlineData(-50, 4, 0, 4)]
        [InlineData(60, 500, 60, 4)]
        public void ConstructTrace_CoversTheRequestedBinsInsideTheRecording(double fromBin, double toBin, int first, int count)
        {
            var data = Pattern(8, 64);
            var wfl = TestFiles.WriteRecording(TestFiles.NewFolder(), data, 128, T0, TimeSpan.FromSeconds(1));
            using (var source = WaterfallDataSource.Open(wfl, false))
            {
                source.SelectedResolutionIndex = 0;
                // Limits are given in Hz as (128 + bin) * Bin. A fractional start is widened down
                // to its whole bin, the stop bin is excluded, and both ends are clipped to bins 0
                // to 63. So 10.5 to 20 gives bins 10 to 19 (10 points), -50 to 4 gives bins 0 to
                // 3, and 60 to 500 gives bins 60 to 63.
                var trace = source.CreateTraceReconstructor().ConstructTrace(3, (128 + fromBin) * Bin, (128 + toBin) * Bin);
                var segment = Assert.Single(trace.TraceSegments);
                Assert.Equal((128 + first) * Bin, segment.FrequencySpan.Offset);
                Assert.Equal(count, segment.Count);
                Assert.Equal(data[3, first], Bytes(segment)[0]);
                // The first and last points must come from bins first and first + count - 1 of row
                // 3.
                Assert.Equal(data[3, first + count - 1], Bytes(segment)[count - 1]);
            }
        }

        // Header layouts of the older revisions (the current one is what TestFiles writes).
        [Theory]
        [InlineData("2.1")]
        [InlineData("2.1.0.300")]
        public void Open_ReadsEachHeaderRevision(string version)
        {
            var folder = TestFiles.NewFolder();
            // Writes the data and timestamp files that the older-revision header below names:
            // rec.imt and rec1.dat.
            TestFiles.WriteRecording(folder, Pattern(8, 32), 64, T0, TimeSpan.FromSeconds(1));
            var wfl = Path.Combine(folder, "old.wfl");
            // This header stores the last bin, 95, inclusively, so StopFrequency reads (95 + 1) *
            // Bin = 96 * Bin; the amplitude scale of -100 and 0.25 comes from the header.
            TestFiles.WriteHeader(wfl, version, 64, 95, -100f, 0.25f, 8, "", "rec.imt", "rec1.dat");
            using (var source = WaterfallDataSource.Open(wfl, true))
            {
                Assert.Equal(64 * Bin, source.StartFrequency);
                Assert.Equal(96 * Bin, source.StopFrequency);
                Assert.Equal(-100, source.AmplitudeOffset);
                Assert.Equal(0.25, source.AmplitudeResolution);
                Assert.Equal(8, source.Traces);
            }
        }

        [Fact]
        public void Open_WithoutPeakFile_HasNoPeakTrace()
        {
            // No peak sweep count is passed, so no peak file is written.
            var wfl = TestFiles.WriteRecording(TestFiles.NewFolder(), Pattern(8, 32), 64, T0, TimeSpan.FromSeconds(1));
            using (var source = WaterfallDataSource.Open(wfl, true))
            {
                Assert.False(source.HasPeakTrace);
                Assert.Null(source.PeakTraceFile);
                // With no peak file, OpenPeakTrace throws instead of returning null.
                Assert.Throws<InvalidOperationException>(() => source.OpenPeakTrace());
            }
        }

        // A block file over 2 GB is read at the block's own offset.
        [Fact]
        public void DataBlockFile_ReadsABlockPastTwoGigabytes()
        {
            var folder = TestFiles.NewFolder();
            var big = Path.Combine(folder, "big.dat");
            // 3000 << 20 is 3,145,728,000 bytes, past int.MaxValue (2,147,483,647), so an offset
            // held in 32 bits could not reach it.
            const long at = 3000L << 20;
            try
            {
                using (var stream = new FileStream(big, FileMode.Create))
                {
                    // The file is extended to just past the offset, and only four marker bytes are
                    // written there.
                    stream.SetLength(at + 16);
                    stream.Position = at;
                    stream.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
                }
                var buffer = new byte[4];
                using (var file = new DataBlockFile(big, 1024, 1024, 4096, 0, 0, Bin))
                    file.GetBlock(buffer, 0, 4, 3000, 0);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, buffer);
            }
            finally
            {
                // Deleted in finally so the multi-gigabyte file is removed even when the assertion
                // fails.
                File.Delete(big);
            }
        }

        // A bad or missing data file is reported and skipped; with none left the open fails.
        [Fact]
        public void Open_ReportsBadDataFilesAndFailsWhenNoneLoads()
        {
            var folder = TestFiles.NewFolder();
            TestFiles.WriteRecording(folder, Pattern(8, 32), 64, T0, TimeSpan.FromSeconds(1));
            // bad.dat carries a different product string, so loading it fails with a format error.
            TestFiles.WriteDataFile(Path.Combine(folder, "bad.dat"), "OSCOR Red", 64, 95, 1, 0, 8, 16, 16, (r, c) => 0);

            var wfl = Path.Combine(folder, "some.wfl");
            // The header lists a missing file, a good one and a foreign one; only rec1.dat should
            // load.
            TestFiles.WriteHeader(wfl, "2.1.0.800", 64, 95, -120f, 0.5f, 8, "", "rec.imt", "gone.dat", "rec1.dat", "bad.dat");
            using (var source = WaterfallDataSource.Open(wfl, true))
            {
                // Errors are reported in header order, and the good file between them is not
                // listed.
                Assert.Equal(new[] { "gone.dat", "bad.dat" }, Array.ConvertAll(source.DataFileLoadErrors.ToArray(), x => Path.GetFileName(x.FileName)));
                Assert.IsType<WaterfallDataFileFormatException>(source.DataFileLoadErrors[1].Exception);
                // Only the loaded file's resolution is offered.
                Assert.Equal(new[] { Bin }, source.Resolutions);
            }

            // When no listed file loads, Open throws WaterfallLoadException rather than returning
            // an empty source.
            TestFiles.WriteHeader(wfl, "2.1.0.800", 64, 95, -120f, 0.5f, 8, "", "rec.imt", "gone.dat", "bad.dat");
            Assert.Throws<WaterfallLoadException>(() => WaterfallDataSource.Open(wfl, true));
            // A header with an unknown revision string is refused the same way.
            TestFiles.WriteHeader(wfl, "1", 64, 95, -120f, 0.5f, 8, "", "rec.imt", "rec1.dat");
            Assert.Throws<WaterfallLoadException>(() => WaterfallDataSource.Open(wfl, true));
        }

        [Fact]
        public void CreateTimestampReader_RejectsMissingOrForeignFiles()
        {
            var folder = TestFiles.NewFolder();
            var wfl = TestFiles.WriteRecording(folder, Pattern(8, 32), 64, T0, TimeSpan.FromSeconds(1));
            using (var source = WaterfallDataSource.Open(wfl, true))
            {
                using (var times = source.CreateTimestampReader())
                {
                    // There are eight traces, so index 8 is one past the last valid index.
                    Assert.Throws<ArgumentOutOfRangeException>(() => times.ReadTime(8));
                }
                // The timestamp file is read again each time CreateTimestampReader is called, so
                // replacing it after Open takes effect: a foreign product string gives
                // FormatException, and a deleted file gives FileNotFoundException.
                TestFiles.WriteTimestamps(Path.Combine(folder, "rec.imt"), "OSCOR Red", new DateTime[0]);
                Assert.Throws<FormatException>(() => source.CreateTimestampReader());
                File.Delete(Path.Combine(folder, "rec.imt"));
                Assert.Throws<FileNotFoundException>(() => source.CreateTimestampReader());
            }
        }

        // Job 2: read a trace file of each registered type.
        [Theory]
        [InlineData(".peak")]
        [InlineData(".avg")]
        [InlineData(".tracex")]
        public void GetReader_ReadsEachRegisteredTraceFile(string extension)
        {
            var file = Path.Combine(TestFiles.NewFolder(), "t" + extension);
            // The .tracex file holds two float segments: two points at 1e6 Hz, 1000 Hz apart, and
            // one point at 5e5 Hz with a 2000 Hz step. The other files hold two bytes at 1e6 Hz,
            // 1000 Hz apart, with a sweep count of 12 only for .peak.
            if (extension == ".tracex")
                TestFiles.WriteTraceX(file, Tuple.Create(1e6, 1000.0, new[] { -80f, -70.5f }), Tuple.Create(5e5, 2000.0, new[] { -90f }));
            else
                TestFiles.WriteO2Trace(file, TestFiles.Product, extension == ".peak" ? 12 : (long?)null, 1e6, 1000, -120f, 0.5f, new byte[] { 80, 99 });

            var trace = file.GetReader().ReadTrace();

            // Only the .peak reader returns a PeakTrace.
            Assert.Equal(extension == ".peak", trace is PeakTrace);
            Assert.Equal(extension == ".peak" ? 12 : 0, (trace as PeakTrace)?.Sweeps ?? 0);
            var segment = trace.TraceSegments[0];
            Assert.Equal(2, segment.Count);
            Assert.Equal(1e6, segment.FrequencySpan.Offset);
            Assert.Equal(1000, segment.FrequencySpan.Resolution);
            // The trace spans all its segments: the minimum is the lowest offset, 5e5 for .tracex.
            // The maximum is the largest offset + count × resolution, which is 1e6 + 2 × 1000 =
            // 1,002,000; the second .tracex segment only reaches 5e5 + 2000.
            Assert.Equal(extension == ".tracex" ? 5e5 : 1e6, trace.MinFrequency);
            Assert.Equal(1002000, trace.MaxFrequency);
            if (extension == ".tracex")
            {
                var points = new float[2];
                // .tracex points are floats, not bytes, so they are copied as float.
                Marshal.Copy(segment.Data, points, 0, 2);
                Assert.Equal(new[] { -80f, -70.5f }, points);
                Assert.Equal(2, trace.TraceSegments.Count);
            }
            else
            {
                Assert.Equal(new byte[] { 80, 99 }, Bytes(segment));
                Assert.Equal(-120, segment.AmplitudeSpan.Offset);
                Assert.Equal(0.5, segment.AmplitudeSpan.Resolution);
            }
        }

        [Theory]
        [InlineData("t.PEAK")]
        public void GetReader_ReturnsNullForOtherExtensions(string file)
        {
            // Extension matching is case-sensitive: upper-case .PEAK gets no reader.
            Assert.Null(file.GetReader());
        }

        [Theory]
        [InlineData("t.peak", "product")]
        [InlineData("t.peak", "short")]
        [InlineData("t.tracex", "attribute")]
        [InlineData("t.tracex", "xml")]
        public void ReadTrace_RejectsMalformedFiles(string name, string fault)
        {
            var file = Path.Combine(TestFiles.NewFolder(), name);
            // Before anything is written, reading the path fails with FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => file.GetReader().ReadTrace());

            // Each fault makes one file invalid: a foreign product string, a valid file cut one
            // byte short, a segment missing its other required attributes, or XML that ends
            // mid-element.
            if (fault == "product")
                TestFiles.WriteO2Trace(file, "OSCOR Red", 1, 0, 1, 0, 1, new byte[1]);
            else if (fault == "short")
            {
                TestFiles.WriteO2Trace(file, TestFiles.Product, name.EndsWith(".peak") ? 1 : (long?)null, 0, 1, 0, 1, new byte[10]);
                using (var stream = File.OpenWrite(file)) stream.SetLength(stream.Length - 1);
            }
            else if (fault == "attribute")
                File.WriteAllText(file, "<Trace><Segment FrequencyOffset=\"0\">1 2</Segment></Trace>");
            else
                File.WriteAllText(file, "<Trace><Segment");

            // Every one of these faults must surface as FormatException.
            Assert.Throws<FormatException>(() => file.GetReader().ReadTrace());
        }
    }
}
