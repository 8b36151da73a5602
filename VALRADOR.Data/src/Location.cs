namespace VALRADOR.Data
{
  /// <summary>
  /// A named place within a site.
  /// </summary>
  public class Location
  {
    /// <summary>
    /// Name shown for the location.
    /// </summary>
    public string Name { get; private set; }

    public Location(string name)
    {
      Name = name;
    }
  }
}
