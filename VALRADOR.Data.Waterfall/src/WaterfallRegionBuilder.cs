using System;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// Assembles blocks of data into individual, arbitrary 2D regions.
    /// </summary>
    public class WaterfallRegionBuilder
    {
        private readonly byte[] blockBuffer;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterfallRegionBuilder"/> class.
        /// </summary>
        /// <param name="source">
        /// The <see cref="IDataBlockSource"/> that contains the data blocks that will be accessed.
        /// </param>
        public WaterfallRegionBuilder(IDataBlockSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            this.BlockSource = source;

            // The buffer is sized once from the source's block dimensions and reused for every
            // block fetched, so GetRegion is not reentrant without the lock below.
            this.blockBuffer = new byte[source.BlockWidth * source.BlockHeight];
        }

        /// <summary>
        /// Gets the <see cref="IDataBlockSource"/> from which blocks of the requested region will be obtained.
        /// </summary>
        public IDataBlockSource BlockSource
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the total width of the region to be assembled (i.e., <see cref="IDataBlockSource.BlockWidth"/> times
        /// <see cref="IDataBlockSource.BlockStride"/>).
        /// </summary>
        public int Width
        {
            get { return this.BlockSource.BlockWidth * this.BlockSource.BlockStride; }
        }

        /// <summary>
        /// Gets the total height of the region to be assembled (i.e., <see cref="IDataBlockSource.BlockHeight"/> times
        /// <see cref="IDataBlockSource.BlockEndRow"/>).
        /// </summary>
        public int Height
        {
            get { return this.BlockSource.BlockHeight * this.BlockSource.BlockEndRow; }
        }

        /// <summary>
        /// Assembles a byte array containing all of the pixel data for the requested region.
        /// </summary>
        /// <param name="x">
        /// The X (column) offset from the left side of the image where the returned region should start.
        /// </param>
        /// <param name="y">
        /// The Y (row) offset from the top of the image where the returned region should start.
        /// </param>
        /// <param name="width">
        /// The width, in pixels, of the requested region.
        /// </param>
        /// <param name="height">
        /// The height, in pixels, of the requested region.
        /// </param>
        /// <returns>
        /// A two-dimensional byte array containing the pixel packet assembled in normal coordinates (index by row then column) using the dimensions specified by
        /// the <paramref name="width"/> and <paramref name="height"/> parameters.
        /// </returns>
        public byte[,] GetRegion(int x, int y, int width, int height)
        {
            // Only the far edges are checked; a negative x or y, or a zero width or height, is not
            // rejected here.
            if (x + width > this.BlockSource.BlockStride * this.BlockSource.BlockWidth)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (y + height > this.BlockSource.BlockEndRow * this.BlockSource.BlockHeight)
            {
                throw new ArgumentOutOfRangeException();
            }

            var region = new byte[height, width];

            // Locking the source serializes use of the shared blockBuffer and of any cache state
            // the source keeps across concurrent GetRegion calls on the same source.
            lock (this.BlockSource)
            {
                int firstColumn = x / this.BlockSource.BlockWidth;
                int firstRow = y / this.BlockSource.BlockHeight;

                // Ceiling makes lastColumn exclusive and covers a partial final block, e.g. x 10,
                // width 20, block width 16 gives columns 0 to 1 (ceil(30/16) = 2).
                int lastColumn = (int)Math.Ceiling((x + width) / (double)this.BlockSource.BlockWidth);
                int lastRow = (int)Math.Ceiling((y + height) / (double)this.BlockSource.BlockHeight);

                for (int blockRow = firstRow; blockRow < lastRow; blockRow++)
                {
                    for (int blockCol = firstColumn; blockCol < lastColumn; blockCol++)
                    {
                        try
                        {
                            // Every block is copied whole into blockBuffer before clipping, so the
                            // buffer must be at least BlockWidth * BlockHeight bytes.
                            this.BlockSource.GetBlock(
                                this.blockBuffer, blockCol, blockRow);
                        }
                        catch
                        {
                            // skip on any exceptions
                            continue;
                        }

                        // block edges, in "absolute" coords
                        int blockTop = blockRow * this.BlockSource.BlockHeight;
                        // Edges are half-open: a block covers rows blockTop up to, but not
                        // including, blockBottom.
                        int blockBottom = blockTop + this.BlockSource.BlockHeight;
                        int blockLeft = blockCol * this.BlockSource.BlockWidth;
                        int blockRight = blockLeft + this.BlockSource.BlockWidth;

                        // destination block edges, in "absolute" coords properly clipped
                        // to the region being built
                        int clippedBlockTop = blockTop;
                        int clippedBlockBottom = blockBottom;
                        int clippedBlockLeft = blockLeft;
                        int clippedBlockRight = blockRight;

                        // Clipping intersects the block with the requested rectangle; only blocks
                        // on the region's edge are actually cut down.
                        if (y > clippedBlockTop)
                            clippedBlockTop = y;
                        if (clippedBlockBottom > y + height)
                            clippedBlockBottom = y + height;
                        if (x > clippedBlockLeft)
                            clippedBlockLeft = x;
                        if (clippedBlockRight > x + width)
                            clippedBlockRight = x + width;

                        // A block that failed to load was skipped above, so its area stays zero in
                        // the result.
                        for (int row = clippedBlockTop; row < clippedBlockBottom; row++)
                        {
                            // left offset within source block
                            int srcOffset =
                                (row - blockTop) * this.BlockSource.BlockWidth +
                                (clippedBlockLeft - blockLeft);

                            // left offset within destination block
                            int dstOffset =
                                (row - y) * width + (clippedBlockLeft - x);

                            // BlockCopy counts bytes and treats the 2D array as flat row-major
                            // storage, which works because each pixel is one byte.
                            Buffer.BlockCopy(
                                this.blockBuffer, srcOffset, region, dstOffset,
                                (clippedBlockRight - clippedBlockLeft));
                        }
                    }
                }
            }

            return region;
        }
    }
}
