/*
 * Describes a grid of equally sized image blocks and fills a supplied image with the block at x,
 * y.
 */
using System.Drawing;

namespace VALRADOR.Data.Waterfall.Forms
{
  public interface IImageBlockSource
  {
    int BlockWidth { get; }
    int BlockHeight { get; }
    int BlocksTall { get; }
    int BlocksWide { get; }
    double Resolution { get; }
    void GetBlock(Image image, int x, int y);
  }
}
