using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using VALRADOR.Data.IO;

namespace VALRADOR.Data.Waterfall
{
  /// <summary>
  /// Represents the source of waterfall spectrogram data. Derive from this class to add support for different data sources.
  /// </summary>
  public abstract class WaterfallDataSource : IDisposable
  {
    /// <summary>
    /// Fixed at construction. SwitchScale uses it to choose between the shared block cache and
    /// reading straight from the scale.
    /// </summary>
    readonly bool cacheData;
    readonly WaterfallScaleCollection scales = new WaterfallScaleCollection();
    DataBlockCache dataCache;
    bool isDisposed;
    /// <summary>
    /// -1 means no resolution has been chosen yet. Until one is, GetDataRegion throws and
    /// SelectedResolution reports 0.
    /// </summary>
    int selectedResolutionIndex = -1;
    WaterfallRegionBuilder regionBuilder;

    /// <summary>
    /// Stores the last error creating the waterfall.
    /// </summary>
    protected Collection<WaterfallLoadError> LoadErrors = new Collection<WaterfallLoadError>();

    /// <summary>
    /// Indicates that the scale has changed.
    /// </summary>
    public event EventHandler ScaleChanged;

    /// <summary>
    /// Constructs a new WaterfallDataSource object.
    /// </summary>
    /// <param name="cacheData">Indicates whether data should be cached. (This has no effect if the underlying data source must be decompressed.)</param>
    protected WaterfallDataSource(bool cacheData)
    {
      this.cacheData = cacheData;
      // This is a read-only view over LoadErrors, so errors a derived class adds later also show
      // up here.
      DataFileLoadErrors = new ReadOnlyCollection<WaterfallLoadError>(LoadErrors);
    }

    /// <summary>
    /// Releases any resources held by this object.
    /// </summary>
    ~WaterfallDataSource()
    {
      Dispose(false);
    }

    /// <summary>
    /// Gets the underlying <see cref="WaterfallScale"/> objects.
    /// </summary>
    /// <value>The list of <see cref="WaterfallScale"/> objects.</value>
    protected WaterfallScaleCollection Scales
    {
      get { return scales; }
    }

    /// <summary>
    /// Gets the number of traces in the waterfall.
    /// </summary>
    /// <value>The number of traces.</value>
    public abstract int Traces { get; }

    /// <summary>
    /// Gets a list of available resolutions in Hz per bin. A higher resolution will result in a clearer waterfall displayi but may slow loading.
    /// </summary>
    /// <value>The list of available spectrogram resolutions in Hz per bin.</value>
    public IList<double> Resolutions
    {
      // Builds a new list on every call, in the same order as Scales, so an index into it also
      // indexes scales.
      get { return scales.Select(x => x.DataResolution).ToList(); }
    }

    /// <summary>
    /// Gets or sets the selected resolution from the list in <see cref="P:Resolutions"/>, using an index into the list.
    /// </summary>
    /// <value>The index of the selected resolution.</value>
    /// <exception cref="T:System.ArgumentOutOfRangeException">The selected resolution index is out of range.</exception>
    public int SelectedResolutionIndex
    {
      get { return selectedResolutionIndex; }
      set
      {
        // Checked against the current scale count, so no index is valid until a derived class has
        // filled Scales.
        if (value < 0 || value >= Resolutions.Count) { throw new ArgumentOutOfRangeException(); }

        // Choosing the same index again does nothing: the builder is not rebuilt and ScaleChanged
        // is not raised.
        if (selectedResolutionIndex != value)
        {
          selectedResolutionIndex = value;
          SwitchScale();
        }
      }
    }

    /// <summary>
    /// Gets the selected resolution.
    /// </summary>
    /// <value>The selected resolution, in hertz per bin.</value>
    public double SelectedResolution
    {
      get { return selectedResolutionIndex == -1 ? 0 : Resolutions[SelectedResolutionIndex]; }
    }

    #region Implementation of IWaterfall

    /// <summary>
    /// Gets the start frequency.
    /// </summary>
    /// <value>The start frequency, in hertz.</value>
    /// <remarks>This frequency reflects the limits of the collected data and may include approximations at the extremes of the scale.</remarks>
    public abstract double StartFrequency { get; }

