using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using VALRADOR.Data.IO;

namespace VALRADOR.Data.Waterfall.OSCORII
{
  /// <summary>
  /// A service which reads waterfall data sources encoded with the OSCORII waterfall format.
  /// </summary>
  internal class O2Waterfall : WaterfallDataSource
  {
    /// <summary>
    /// Base bin width in Hz. Header start and stop bins, and each data file's scale factor, are
    /// multiples of it.
    /// </summary>
    const double OscorResolution = 12207.03125;

    readonly double amplitudeOffset;
    readonly double amplitudeResolution;
    readonly string filename;
    readonly bool hasPeakTrace;
    readonly string peakFile;
    readonly double startFrequency;
    readonly double stopFrequency;
    readonly string timestampFile;
    readonly int traces;

    /// <summary>
    /// Constructs a new OSCOR 1.x data source.
    /// </summary>
    /// <param name="filename">The filename to open.</param>
    /// <exception cref="VALRADOR.Data.Waterfall.WaterfallLoadException">A problem was encountered loading the waterfall.</exception>
    /// <remarks>Data will be cached. To control caching, use the two-parameter constructor.</remarks>
    public O2Waterfall(string filename) : this(filename, true) { }

    /// <summary>
    /// Constructs a new OSCOR 1.x data source.
    /// </summary>
    /// <param name="filename">The filename to open.</param>
    /// <param name="cache">A value indicating whether to cache decompressed data from the source.</param>
    /// <remarks>Caching decompressed data can greatly decrease waterfall load time.</remarks>
    public O2Waterfall(string filename, bool cache) : base(cache)
    {
      this.filename = filename;

      // The header file stays open only during construction. Each DataBlockFile opens and keeps
      // its own stream.
      using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
      using (var reader = new BinaryReader(stream))
      {
        try
        {
          string productString, versionString;
          Version appVersion;
          int start, stop;
          float dbOffset, dbResolution;
          int totalTraces;
          int numDataFiles;

          // The data-file names come straight after the header fields in the stream, so they must
          // be read next.
          ParseHeaderFromBinaryReader(filename, reader, out productString, out versionString, out appVersion, out start, out stop, out dbOffset, out dbResolution, out totalTraces, out peakFile, out timestampFile, out numDataFiles);

          var dataFiles = new List<DataBlockFile>(numDataFiles);

          for (int i = 0; i < numDataFiles; i++)
          {
            string dataFile = reader.ReadString();
            // Only the file name from each stored entry is kept, and it is looked up in the
            // directory of the .wfl file.
            var directoryName = Path.GetDirectoryName(filename);
            string fileName = Path.GetFileName(dataFile);
            string fullName = directoryName == null ? fileName : Path.Combine(directoryName, fileName);
            try
            {
              dataFiles.Add(GetBlockReader(fullName));
            }
            catch (Exception e)
            {
              // A data file that is missing or unreadable is recorded and skipped, and loading
              // carries on with the rest.
              LoadErrors.Add(new WaterfallLoadError(fullName, e));
            }
          }

          // Loading fails only when not a single data file could be loaded.
          if (dataFiles.Count == 0) { throw new WaterfallLoadException("All spectrogram data files are missing."); }

          // Files that share resolution and block geometry form one scale. Groups come out in
          // order of first appearance, which sets the order of Resolutions.
          foreach (var scaleFiles in from x in dataFiles group x by new { x.DataResolution, x.BlockWidth, x.BlockHeight, x.BlockStride })
          {
            var props = scaleFiles.Key;
            var scale = new WaterfallScale(props.BlockWidth, props.BlockHeight, props.BlockStride, totalTraces, props.DataResolution);
            foreach (DataBlockFile file in scaleFiles)
            {
              scale.AddDataFile(file);
            }
            Scales.Add(scale);
          }

          traces = totalTraces;
          startFrequency = start * OscorResolution;
          // The stop bin is inclusive. Start 10 and stop 19 give 122070.3125 Hz to 244140.625 Hz,
          // which is ten bins.
          stopFrequency = (stop + 1) * OscorResolution;
          amplitudeOffset = dbOffset;
          amplitudeResolution = dbResolution;
          hasPeakTrace = !string.IsNullOrEmpty(peakFile);
        }
        catch (WaterfallLoadException)
        {
          // Rethrown unchanged. Any other failure, such as reading past the end of the file,
          // becomes a generic format error.
          throw;
        }
        catch
        {
          throw new WaterfallLoadException("The spectrogram file did not have the expected format.");
        }
      }
    }

