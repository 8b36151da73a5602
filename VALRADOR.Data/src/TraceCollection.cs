/*
 * Holds traces as an ordered, indexable collection with no added behavior.
 */
using System.Collections.ObjectModel;
using VALRADOR.Data.IO;

namespace VALRADOR.Data
{
  public class TraceCollection : System.Collections.ObjectModel.Collection<Trace>
  {
  }
}
