using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
namespace VALRADOR.Data.Waterfall.Forms
{
	public partial class Spectrogram : IDisposable
	{
		/// <summary>
		/// Blocks tile the data in 500×500 pixel squares. Block (2,1) covers X 1000–1499 and Y
		/// 500–999.
		/// </summary>
		private readonly Size blockSize = new Size(500, 500);

		private readonly List<Thread> blockThreads = new List<Thread>(NumberThreads);

		private readonly LinkedList<BlockCoordinate> requestedBlocks = new LinkedList<BlockCoordinate>();

		private readonly object viewSyncObject = new object();

		private readonly LinkedList<BlockCoordinate> workingBlocks = new LinkedList<BlockCoordinate>();

		private const int NumberThreads = 10;

		private const int MaxRequests = 100;

		private const int MaxCached = 100;

		private ImageBlockCache blockCache;

		/// <summary>
		/// The semaphore count matches the number of entries in requestedBlocks, so each worker
		/// wake-up takes exactly one request. The count can never exceed MaxRequests.
		/// </summary>
		private Semaphore blockRequest = new Semaphore(0, MaxRequests);

		private int[] colorTable;

		private bool disposed;

		private Image placeholderImage;

		private double resolution;

		private volatile bool runRequestThreads = true;

		private Rectangle viewBounds;

		private Image viewBuffer;

		/// <summary>
		/// Throws when source is null, and Min throws when source has no resolutions. Resolution is
		/// set last because it starts the worker threads, which need the cache, the placeholder and
		/// ColorKey already in place.
		/// </summary>
		public Spectrogram(WaterfallDataSource source)
		{
			if (source == null) {
				throw new ArgumentNullException();
			}
			Waterfall = source;
			blockCache = new ImageBlockCache(MaxCached, BlockSize.Width, BlockSize.Height, PixelFormat.Format32bppArgb);
			CreatePlaceholderImage();
			ColorKey = ColorKey.Default;
			Resolution = source.Resolutions.Min();
		}

		~Spectrogram()
		{
			Dispose(false);
		}

		public Size BlockSize
		{
			get
			{
				return blockSize;
			}
		}

		/// <summary>
		/// Gets or sets the color key used when drawing spectrograms.
		/// </summary>
		/// <value>The color key.</value>
		public ColorKey ColorKey { get; set; }

		/// <summary>
		/// Gets the height of the spectrogram in traces.
		/// </summary>
		/// <value>The height.</value>
		public int Height
		{
			get
			{
				return Waterfall.Traces;
			}
		}

		/// <summary>
		/// Gets or sets the resolution of the data shown in the spectrogram in Hertz/bin. A lower resolution will increase memory usage and may cause display delays.
		/// </summary>
		/// <value>The resolution.</value>
		public double Resolution
		{
			get
			{
				return resolution;
			}
			set
			{
				resolution = value;
				ChangeResolution();
			}
		}

		public double MinResolution
		{
			get
			{
				return Waterfall.Resolutions.Min();
			}
		}

		public double StartFrequency
		{
			get
			{
				return Waterfall.StartFrequency;
			}
		}

		public double StopFrequency
		{
			get
			{
				return Waterfall.StopFrequency;
			}
		}

		/// <summary>
		/// Gets or sets the view bounds, used to display a portion of the spectrogram. Control what the user sees using this.
		/// </summary>
		/// <value>The view bounds.</value>
		public Rectangle ViewBounds
		{
			get
			{
				return viewBounds;
			}
			set
			{
				ChangeView(value.X, value.Y, value.Width, value.Height);
			}
		}

		public WaterfallDataSource Waterfall { get; private set; }

		/// <summary>
		/// Gets the width of the spectrogram in bins.
		/// </summary>
		/// <value>The width.</value>
		public int Width
		{
			get
			{
				// Bins are rounded up so a partial last bin still gets a column. 0–1000 Hz at 3
				// Hz/bin gives 333.3, so 334 bins.
				return
				(int)
				Math.Ceiling((Waterfall.StopFrequency - Waterfall.StartFrequency) / resolution);
			}
		}

