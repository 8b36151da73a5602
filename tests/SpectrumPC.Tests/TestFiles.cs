using System;
using System.IO;
using System.Xml;
using Xunit;

// libgdiplus measures and draws text through Pango, which crashes when two test classes draw at
// once: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpectrumPC.Tests
{
    /// <summary>
    /// Test helper: writes recordings and trace files in the layouts the readers expect (.wfl, data
    /// block files and .imt as in O2Waterfall, DataBlockFile and O2TimestampReader; .peak, .avg and
    /// .tracex as in O2TraceReader and TraceXReader) into a fresh temporary folder.
    /// </summary>
    public static class TestFiles
    {
        /// <summary>Width of one instrument bin in Hz (O2Waterfall.OscorResolution).</summary>
        public const double BaseBin = 12207.03125;

        public const string Product = "OSCOR Blue";

        /// <summary>Creates an empty temporary folder.</summary>
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "spectrumpc-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a recording "rec.wfl" in folder: data[trace, column] at one base bin per column
        /// from startBin, one data block file per entry of scales (scale s holds the maximum of each
        /// s columns; width must be a multiple of every scale and startBin too), "rec.imt" with one
        /// timestamp per trace (first + n * step) and, if peakSweeps is given, "rec.peak" holding
        /// the column maxima. Amplitude = byte * 0.5 - 120 dB.
        /// </summary>
        /// <returns>The full path of the .wfl file.</returns>
        public static string WriteRecording(string folder, byte[,] data, int startBin, DateTime first, TimeSpan step,
                                            long? peakSweeps = null, int[] scales = null, int block = 16)
        {
            scales = scales ?? new[] { 1 };
            int traces = data.GetLength(0), width = data.GetLength(1);
            var dataFiles = new string[scales.Length];
            for (int i = 0; i < scales.Length; i++)
            {
                int s = scales[i];
                dataFiles[i] = "rec" + s + ".dat";
                WriteDataFile(Path.Combine(folder, dataFiles[i]), Product, startBin, startBin + width - 1, s, 0, traces, block, block,
                              (r, c) => Max(data, r, c * s, s));
            }

            var times = new DateTime[traces];
            for (int n = 0; n < traces; n++) times[n] = first + TimeSpan.FromTicks(step.Ticks * n);
            WriteTimestamps(Path.Combine(folder, "rec.imt"), Product, times);

            string peak = "";
            if (peakSweeps.HasValue)
            {
                peak = "rec.peak";
                var maxima = new byte[width];
                for (int c = 0; c < width; c++) maxima[c] = Max(data, -1, c, 1);
                WriteO2Trace(Path.Combine(folder, peak), Product, peakSweeps, startBin * BaseBin, BaseBin, -120f, 0.5f, maxima);
            }

            var wfl = Path.Combine(folder, "rec.wfl");
            WriteHeader(wfl, "2.1.0.800", startBin, startBin + width - 1, -120f, 0.5f, traces, peak, "rec.imt", dataFiles);
            return wfl;
        }

        /// <summary>
        /// Writes a .wfl header. The extra fields of revisions 245 and 764 are written when the
        /// version's revision asks for them.
        /// </summary>
        public static void WriteHeader(string path, string version, int startBin, int stopBin, float dbOffset, float dbResolution,
                                       int traces, string peakFile, string timestampFile, params string[] dataFiles)
        {
            Version parsed;
            int revision = Version.TryParse(version, out parsed) ? parsed.Revision : -1;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Product);
                w.Write(version);
                if (revision >= 764) w.Write(0);
                w.Write(startBin);
                w.Write(stopBin);
                w.Write(dbOffset);
                if (revision >= 245) w.Write(0f);
                w.Write(dbResolution);
                w.Write(traces);
                w.Write(peakFile);
                w.Write(timestampFile);
                if (revision >= 764) w.Write("");
                w.Write(dataFiles.Length);
                foreach (var file in dataFiles) w.Write(file);
            }
        }

        /// <summary>
        /// Writes a data block file: rows startRow..endRow-1, columns (stop/scale)-(start/scale)+1
        /// in whole blocks of blockWidth x blockHeight; value(row, column) gives each byte.
        /// </summary>
        public static void WriteDataFile(string path, string product, int start, int stop, int scale, int startRow, int endRow,
                                         int blockWidth, int blockHeight, Func<int, int, byte> value)
        {
            int blocksPerRow = (int)Math.Ceiling(((stop / scale) - (start / scale) + 1) / (double)blockWidth);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(product);
                w.Write("1.0");
                w.Write(start);
                w.Write(stop);
                w.Write(scale);
                w.Write(startRow);
                w.Write(endRow);
                w.Write(blockWidth);
                w.Write(blockHeight);
                w.Write(0);
                for (int by = startRow / blockHeight; by <= (endRow - 1) / blockHeight; by++)
                    for (int bx = 0; bx < blocksPerRow; bx++)
                        for (int r = 0; r < blockHeight; r++)
                            for (int c = 0; c < blockWidth; c++)
                                w.Write(value(by * blockHeight + r, bx * blockWidth + c));
            }
        }

        /// <summary>Writes a .imt file with the given timestamps.</summary>
        public static void WriteTimestamps(string path, string product, DateTime[] times)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(product);
                w.Write("1.0");
                w.Write(times.Length);
                foreach (var t in times) w.Write(t.Ticks);
            }
        }

        /// <summary>Writes a .peak file (sweeps given) or an .avg file (sweeps null).</summary>
        public static void WriteO2Trace(string path, string product, long? sweeps, double frequencyOffset, double frequencyResolution,
                                        float amplitudeOffset, float amplitudeResolution, byte[] points)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(product);
                w.Write("1.0");
                if (sweeps.HasValue) w.Write(sweeps.Value);
                w.Write(frequencyOffset);
                w.Write(frequencyResolution);
                w.Write(amplitudeOffset);
                w.Write(amplitudeResolution);
                w.Write(points.Length);
                w.Write(points);
            }
        }

        /// <summary>
        /// Writes a .tracex file; each segment is (frequency offset, Hz per point, points in dB).
        /// </summary>
        public static void WriteTraceX(string path, params Tuple<double, double, float[]>[] segments)
        {
            using (var w = XmlWriter.Create(path))
            {
                w.WriteStartElement("Trace");
                foreach (var s in segments)
                {
                    w.WriteStartElement("Segment");
                    w.WriteAttributeString("FrequencyOffset", XmlConvert.ToString(s.Item1));
                    w.WriteAttributeString("FrequencyResolution", XmlConvert.ToString(s.Item2));
                    w.WriteAttributeString("AmplitudeOffset", "0");
                    w.WriteAttributeString("AmplitudeResolution", "1");
                    w.WriteString(string.Join(" ", Array.ConvertAll(s.Item3, x => XmlConvert.ToString(x))));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        /// <summary>Maximum of data over columns c..c+n-1 of row r (all rows when r is -1); 0 outside.</summary>
        static byte Max(byte[,] data, int r, int c, int n)
        {
            byte max = 0;
            int last = r == -1 ? data.GetLength(0) - 1 : Math.Min(r, data.GetLength(0) - 1);
            for (int row = Math.Max(r, 0); row <= last; row++)
            {
                for (int col = c; col < c + n && col < data.GetLength(1); col++)
                    if (data[row, col] > max) max = data[row, col];
            }
            return max;
        }
    }
}
