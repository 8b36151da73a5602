using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace VALRADOR.Data.Waterfall.Forms
{
	/// <summary>
	/// Holds up to capacity block images in bitmaps allocated once and reused, evicting the least
	/// recently stored or read blocks when full. It has no locking of its own; Spectrogram locks it
	/// around every call.
	/// </summary>
	public class ImageBlockCache : IDisposable
	{
		private readonly LinkedList<Image> allImageBuffers;
		private readonly int capacity;
		private readonly Dictionary<BlockCoordinate, Image> imageCache;

		/// <summary>
		/// Each store or hit stamps the next counter value, so a lower stamp means less recently
		/// used. Stamps are unique, which the SortedList in FreeSpace requires.
		/// </summary>
		private readonly Dictionary<BlockCoordinate, int> timestamps;

		protected bool IsDisposed;

		private int currentTimestamp;

		private LinkedList<Image> freeImageBuffers;
		public ImageBlockCache(int capacity, int imageWidth, int imageHeight, PixelFormat format)
		{
			this.capacity = capacity;
			currentTimestamp = 0;
			imageCache = new Dictionary<BlockCoordinate, Image>(capacity);
			timestamps = new Dictionary<BlockCoordinate, int>(capacity);
			freeImageBuffers = new LinkedList<Image>();
			allImageBuffers = new LinkedList<Image>();
			//initialize free images
			for (var i = 0; i < capacity; i++) {
				// With Spectrogram's 100 blocks of 500×500 at 4 bytes per pixel, this allocates
				// about 100 MB up front.
				var buffer = new Bitmap(imageWidth, imageHeight, format);
				freeImageBuffers.AddLast(buffer);
				allImageBuffers.AddLast(buffer);
			}
		}

		public int Capacity
		{
			get
			{
				return capacity;
			}
		}


		/// <summary>
		/// Releases all resource used by the <see cref="VALRADOR.Data.Waterfall.Forms.ImageBlockCache"/> object.
		/// </summary>
		/// <remarks>Call Dispose when you are finished using the <see
		/// cref="VALRADOR.Data.Waterfall.Forms.ImageBlockCache"/>. The Dispose method leaves the <see
		/// cref="VALRADOR.Data.Waterfall.Forms.ImageBlockCache"/> in an unusable state. After calling Dispose, you must
		/// release all references to the <see cref="VALRADOR.Data.Waterfall.Forms.ImageBlockCache"/> so the garbage
		/// collector can reclaim the memory that the <see cref="VALRADOR.Data.Waterfall.Forms.ImageBlockCache"/>
		/// was occupying.</remarks>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Destructor calls overloaded Dispose method to release unmanaged resources held by the <see
		/// cref="VALRADOR.Data.Waterfall.Forms.ImageBlockCache"/> object.
		/// </summary>
		~ImageBlockCache()
		{
			Dispose(false);
		}


		public void CacheBlock(BlockCoordinate coord, Image image)
		{
			if (image == null) {
				throw new ArgumentException();
			}
			Image buffer;
			// A block that is already cached is redrawn into its own bitmap instead of taking a
			// free one.
			if (imageCache.ContainsKey(coord)) {
				buffer = imageCache[coord];
			}
			else {
				if (freeImageBuffers.Count <= 0) {
					FreeSpace();
				}

				buffer = freeImageBuffers.Dequeue();
			}

			//draw the image to the image buffer
			using (var g = Graphics.FromImage(buffer)) {
				// Drawing copies the pixels, so the caller may reuse image afterwards. SourceCopy
				// replaces the old block's pixels instead of blending over them.
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				g.DrawImage(image, 0, 0);
			}

			//Mark the timestamp
			timestamps[coord] = currentTimestamp++;

			//Cache the image buffer
			imageCache[coord] = buffer;
		}

		public void Clear()
		{
			timestamps.Clear();
			imageCache.Clear();
			// Bitmaps are kept and handed out again, and their old pixels are overwritten by the
			// next CacheBlock.
			freeImageBuffers = new LinkedList<Image>(allImageBuffers);
			currentTimestamp = 0;
		}

		public bool ContainsKey(BlockCoordinate coord)
		{
			return imageCache.ContainsKey(coord);
		}

		private void FreeSpace()
		{
			//remove old cached images
			//order cached blocks by timestamp, oldest first
			var sortedTimestamps = new SortedList<long, BlockCoordinate>(capacity);
			foreach (var kvp in timestamps) {
				sortedTimestamps.Add(kvp.Value, kvp.Key);
			}
			//remove oldest (20%) of ordered items & add them to freeimages
			var removeCount = (int) Math.Ceiling(capacity*0.20);
			for (var i = 0; i < removeCount; i++) {
				var key = sortedTimestamps.Values[i];
				freeImageBuffers.Queue(imageCache[key]);
				timestamps.Remove(key);
				imageCache.Remove(key);
			}
		}

		public bool TryGetBlock(BlockCoordinate coord, out Image image)
		{
			var got = imageCache.TryGetValue(coord, out image);
			if (got) {
				// A hit refreshes the stamp, so blocks just read are among the last to be evicted.
				timestamps[coord] = currentTimestamp++;
			}
			return got;
		}

		/// <summary>
		/// Implementation of the IDisposable pattern; by default only called if one of Dispose pattern methods were called.
		/// </summary>
		/// <param name="disposing">Whether or not all resources should be destroyed.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (!IsDisposed) {
				// The finalizer path disposes nothing.
				if (disposing) {
					foreach (var image in allImageBuffers) {
						image.Dispose();
					}
					allImageBuffers.Clear();
					freeImageBuffers.Clear();
					imageCache.Clear();
				}
				IsDisposed = true;
			}
		}
	}
}
