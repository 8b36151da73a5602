/*
 * Exposes block size, row range, stride and resolution, and fills a caller buffer with the block
 * at x, y.
 */
namespace VALRADOR.Data.Waterfall {
	public interface IDataBlockSource {
		int BlockWidth { get; }
		int BlockHeight { get; }
		int BlockStartRow { get; }
		int BlockEndRow { get; }
		int BlockStride { get; }
		
		double DataResolution { get; }
		
		void GetBlock(byte[] buffer, int x, int y);
	}
}
