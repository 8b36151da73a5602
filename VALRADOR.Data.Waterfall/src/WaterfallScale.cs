using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// Describes the scale of a spectrogram or waterfall plot.  Provides access to pixel frame data given
    /// a time and spectrum range.
    /// </summary>
    public class WaterfallScale : IDataBlockSource
    {
        /// <summary>
        /// Files are kept in the order they were added; GetBlock uses the first file whose row
        /// range covers the requested row.
        /// </summary>
        private readonly List<DataBlockFile> dataFiles = new List<DataBlockFile>();

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterfallScale"/> class.
        /// </summary>
        /// <param name="blockWidth">
        /// The width of the blocks of data within the scale.
        /// </param>
        /// <param name="blockHeight">
        /// The height of the blocks of data within the scale.
        /// </param>
        /// <param name="blockStride">
        /// The number of blocks across the scale.  This value multiplied with <paramref name="blockWidth"/> gives the
        /// width of the whole scale.
        /// </param>
        /// <param name="traces">
        /// The number of traces that this scale comprises.  Note that this value is not necessarily known before
        /// parsing the waterfall data, which is why it is an explicit parameter.
        /// </param>
        /// <param name="resolution">
        /// The resolution of the data (i.e., the amount of time along the vertical axis represented by each block row).
        /// </param>
        public WaterfallScale(int blockWidth, int blockHeight, int blockStride, int traces, double resolution)
        {
            this.BlockWidth = blockWidth;
            this.BlockHeight = blockHeight;
            this.BlockStride = blockStride;

            this.DataResolution = resolution;
            this.BlockStartRow = 0;
            // Rounds up so a partial last block row still counts, e.g. 1000 traces with block
            // height 256 gives 4 block rows.
            this.BlockEndRow = (int)Math.Ceiling(traces / (double)blockHeight);

            // The read-only wrapper is a live view of dataFiles, so files added later appear in
            // DataBlockFiles.
            this.DataBlockFiles = new ReadOnlyCollection<DataBlockFile>(this.dataFiles);
        }

        /// <summary>
        /// Gets the data block files that comprise this scale.
        /// </summary>
        public ReadOnlyCollection<DataBlockFile> DataBlockFiles
        {
            get; private set;
        }

        /// <summary>
        /// Gets the width of a block in the scale, in pixels.
        /// </summary>
        public int BlockWidth
        {
            get; protected set;
        }

        /// <summary>
        /// Gets the height of a block in the scale, in pixels.
        /// </summary>
        public int BlockHeight
        {
            get; protected set;
        }

        /// <summary>
        /// Gets the index of the first (upper-left) block in the scale.
        /// </summary>
        public int BlockStartRow
        {
            get; protected set;
        }

        /// <summary>
        /// Gets the index of the last (lower-right) block in the scale.
        /// </summary>
        public int BlockEndRow
        {
            get; protected set;
        }

        /// <summary>
        /// Gets the number of blocks in a block line within the scale.
        /// </summary>
        public int BlockStride
        {
            get; protected set;
        }

        /// <summary>
        /// Gets the data resolution -- the amount of time (in OADate format) represented by each
        /// block row.
        /// </summary>
        public double DataResolution
        {
            get; protected set;
        }

        /// <summary>
        /// Retrieves the requested raster block data.
        /// </summary>
        /// <param name="buffer">
        /// A byte array to which the block data will be written.
        /// </param>
        /// <param name="x">
        /// The 0-based x-coordinate of the block, as measured horizontally within the block source (i.e., counting from
        /// the left edge in blocks).
        /// </param>
        /// <param name="y">
        /// The 0-based y-coordinate of the block, as measured vertically within the block source (i.e., counting from
        /// the top edge in blocks).
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The x- or y-coordinate are out of range.
        /// </exception>
        public void GetBlock(byte[] buffer, int x, int y)
        {
            // The row check allows y equal to BlockEndRow, one row past the count computed in the
            // constructor.
            if (x < 0 ||
                x >= this.BlockStride ||
                y < this.BlockStartRow ||
                y > this.BlockEndRow)
            {
                throw new ArgumentOutOfRangeException();
            }

            // When files overlap in row range, the earliest added file wins.
            var dataFile = this.dataFiles.FirstOrDefault(
                file => y >= file.BlockStartRow && y <= file.BlockEndRow);

            if (dataFile == null)
            {
                // Rows not covered by any added file surface as MissingBlockException;
                // WaterfallRegionBuilder catches and skips these.
                throw new MissingBlockException();
            }

            dataFile.GetBlock(buffer, x, y);
        }

        /// <summary>
        /// Adds a data file to this scale.
        /// </summary>
        /// <param name="blockFile">
        /// The file that contains data that makes up this scale.
        /// </param>
        public void AddDataFile(DataBlockFile blockFile)
        {
            // Every file must share the scale's block geometry and resolution exactly, since
            // blocks from different files are read through the same buffers; resolution is
            // compared as an exact double.
            if (blockFile.BlockWidth != this.BlockWidth ||
                blockFile.BlockHeight != this.BlockHeight ||
                blockFile.BlockStride != this.BlockStride ||
                blockFile.DataResolution != this.DataResolution)
            {
                throw new ArgumentException();
            }

            this.dataFiles.Add(blockFile);
        }
    }
}