    /// <summary>
    /// Gets the stop (end) frequency.
    /// </summary>
    /// <value>The stop frequency, in hertz.</value>
    /// <remarks>This frequency reflects the limits of the collected data and may include approximations at the extremes of the scale.</remarks>
    public abstract double StopFrequency { get; }

    /// <summary>
    /// Gets the offset of the amplitude axis.
    /// </summary>
    /// <value>The minimum value of the amplitude axis.</value>
    public abstract double AmplitudeOffset { get; }

    /// <summary>
    /// Gets the resolution, per step, of the amplitude axis.
    /// </summary>
    /// <value>The amplitude axis resolution.</value>
    public abstract double AmplitudeResolution { get; }

    /// <summary>
    /// Gets the width of the waterfall.
    /// </summary>
    /// <value>The width of the waterfall.</value>
    /// <remarks>The waterfall's width is determined by the number of bins in the data and the selected resolution.</remarks>
    public int Width { get; protected set; }

    /// <summary>
    /// Gets the height of the waterfall.
    /// </summary>
    /// <value>The number of traces in the waterfall.</value>
    public int Height { get; protected set; }

    /// <summary>
    /// Gets whether additional peak trace information is available.
    /// </summary>
    /// <value>true if a peak trace is available; otherwise, false.</value>
    public abstract bool HasPeakTrace { get; }

    /// <summary>
    /// Gets the name of the peak trace file.
    /// </summary>
    /// <value>The peak trace's file name, if one exists; otherwise, null.</value>
    /// <remarks>This method does not guarantee that the file itself exists.</remarks>
    public abstract string PeakTraceFile { get; }

    /// <summary>
    /// Gets the name of the file this waterfall was opened from.
    /// </summary>
    /// <value>The waterfall's file name.</value>
    public abstract string Filename { get; }

    /// <summary>
    /// Gets a value indicating whether this instance has load errors.
    /// </summary>
    /// <value>true if this instance has load errors; otherwise, false.</value>
    public bool HasLoadErrors
    {
      get { return LoadErrors.Count > 0; }
    }

    /// <summary>
    /// Gets a read-only collection of <see cref="T:VALRADOR.Data.Waterfall.WaterfallLoadError"/> objects explaining what went wrong loading data files (if anything).
    /// </summary>
    /// <value>A collection of <see cref="T:VALRADOR.Data.Waterfall.WaterfallLoadError"/> objects.</value>
    /// <remarks>These errors reflect data files which were present at load time but which could not be read.</remarks>
    public ReadOnlyCollection<WaterfallLoadError> DataFileLoadErrors { get; private set; }

    #endregion

    /// <summary>
    /// Deserializes an instance of WaterfallDataSource from a file.
    /// </summary>
    /// <param name="filename">The file being opened.</param>
    /// <param name="cache">Whether to cache decompressed data.</param>
    /// <returns>The file's containing WaterfallDataSource.</returns>
    public static WaterfallDataSource Open(string filename, bool cache)
    {
      // The extension is compared case-insensitively. Only .wfl opens a source. Any extension
      // other than .wfl or .wflx throws ArgumentException.
      if (string.Equals(Path.GetExtension(filename), ".wfl", StringComparison.OrdinalIgnoreCase))
      {
        return new OSCORII.O2Waterfall(filename, cache);
      }
      if (string.Equals(Path.GetExtension(filename), ".wflx", StringComparison.OrdinalIgnoreCase))
      {
        throw new NotImplementedException();
      }
      throw new ArgumentException();
    }

    /// <summary>
    /// Discovers additional files which are needed for the waterfall data to be read correctly.
    /// </summary>
    /// <param name="filename">The file being opened.</param>
    /// <returns>A collection of names of files upon which this file depends.</returns>
    public static string[] GetDependencies(string filename)
    {
      if (string.Equals(Path.GetExtension(filename), ".wfl", StringComparison.OrdinalIgnoreCase))
      {
        return OSCORII.O2Waterfall.GetDependencies(filename);
      }
      if (string.Equals(Path.GetExtension(filename), ".wflx", StringComparison.OrdinalIgnoreCase))
      {
        throw new NotImplementedException();
      }
      throw new ArgumentException();
    }


