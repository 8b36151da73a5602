using System.Collections.ObjectModel;

namespace VALRADOR.Data
{
  /// <summary>
  /// A location in a tree of locations; its children are the locations within it.
  /// </summary>
  public class LocationNode
  {
    /// <summary>
    /// The location this node shows.
    /// </summary>
    public Location Location { get; private set; }

    /// <summary>
    /// Observable, so a bound tree shows nodes added later.
    /// </summary>
    public ObservableCollection<LocationNode> Children { get; private set; }

    public LocationNode(Location location)
    {
      Location = location;
      Children = new ObservableCollection<LocationNode>();
    }
  }
}