    static void ParseHeaderFromBinaryReader(string filename, BinaryReader reader, out string productString, out string versionString, out Version appVersion, out int startBin, out int stopBin, out float dbOffset, out float dbResolution, out int totalTraces, out string peakFile, out string timestampFile, out int numDataFiles)
    {
      productString = reader.ReadString();
      versionString = reader.ReadString();
      appVersion = new Version(versionString);
      // Revision 764 and later adds an Int32 here and a string after the timestamp file name.
      // Revision 245 and later adds a Single after dbOffset. All three are skipped. A version
      // string with fewer than four parts gives Revision -1, which means the oldest layout.
      if (appVersion.Revision >= 764) { reader.ReadInt32(); }
      startBin = reader.ReadInt32();
      stopBin = reader.ReadInt32();
      dbOffset = reader.ReadSingle();
      if (appVersion.Revision >= 245) { reader.ReadSingle(); }
      dbResolution = reader.ReadSingle();
      totalTraces = reader.ReadInt32();
      // As with data files, only the stored file name is kept and it is resolved beside the .wfl
      // file. An empty peak file name means the recording has no peak trace: peakFile stays null.
      string peakName = Path.GetFileName(reader.ReadString());
      peakFile = peakName.Length == 0 ? null : Path.Combine(Path.GetDirectoryName(filename), peakName);
      timestampFile = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(reader.ReadString()));
      if (appVersion.Revision >= 764) { reader.ReadString(); }
      numDataFiles = reader.ReadInt32();
    }

    /// <summary>
    /// Parses the same header as the constructor. The returned paths sit beside the .wfl file, and
    /// whether they exist is not checked. Errors opening the file propagate unchanged, while header
    /// errors become FormatException.
    /// </summary>
    public static string[] GetDependencies(string filename)
    {
      var files = new List<string>();

      using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
      using (var reader = new BinaryReader(stream))
      {
        try
        {
          string productString, versionString;
          Version appVersion;
          int start, stop;
          float dbOffset, dbResolution;
          int totalTraces;
          string peakFile, timestampFile;
          int numDataFiles;

          ParseHeaderFromBinaryReader(filename, reader, out productString, out versionString, out appVersion, out start, out stop, out dbOffset, out dbResolution, out totalTraces, out peakFile, out timestampFile, out numDataFiles);

          for (int i = 0; i < numDataFiles; i++)
          {
            try
            {
              string dataFile = reader.ReadString();
              files.Add(Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(dataFile)));
            }
            catch (Exception)
            {
              // Ignore all errors
            }
          }
        }
        catch
        {
          throw new FormatException();
        }
      }

