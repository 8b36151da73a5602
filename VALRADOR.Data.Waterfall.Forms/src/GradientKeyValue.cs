/*
 * Pairs a numeric position on the gradient with the color drawn at that position.
 */
using System.Drawing;

namespace VALRADOR.Data.Waterfall.Forms
{
  public struct GradientKeyValue
  {
    public GradientKeyValue(double value, Color color):this()
    {
      Value = value;
      Color = color;
    }
    public Color Color { get; set; }
    public double Value { get; set; }
  }
}
