/*
 * Maps a numeric value to a color by linear interpolation between key points, and can precompute a
 * 256-entry ARGB lookup table from a byte-to-value function. The constructor copies and sorts the
 * keys by Value. GetColor clamps values outside the key range to the end colors and otherwise
 * blends the two bracketing keys channel by channel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VALRADOR.Data.Waterfall.Forms
{
  public class ColorKey
  {
    /// <summary>
    /// Builds a new instance on every read, so callers may not share state through it.
    /// </summary>
    public static ColorKey Default
    {
      get
      {
        return new ColorKey(new[]
                            {
                              new GradientKeyValue(-110, Color.Black),
                              new GradientKeyValue(-090, Color.Blue),
                              new GradientKeyValue(-080, Color.Lime),
                              new GradientKeyValue(-070, Color.Yellow),
                              new GradientKeyValue(-060, Color.Orange),
                              new GradientKeyValue(-050, Color.Red),
                              new GradientKeyValue(-040, Color.Magenta),
                            });
      }
    }

    private readonly GradientKeyValue[] colors;
    public ColorKey(IEnumerable<GradientKeyValue> colorsGradientKeys)
    {
      colors = colorsGradientKeys.ToArray();
      // GetColor's forward scan and its clamping both depend on ascending Values.
      Array.Sort(colors, (x,y)=>x.Value.CompareTo(y.Value));
    }

    public int[] Create32BppArgbByteTable(Func<byte,double> function)
    {
      var table = new int[256];
      for(int i = 0; i < table.Length; ++i)
      {
        // Each byte 0..255 goes through the caller's function, then GetColor, then is packed as
        // ARGB.
        table[i] = GetColor(function((byte) i)).ToArgb();
      }
      return table;
    }

    public Color GetColor(double value)
    {
      // With no keys, every value maps to black.
      if(colors.Length==0) 
      {
        return Color.Black;
      }
      if(value <= colors[0].Value)
      {
        return colors[0].Color;
      }
      if(value >= colors[colors.Length-1].Value)
      {
        return colors[colors.Length-1].Color;
      }

      var i = 0;
      
      // For Default and -85, the scan stops at i=1, giving Blue and Lime with fraction 0.5.
      // Because value lies above lower.Value and at or below upper.Value here, equal adjacent keys
      // cannot make the divisor zero.
      while(value > colors[i+1].Value) { i++; }

      var lower = colors[i];
      var upper = colors[i+1];
      var fraction = (value-lower.Value)/(upper.Value-lower.Value);

      var r = (byte)Math.Round(lower.Color.R + (upper.Color.R-lower.Color.R)*fraction);
      var g = (byte)Math.Round(lower.Color.G + (upper.Color.G-lower.Color.G)*fraction);
      var b = (byte)Math.Round(lower.Color.B + (upper.Color.B-lower.Color.B)*fraction);

      // The three-argument FromArgb makes the result fully opaque.
      return Color.FromArgb(r,g,b);
    }

    public GradientKeyValue[] GetSortedKeys()
    {
      // The copy keeps callers from reordering the internal sorted array.
      return (GradientKeyValue[])colors.Clone();
    }

    private readonly GradientKeyComparer comparer = new GradientKeyComparer();

    private class GradientKeyComparer:IComparer
    {
      #region IComparer Members

      public int Compare(object x, object y)
      {
        return (((GradientKeyValue)x).Value).CompareTo((double) y);
      }

      #endregion
    }
  }
}
