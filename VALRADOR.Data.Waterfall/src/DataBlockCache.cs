using System;
using System.Collections.Generic;
using System.Linq;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// An in-memory cache of pixel data blocks to ensure that frequently-accessed data doesn't need to be fetched from disk
    /// more than is necessary.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The block cache is set up to require an explicit size (i.e., a fixed number of blocks) on creation.  This greatly simplifies
    /// the cache implementation by allowing a pooling strategy for underlying buffers.  By pooling buffers, cache entries can be added
    /// and evicted at extremely low cost, thus minimizing the likelihood of disk access in an attempt to service a request.
    /// </para>
    /// <para>
    /// The eviction policy is LRU (least recently used).
    /// </para>
    /// </remarks>
    public class DataBlockCache : IDataBlockSource
    {
        /// <summary>
        /// Maps each cached block position to a pooled buffer; a buffer is in either this map or
        /// freeBuffers, never both.
        /// </summary>
        private readonly Dictionary<BlockCoordinate, byte[]> cache;
        private readonly Queue<byte[]> freeBuffers;
        private readonly int size;
        /// <summary>
        /// Holds an access counter per cached coordinate, used to pick least recently used entries
        /// when the pool runs dry.
        /// </summary>
        private readonly Dictionary<BlockCoordinate, long> timestamps;
        private IDataBlockSource blockSource;
        /// <summary>
        /// Increases by one on each GetBlock, so stamps are unique and can serve as SortedList keys
        /// without collisions.
        /// </summary>
        private long currentTimeStamp;


        /// <summary>
        /// Initializes a new instance of the <see cref="DataBlockCache"/> class.
        /// </summary>
        /// <param name="dataBlockSource">
        /// The <see cref="IDataBlockSource"/> from which blocks will ultimately be obtained if not found in the cache itself.
        /// </param>
        /// <param name="size">
        /// The fixed number of blocks to store in the cache.
        /// </param>
        /// <exception cref="ArgumentException">
        /// The value of <paramref name="size"/> is not greater than zero.
        /// </exception>
        public DataBlockCache(IDataBlockSource dataBlockSource, int size)
        {
            if (size <= 0)
            {
                throw new ArgumentException("cache size must be greater than zero");
            }

            this.blockSource = dataBlockSource;
            this.size = size;

            this.freeBuffers = new Queue<byte[]>(size);
            this.cache = new Dictionary<BlockCoordinate, byte[]>(size);
            this.timestamps = new Dictionary<BlockCoordinate, long>(size);

            // All buffers are allocated up front, so at most size blocks are ever held and later
            // requests allocate nothing.
            this.CreateCacheBuffers();
        }

        /// <summary>
        /// Gets or sets the <see cref="IDataBlockSource"/> used to obtain data for block requests that are not cached.
        /// </summary>
        public IDataBlockSource BlockSource
        {
            get { return this.blockSource; }
            set
            {
                if (this.blockSource != value)
                {
                    // Reads the old source before replacing it; assigning while the current source
                    // is null, or setting null, throws NullReferenceException here.
                    bool remakeBuffers =
                        value.BlockWidth * value.BlockHeight !=
                        this.blockSource.BlockWidth * this.blockSource.BlockHeight;

                    this.blockSource = value;

                    // Buffers are rebuilt only when the block byte size changes; otherwise they
                    // are returned to the pool and reused.
                    if (remakeBuffers)
                    {
                        this.ClearCache();
                        this.CreateCacheBuffers();
                    }
                    else
                    {
                        this.ClearCache();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the width of a block in pixels, obtained from the underlying <see cref="IDataBlockSource"/>.
        /// </summary>
        public int BlockWidth
        {
            get { return this.blockSource.BlockWidth; }
        }

        /// <summary>
        /// Gets the height of a block in pixels, obtained from the underlying <see cref="IDataBlockSource"/>.
        /// </summary>
        public int BlockHeight
        {
            get { return this.blockSource.BlockHeight; }
        }

        /// <summary>
        /// Gets the index of the first (upper-left) block in the data source, obtained from the underlying
        /// <see cref="IDataBlockSource"/>.
        /// </summary>
        public int BlockStartRow
        {
            get { return this.blockSource.BlockStartRow; }
        }

        /// <summary>
        /// Gets the index of the last (lower-right) block in the data source, obtained from the underlying
        /// <see cref="IDataBlockSource"/>.
        /// </summary>
        public int BlockEndRow
        {
            get { return this.blockSource.BlockEndRow; }
        }

        /// <summary>
        /// Gets the number of blocks in a block line within the waterfall data source, obtained
        /// from the underlying <see cref="IDataBlockSource"/>.
        /// </summary>
        public int BlockStride
        {
            get { return this.blockSource.BlockStride; }
        }

        /// <summary>
        /// Gets the data resolution--the amount of time (in OADate format) represented by each
        /// block row, obtained from the underlying <see cref="IDataBlockSource"/>.
        /// </summary>
        public double DataResolution
        {
            get { return this.blockSource.DataResolution; }
        }

        /// <summary>
        /// Retrieves the requested block's pixel data.
        /// </summary>
        /// <param name="buffer">
        /// A byte array to which the block data will be written.
        /// </param>
        /// <param name="x">
        /// The 0-based x-coordinate of the block, as measured horizontally within the data source
        /// (i.e., counting from the left edge in blocks).
        /// </param>
        /// <param name="y">
        /// The 0-based y-coordinate of the block, as measured vertically within the data source
        /// (i.e., counting from the top edge in blocks).
        /// </param>
        /// <exception cref="ArgumentException">
        /// The specified buffer was smaller than the total number of pixels in a block (i.e.,
        /// width * height).
        /// </exception>
        public void GetBlock(byte[] buffer, int x, int y)
        {
            // Only a minimum length is enforced; a larger buffer has just its first BlockWidth *
            // BlockHeight bytes written.
            if (buffer.Length < this.BlockWidth * this.BlockHeight)
            {
                throw new ArgumentException();
            }

            var coordinate = new BlockCoordinate(x, y);

            byte[] blockBuffer;

            this.cache.TryGetValue(coordinate, out blockBuffer);

            if (blockBuffer == null)
            {
                if (this.freeBuffers.Count == 0)
                {
                    // Eviction runs only when every pooled buffer is in use, freeing about a fifth
                    // of them at once rather than one per miss.
                    this.ShrinkCache();
                }

                blockBuffer = this.freeBuffers.Dequeue();

                try
                {
                    // The buffer is filled before it is placed in the cache, so a failed load
                    // never leaves a partly filled entry behind.
                    this.blockSource.GetBlock(blockBuffer, x, y);
                }
                catch
                {
                    // return the buffer to the pool so it is not lost
                    this.freeBuffers.Enqueue(blockBuffer);
                    throw;
                }

                this.cache[coordinate] = blockBuffer;
            }

            // Hits and misses both refresh the stamp, which makes eviction least recently used
            // rather than first in.
            this.timestamps[coordinate] = this.currentTimeStamp++;

            // Copies the whole pooled buffer, so the caller never holds a reference that a later
            // eviction could overwrite.
            Buffer.BlockCopy(blockBuffer, 0, buffer, 0, blockBuffer.Length);
        }

        private void CreateCacheBuffers()
        {
            // Dropped buffers are released for garbage collection; cached entries must be cleared
            // first or they keep buffers of the old size.
            this.freeBuffers.Clear();

            for (int i = 0; i < this.size; i++)
            {
                this.freeBuffers.Enqueue(
                    new byte[this.blockSource.BlockWidth * this.blockSource.BlockHeight]);
            }
        }

        /// <summary>
        /// Removes all elements from the cache.
        /// </summary>
        public void ClearCache()
        {
            // Returning buffers before clearing the maps keeps the pool at its full count of size
            // buffers.
            foreach (byte[] block in this.cache.Values)
            {
                this.freeBuffers.Enqueue(block);
            }

            this.cache.Clear();
            this.timestamps.Clear();
        }

        private void ShrinkCache()
        {
            // do a somewhat inexpensive sort on the timestamps
            // to determine the least recently used entries
            var sorted = new SortedList<long, BlockCoordinate>(this.cache.Count);

            foreach (var kvp in this.timestamps)
            {
                // Stamps are unique, so Add never fails on a duplicate key; ascending order puts
                // the oldest entries first.
                sorted.Add(kvp.Value, kvp.Key);
            }

            // evict the oldest 20 percent
            int evictionCount = (int)Math.Ceiling(0.2 * this.size);

            for (int i = 0; i < evictionCount; i++)
            {
                // Assumes the cache holds at least evictionCount entries, which holds when all
                // size buffers are in use.
                var coordinate = sorted.Values[i];

                var buffer = this.cache[coordinate];

                this.cache.Remove(coordinate);

                // add buffer to free pool so it can be reused
                this.freeBuffers.Enqueue(buffer);
                this.timestamps.Remove(coordinate);
            }
        }
    }
}