		/// <summary>
		/// Each worker renders into its own buffer and reuses it for every block. The cache copies
		/// the pixels, so the buffer is free again once the block is cached.
		/// </summary>
		private void BlockRequestThread()
		{
			Bitmap imageBuffer;
			BlockCoordinate coordinate;
			imageBuffer = new Bitmap(BlockSize.Width, BlockSize.Height, PixelFormat.Format32bppArgb);
			try {
				//we want our thread to run indefinitely until it gets killed
				while (runRequestThreads) {
					//wait on something to do
					blockRequest.WaitOne();
					//get next item from requestedBlocks
					lock (requestedBlocks) {
						lock (workingBlocks) {
							// Locks are taken requestedBlocks then workingBlocks, the same order
							// as in RequestBlocksIfNotAlready. Moving the coordinate to
							// workingBlocks stops ChangeView from requesting it again while it is
							// being built.
							coordinate = requestedBlocks.Pop();
							workingBlocks.Queue(coordinate);
						}
					}
					//Build the image block, rendering the image to the image buffer
					BuildImageBlock(imageBuffer, coordinate);
					//Cache the image block
					lock (blockCache) {
						blockCache.CacheBlock(coordinate, imageBuffer);
					}
					lock (workingBlocks) {
						// The coordinate leaves workingBlocks only after it is cached, so it is
						// always in one of the two and cannot be requested twice.
						workingBlocks.Remove(coordinate);
					}
					//render the block
					RenderBlockToView(imageBuffer, coordinate, true);
				}
			} catch (ThreadInterruptedException) {
				//thread is being killed, gracefully exit
			}
			// Interrupt raises ThreadInterruptedException out of WaitOne or any later blocking
			// call, which ends up here.
			imageBuffer.Dispose();
		}

		/// <summary>
		/// Workers are stopped first so none touches the cache or the queues while they are
		/// cleared. Cached blocks belong to the old resolution and are dropped. A new semaphore
		/// replaces the old one, whose count still reflects the discarded requests.
		/// </summary>
		private void ChangeResolution()
		{
			//pause requests
			KillBlockThreadsAndWait();
			blockCache.Clear();
			requestedBlocks.Clear();
			workingBlocks.Clear();
			blockRequest.Close();
			blockRequest = new Semaphore(0, MaxRequests);
			// The scale is chosen before the threads restart, so every new block is built from it.
			SelectBestDataScale();
			//unpause requests
			CreateBlockThreads();
		}

		/// <summary>
		/// Changes the view bounds.
		/// </summary>
		/// <param name="viewBounds">View bounds.</param>
		public void ChangeView(Rectangle viewBounds)
		{
			ChangeView(viewBounds.X, viewBounds.Y, viewBounds.Width, viewBounds.Height);
		}

		/// <summary>
		/// Changes the view bounds.
		/// </summary>
		/// <param name="x">X.</param>
		/// <param name="y">Y.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public void ChangeView(int x, int y, int width, int height)
		{
			// Lock order here is viewSyncObject, then blockCache, then requestedBlocks and
			// workingBlocks. RenderBlockToView takes viewSyncObject again, which Monitor allows on
			// the same thread.
			lock (viewSyncObject) {
				//we need to re-create our view buffer. Block all rendering threads (lock access to view buffer)
				if (viewBuffer == null || viewBuffer.Size != new Size(width, height)) {
					// A zero width or height makes the Bitmap constructor throw.
					if (viewBuffer != null) {
						viewBuffer.Dispose();
					}
					viewBuffer = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				}
				viewBounds = new Rectangle(x, y, width, height);
				//clear the view buffer
				ClearView();
				//find the intersecting blocks
				IEnumerable<BlockCoordinate> intersectingBlocks = GetBlocksIntersectingWith(viewBounds);
				var newBlocks = new LinkedList<BlockCoordinate>();
				//get the blocks that we need. Block access to cache
				lock (blockCache) {
					foreach (var coord in intersectingBlocks) {
						Image blockImage;
						//if any blocks we need are not cached, we need to request them
						if (!blockCache.TryGetBlock(coord, out blockImage)) {
							newBlocks.AddLast(coord);
							//put a placeholder image in its place - we will show the new
							//image once the block has been rendered (see RenderBlockToView method)
							blockImage = placeholderImage;
						}
						//render the block to the screen buffer
						RenderBlockToView(blockImage, coord, false);
					}
					//request the blocks that we don't have.
					//We use Reverse because most recently requested should get rendered first
					RequestBlocksIfNotAlready(newBlocks.Reverse());
				}
			}
		}

		private void ClearView()
		{
			using (var g = Graphics.FromImage(viewBuffer)) {
				g.Clear(Color.Transparent);
			}
		}

		/// <summary>
		/// Creates the block threads and starts them.
		/// </summary>
		private void CreateBlockThreads()
		{
			runRequestThreads = true;
			// The table is rebuilt on each restart, so a ColorKey change takes effect at the next
			// resolution change. The lambda turns a raw value x into x*AmplitudeResolution +
			// AmplitudeOffset.
			colorTable = ColorKey.Create32BppArgbByteTable(x => x * Waterfall.AmplitudeResolution + Waterfall.AmplitudeOffset);
			for (var i = 0; i < NumberThreads; i++) {
				// Background threads never keep the process alive on exit.
				var thread = new Thread(BlockRequestThread) {
					Name = "Block Request Thread",
					IsBackground = true
				};
				blockThreads.Add(thread);
				thread.Start();
			}
		}

