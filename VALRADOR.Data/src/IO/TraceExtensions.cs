/*
 * Picks a trace reader for a file path by its extension, searching a shared static list of
 * handlers that the static constructor seeds with three built-ins before any lookup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VALRADOR.Data.IO
{
  public static class TraceExtensions
  {
    public static ICollection<ITraceFileExtension> Extensions { get; private set; }

    static TraceExtensions()
    {
      Extensions = new List<ITraceFileExtension>();
      
      RegisterExtension(new PeakExtension());
      RegisterExtension(new AvgExtension());
      RegisterExtension(new TraceXExtension());
    }
    
    public static void RegisterExtension(ITraceFileExtension extension)
    {
      Extensions.Add(extension);
    }

    public static ITraceReader GetReader(this string file)
    {
      ITraceReader reader = null;
      string fileExtension = Path.GetExtension(file);
      // Comparison is exact and case-sensitive, including the leading dot; with duplicate
      // extensions the earliest registered handler wins.
      ITraceFileExtension ext = Extensions.FirstOrDefault(x => x.Extension == fileExtension);

      if(ext != null)
      {
        reader = ext.GetReader(file);
      }

      // Null when no handler matches, so callers must check.
      return reader;
    }
  }
}
