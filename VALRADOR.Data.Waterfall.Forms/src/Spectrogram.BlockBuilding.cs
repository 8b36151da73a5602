using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace VALRADOR.Data.Waterfall.Forms
{
	public partial class Spectrogram
	{
		/// <summary>
		/// Renders one display block into imageBuffer from Waterfall.GetDataRegion at the selected
		/// data resolution, through colorTable. Display column c spans the frequencies that
		/// ViewToFrequency gives it, and shows the strongest data column inside that span; pixels
		/// outside the data stay transparent. Runs on all worker threads at once and never throws:
		/// a block whose data cannot be read stays transparent. The pixels are written through
		/// LockBits only, since under libgdiplus LockBits writes made after a Graphics was used on
		/// the same bitmap are lost.
		/// </summary>
		private void BuildImageBlock(Bitmap imageBuffer, BlockCoordinate coordinate)
		{
			var width = imageBuffer.Width;
			var height = imageBuffer.Height;
			var pixels = new int[width*height];
			try {
				var blockBounds = GetBlockBounds(coordinate);
				var bounds = Rectangle.Intersect(blockBounds, new Rectangle(0, 0, Width, Height));
				// Data columns per display column; 1e-9 keeps an exact ratio from rounding down.
				var ratio = (StopFrequency - StartFrequency)/Width/Waterfall.SelectedResolution;
				var first = (int) (bounds.Left*ratio + 1e-9);
				var last = Math.Min(Waterfall.Width, (int) Math.Ceiling(bounds.Right*ratio - 1e-9));
				if (!bounds.IsEmpty && last > first) {
					var data = Waterfall.GetDataRegion(first, bounds.Y, last - first, bounds.Height);
					var table = colorTable;
					for (var c = bounds.Left; c < bounds.Right; c++) {
						var from = (int) (c*ratio + 1e-9) - first;
						var to = Math.Min(last - first, Math.Max(from + 1, (int) Math.Ceiling((c + 1)*ratio - 1e-9) - first));
						for (var r = 0; r < bounds.Height && from < to; r++) {
							var value = data[r, from];
							for (var i = from + 1; i < to; i++) {
								if (data[r, i] > value) {
									value = data[r, i];
								}
							}
							pixels[(bounds.Y - blockBounds.Y + r)*width + c - blockBounds.X] = table[value];
						}
					}
				}
			} catch (Exception) {
				// A worker that throws ends the process; the block keeps what was built so far.
			}
			var bits = imageBuffer.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			try {
				for (var row = 0; row < height; row++) {
					Marshal.Copy(pixels, row*width, new IntPtr(bits.Scan0.ToInt64() + row*bits.Stride), width);
				}
			} finally {
				imageBuffer.UnlockBits(bits);
			}
		}
	}
}