		private void CreatePlaceholderImage()
		{
			if (placeholderImage != null) {
				placeholderImage.Dispose();
			}
			placeholderImage = new Bitmap(BlockSize.Width, BlockSize.Height, PixelFormat.Format32bppArgb);
			using (var g = Graphics.FromImage(placeholderImage))
			using (var brush = new SolidBrush(Color.Black))
			using (var font = new Font("Arial", 12)) {
				var textSize = g.MeasureString("Loading", font);
				g.Clear(Color.Transparent);
				// Centres the text. A 60×18 measurement is drawn at (220, 241) in a 500×500 block.
				g.DrawString("Loading", font, brush, (placeholderImage.Width - textSize.Width)/2, (placeholderImage.Height - textSize.Height)/2);
			}
		}

		/// <summary>
		/// region is the part of the view buffer, in view-buffer pixels, that is drawn at position.
		/// </summary>
		public void DrawTo(Graphics gfx, Point position, Rectangle region)
		{
			lock (viewSyncObject) {
				if (viewBuffer != null) {
					gfx.DrawImage(viewBuffer, position.X, position.Y, region, GraphicsUnit.Pixel);
				}
			}
		}

		/// <summary>
		/// Draws the spectrogram to a given graphics object.
		/// </summary>
		/// <param name="gfx">Graphics.</param>
		/// <param name="position">Position.</param>
		public void DrawTo(Graphics gfx, Point position)
		{
			//lock view
			lock (viewSyncObject) {
				if (viewBuffer != null) {
					gfx.DrawImage(viewBuffer, position.X, position.Y);
				}
			}
		}

		private Rectangle GetBlockBounds(BlockCoordinate coord)
		{
			return new Rectangle(coord.X*BlockSize.Width, coord.Y*BlockSize.Height, BlockSize.Width, BlockSize.Height);
		}

		private IEnumerable<BlockCoordinate> GetBlocksIntersectingWith(Rectangle region)
		{
			// Blocks are looked up only over the part of region inside the data. An area from X
			// 250 to 1250 gives startX 0 and stopX 2, so three block columns.
			var area = Rectangle.Intersect(region, new Rectangle(0, 0, Width, Height));
			var blockWidth = BlockSize.Width;
			var blockHeight = BlockSize.Height;
			var startX = area.Left/blockWidth;
			var startY = area.Top/blockHeight;
			var stopX = area.Right/blockWidth;
			var stopY = area.Bottom/blockHeight;
			for (var y = startY; y <= stopY; y++)
				for (var x = startX; x <= stopX; x++) {
					yield return new BlockCoordinate(x, y);
				}
		}

		private void KillBlockThreadsAndWait()
		{
			//kill current block threads, wait for them to die
			runRequestThreads = false;
			// The flag is cleared before interrupting, so a worker busy building a block leaves at
			// its next loop check. Interrupt wakes those blocked in WaitOne, and Join waits for
			// all of them before shared state is touched.
			foreach (var thread in blockThreads) {
				thread.Interrupt();
			}
			//join blocks threads to wait for them to exit
			foreach (var thread in blockThreads) {
				thread.Join();
			}
			blockThreads.Clear();
		}

		/// <summary>
		/// Raises the view updated event.
		/// </summary>
		/// <param name="args">Arguments.</param>
		protected virtual void OnViewUpdated(ViewRegionUpdatedEventArgs args)
		{
			var handler = ViewUpdated;
			if (handler != null) {
				handler(this, args);
			}
		}

		private void RequestBlock(BlockCoordinate coord)
		{
			lock (requestedBlocks) {
				// When the queue is full, the oldest request is dropped and the new one is added
				// without Release. This keeps the semaphore count equal to the queue length, since
				// a Release past MaxRequests would throw SemaphoreFullException.
				if (requestedBlocks.Count >= MaxRequests) {
					//buffer overrun, we should drop the least recently requested item in order to get the most recent ones
					requestedBlocks.Dequeue();
					requestedBlocks.Push(coord);
				}
				else {
					requestedBlocks.Push(coord);
					blockRequest.Release();
				}
			}
		}

		/// <summary>
		/// Requests the blocks if they are not requested already.
		/// </summary>
		/// <param name="blocks">Blocks.</param>
		private void RequestBlocksIfNotAlready(IEnumerable<BlockCoordinate> blocks)
		{
			lock (requestedBlocks) {
				lock (workingBlocks) {
					// Except also removes duplicates from blocks. ToList finishes the lazy query
					// before RequestBlock changes requestedBlocks, which the query reads.
					foreach (var block in blocks.Except(requestedBlocks.Concat(workingBlocks)).ToList()) {
						RequestBlock(block);
					}
				}
			}
		}

