/*
 * A mutable list of gradient keys that adds no members to its base collection.
 */
using System.Collections.ObjectModel;

namespace VALRADOR.Data.Waterfall.Forms
{
  public class GradientKeyValueCollection:Collection<GradientKeyValue>
  {

  }
}