    /// <summary>
    /// Returns an block of the waterfall's spectrogram data.
    /// /// </summary>
    /// <param name="x">The block's left bound.</param>
    /// <param name="y">The block's lower bound.</param>
    /// <param name="width">The block's width.</param>
    /// <param name="height">The block's height.</param>
    /// <returns>A matrix of data bits indexed by [x residual, y residual] corresponding to the desired region.</returns>
    /// <exception cref="System.InvalidOperationException">A resolution must be selected before getting data.</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">The region to be returned must not exceed the limits of the waterfall.</exception>
    public virtual byte[,] GetDataRegion(int x, int y, int width, int height)
    {
      if (selectedResolutionIndex == -1) { throw new InvalidOperationException("A resolution must be selected before getting data"); }

      return regionBuilder.GetRegion(x, y, width, height);
    }

    /// <summary>
    /// Creates an iterator which reads through the waterfall's timestamps.
    /// </summary>
    /// <returns>An iterator which moves through the waterfall's timestamps.</returns>
    public abstract ITimestampReader CreateTimestampReader();

    /// <summary>
    /// Returns an iterator which reconstructs entire traces.
    /// </summary>
    /// <returns>A trace reconstructor.</returns>
    /// <remarks>Trace reconstruction is likely to require a great deal more memory than region-based reconstruction.</remarks>
    public abstract ITraceReconstructor CreateTraceReconstructor();

    /// <summary>
    /// Opens the peak trace file and reads its data in a format immediately ready for display.
    /// </summary>
    /// <returns>The <see cref="Trace"/> which is contained in the waterfall's peak trace file.</returns>
    public abstract Trace OpenPeakTrace();

    /// <summary>
    /// Notifies observers that the scale has changed.
    /// </summary>
    /// <param name="e">Any dispatch information.</param>
    protected virtual void OnScaleChanged(EventArgs e)
    {
      // Copying the handler to a local keeps an unsubscribe between the null check and the call
      // from causing a NullReferenceException.
      var handler = ScaleChanged;
      if (handler != null) handler(this, e);
    }

    void SwitchScale()
    {
      WaterfallScale scale = scales[selectedResolutionIndex];

      if (cacheData)
      {
        // The cache is created once. Later switches point the same cache at the new scale instead
        // of allocating another one.
        if (dataCache == null) { dataCache = new DataBlockCache(scale, 25000); }
        else
        {
          dataCache.BlockSource = scale;
        }
        // The region builder is rebuilt on every switch so it reads from the newly selected
        // source.
        regionBuilder = new WaterfallRegionBuilder(dataCache);
      }
      else
      {
        regionBuilder = new WaterfallRegionBuilder(scale);
      }

      // Frequencies are rounded to the nearest bin. For start 0 Hz and stop 1,000,000 Hz at
      // 12207.03125 Hz per bin: 81.92 + 0.5 truncates to 82, so stopBin is 81 and Width is 82.
      var startBin = (int) ((StartFrequency / SelectedResolution) + 0.5);
      var stopBin = (int) ((StopFrequency / SelectedResolution) + 0.5) - 1;
      Width = (stopBin - startBin) + 1;
      // Height is always the full trace count, whatever the resolution.
      Height = Traces;

      // The event is raised only after Width and Height are updated, so handlers see the new
      // dimensions.
      OnScaleChanged(EventArgs.Empty);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Makes repeated Dispose calls no-ops.
      if (!isDisposed)
      {
        // Managed objects are touched only on an explicit Dispose. The finalizer path only sets
        // the flag.
        if (disposing)
        {
          // Free the managed resource(s).
          foreach (DataBlockFile file in scales.SelectMany(x => x.DataBlockFiles))
          {
            // The scales hold the data files, and their streams are closed here before the scales
            // are cleared.
            file.Dispose();
          }

          scales.Clear();
          dataCache = null;
          regionBuilder = null;
        }

        // Mark the object as disposed
        isDisposed = true;
      }
    }

    #region Implementation of IDisposable

    /// <summary>
    /// Releases any resources held by this object.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
