namespace VALRADOR.Data.Waterfall
{
  /// <summary>
  /// Stores the coordinates to one data block.
  /// </summary>
  public struct BlockCoordinate
  {
    int x;
    int y;

    /// <summary>
    /// Creates a new BlockCoordinate structure with the supplied coordinates.
    /// </summary>
    /// <param name="x">The block's X coordinate.</param>
    /// <param name="y">The block's Y coordinate.</param>
    public BlockCoordinate(int x, int y)
    {
      this.x = x;
      this.y = y;
    }

    /// <summary>
    /// Gets or sets the block's X coordinate.
    /// </summary>
    /// <value>The block's x coordinate.</value>
    public int X
    {
      get { return x; }
      set { x = value; }
    }

    /// <summary>
    /// Gets or sets the block's Y coordinate
    /// </summary>
    /// <value>The block's Y coordinate.</value>
    public int Y
    {
      get { return y; }
      set { y = value; }
    }

    public override int GetHashCode()
    {
      // Create a unique hashcode which fits in 32 bits (x/y are limited to 16 bits each)
      int hashCode = (X << 16) | (ushort) Y;
      // For X = 2, Y = 5 the hash is 0x00020005 (131077). Values wider than 16 bits may share a
      // hash, but Equals still tells them apart.
      return hashCode;
    }

    public override bool Equals(object obj)
    {
      // Null and any other boxed type compare unequal.
      if (!(obj is BlockCoordinate)) { return false; }

      var coord = (BlockCoordinate) obj;
      return (X == coord.X) && (Y == coord.Y);
    }

    public static bool operator ==(BlockCoordinate lhs, BlockCoordinate rhs)
    {
      return lhs.X == rhs.X && lhs.Y == rhs.Y;
    }

    public static bool operator !=(BlockCoordinate lhs, BlockCoordinate rhs)
    {
      return lhs.X != rhs.X || lhs.Y != rhs.Y;
    }
  }
}