      return files.ToArray();
    }

    static DataBlockFile GetBlockReader(string filename)
    {
      // This stream only reads the header. DataBlockFile reopens the file to read blocks.
      using (var reader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
      {
        try
        {
          string productString = reader.ReadString();
          string versionString = reader.ReadString();
          int start = reader.ReadInt32();
          int stop = reader.ReadInt32();
          int scale = reader.ReadInt32();
          int startRow = reader.ReadInt32();
          int endRow = reader.ReadInt32();
          int blockWidth = reader.ReadInt32();
          int blockHeight = reader.ReadInt32();
          reader.ReadInt32();
          // Block data begins right after the header fields, so this position is the base for
          // every block offset.
          long startOfData = reader.BaseStream.Position;

          if (productString != "OSCOR BLUE" && productString != "OSCOR Blue" && productString != "OSCOR Green") { throw new WaterfallDataFileFormatException(); }
          if (endRow < startRow) { throw new WaterfallDataFileFormatException(); }
          if (blockWidth <= 0 || blockHeight <= 0) { throw new WaterfallDataFileFormatException(); }

          // Bins at this scale, divided by block width and rounded up. Start 0, stop 1023, scale 4
          // and width 64 give 256 bins and 4 blocks per row. A scale of 0 throws here and is
          // reported as a format error.
          var blocksRow = (int) Math.Ceiling(((double) ((stop / scale) - (start / scale) + 1)) / blockWidth);
          var blockStartRow = startRow / blockHeight;
          // endRow is exclusive. With startRow 0, endRow 256 and height 64, the block rows run
          // from 0 to 3.
          var blockEndRow = (endRow - 1) / blockHeight;
          var resolution = scale * OscorResolution;

          return new DataBlockFile(filename, blockWidth, blockHeight, blocksRow, blockStartRow, blockEndRow, resolution, startOfData);
        }
        catch
        {
          // Every failure, the validation checks included, surfaces as this one type. The
          // constructor records it in LoadErrors.
          throw new WaterfallDataFileFormatException();
        }
      }
    }

    public override Trace OpenPeakTrace()
    {
      if (string.IsNullOrEmpty(peakFile)) { throw new InvalidOperationException(); }

      ITraceReader reader = peakFile.GetReader();
      return reader.ReadTrace();
    }

    #region Implementation of IWaterfall

    /// <summary>
    /// Gets the underlying waterfall's number of traces.
    /// </summary>
    /// <value>The total number of traces available in the waterfall.</value>
    public override int Traces
    {
      get { return traces; }
    }

    /// <summary>
    /// Gets the waterfall's start frequency.
    /// </summary>
    /// <value>The start frequency of the currently selected waterfall scale.</value>
    public override double StartFrequency
    {
      get { return startFrequency; }
    }

    /// <summary>
    /// Gets the waterfall's stop (end) frequency.
    /// </summary>
    /// <value>The stop frequency of the currently selected waterfall scale.</value>
    public override double StopFrequency
    {
      get { return stopFrequency; }
    }

    /// <summary>
    /// Gets the waterfall's energy axis offset.
    /// </summary>
    /// <value>The value of the first step along the energy axis.</value>
    public override double AmplitudeOffset
    {
      get { return amplitudeOffset; }
    }

    /// <summary>
    /// Gets the resolution, per step, of the waterfall's energy axis.
    /// </summary>
    /// <value>The value of an individual step along the energy/amplitude axis.</value>
    public override double AmplitudeResolution
    {
      get { return amplitudeResolution; }
    }

    /// <summary>
    /// Gets a value indicating whether the waterfall has a peak trace file.
    /// </summary>
    /// <value>true if a peak trace is available; otherwise, false.</value>
    public override bool HasPeakTrace
    {
      get { return hasPeakTrace; }
    }

    /// <summary>
    /// Gets the filename to this waterfall.
    /// </summary>
    /// <value>The name of the file used to open the waterfall.</value>
    public override string Filename
    {
      get { return filename; }
    }

    /// <summary>
    /// Gets the corresponding peak trace file.
    /// </summary>
    /// <value>The name of the peak trace file's original path.</value>
    /// <remarks>This method does not guarantee that the original file can still be found.</remarks>
    public override string PeakTraceFile
    {
      get { return peakFile; }
    }

    #endregion

    #region Implementation of IWaterfall

    /// <summary>
    /// Creates an iterator which enumerates the waterfall's timestamps.
    /// </summary>
    /// <returns>An iterator over the waterfall's timestamps.</returns>
    public override ITimestampReader CreateTimestampReader()
    {
      // A new reader is created on each call, and the caller must dispose it. A missing file
      // throws FileNotFoundException, and a bad header throws FormatException.
      return new O2TimestampReader(timestampFile);
    }

    public override ITraceReconstructor CreateTraceReconstructor()
    {
      return new O2TraceReconstructor(this);
    }

    #endregion
  }
}