		private void RenderBlockToView(Image image, BlockCoordinate coord, bool notify)
		{
			var updated = false;
			var updatedRegion = Rectangle.Empty;
			lock (viewSyncObject) {
				// With view (300,0,800,600) and block (1,0) at (500,0,500,500), the intersection
				// is (500,0,500,500). The source then starts at block pixel 0 and the destination
				// at view pixel 200.
				var blockBounds = GetBlockBounds(coord);
				//Check for overlap
				if (viewBounds.IntersectsWith(blockBounds)) {
					//Insert block into image buffer
					using (var g = Graphics.FromImage(viewBuffer)) {
						//The intersecting region of the two rectangles
						var intersection = Rectangle.Intersect(viewBounds, blockBounds);
						//The region to render the block to
						var destRect = intersection;
						//The source region - the part of the image coming from the block
						var srcRect = intersection;
						//Offsets for source rect - because the image is not at 0,0 and the intersection is in absolute coords
						srcRect.Offset(-blockBounds.X, -blockBounds.Y);
						//Offset for the dest rect, we have to render to the buffer which is not at 0,0 and intersection is absolute again
						destRect.Offset(-viewBounds.X, -viewBounds.Y);
						//Perform the actual draw
						g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
						updatedRegion = destRect;
						updated = true;
					}
				}
			}
			//Notify outside of lock in order to prevent locks during UI updates (possible deadlock)
			if (updated && notify) {
				OnViewUpdated(new ViewRegionUpdatedEventArgs(updatedRegion));
			}
		}

		/// <summary>
		/// Chooses the proper resolution of data (from available) which is not more precise than the displayed resolution
		/// (doesn't show information that isn't there).
		/// </summary>
		private void SelectBestDataScale()
		{
			var min = Waterfall.Resolutions.Min();
			// Picks the largest available resolution not above the requested one, or the smallest
			// when all are above it. With {1, 5, 10}, 7 gives 5, 20 gives 10 and 0.5 gives 1.
			var selection = resolution < min
				? min
				: Waterfall.Resolutions.OrderBy(x => x).Last(x => resolution >= x);
			Waterfall.SelectedResolutionIndex = Waterfall.Resolutions.IndexOf(selection);
		}


		public double ViewToFrequency(int x)
		{
			// x is in view pixels, so viewBounds.X shifts it to a data pixel. Hz per pixel comes
			// from the rounded-up Width, so it can be slightly below resolution: 0–1000 Hz over
			// 334 pixels is 2.994 Hz.
			var hzPerPixel = (StopFrequency - StartFrequency)/Width;
			return (x + viewBounds.X)*hzPerPixel + StartFrequency;
		}

		public int ViewFromFrequency(double f)
		{
			var width = Width;
			var scale = width/(StopFrequency - StartFrequency);
			// offset equals -scale*StartFrequency, so StartFrequency maps to 0 and StopFrequency
			// to width before the view shift.
			var offset = width - scale*StopFrequency;
			return (int) Math.Floor(f*scale + offset) - viewBounds.X;
		}


		/// <summary>
		/// Release all resource used by the <see cref="VALRADOR.Data.Waterfall.Forms.Spectrogram"/> object.
		/// </summary>
		/// <remarks>Call Dispose when you are finished using the <see
		/// cref="VALRADOR.Data.Waterfall.Forms.Spectrogram"/>. The Dispose method leaves the <see
		/// cref="VALRADOR.Data.Waterfall.Forms.Spectrogram"/> in an unusable state. After calling Dispose, you must
		/// release all references to the <see cref="VALRADOR.Data.Waterfall.Forms.Spectrogram"/> so the garbage
		/// collector can reclaim the memory that the <see
		/// cref="VALRADOR.Data.Waterfall.Forms.Spectrogram"/> was occupying.</remarks>
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		public event ViewRegionUpdatedEventHandler ViewUpdated;

		protected virtual void Dispose(bool disposing)
		{
			if (disposed) {
				return;
			}
			// Worker threads are stopped on both paths, including finalization. The bitmaps and
			// the semaphore are released only when disposing.
			KillBlockThreadsAndWait();

			if (disposing) {
				if (blockCache != null) {
					blockCache.Dispose();
					blockCache = null;
				}
				if (placeholderImage != null) {
					placeholderImage.Dispose();
					placeholderImage = null;
				}
				if (viewBuffer != null) {
					viewBuffer.Dispose();
					viewBuffer = null;
				}
				if (blockRequest != null) {
					blockRequest.Close();
					blockRequest = null;
				}
			}

			// Note that this is not thread safe.
			// Another thread could start disposing the object
			// after the managed resources are disposed,
			// but before the disposed flag is set to true.
			// If thread safety is necessary, it must be
			// implemented by the client.
			disposed = true;
		}
	}
}
