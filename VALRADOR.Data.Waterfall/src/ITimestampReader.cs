/*
 * Disposable reader giving an entry count and each numbered entry's time.
 */
using System;

namespace VALRADOR.Data.Waterfall {
	public interface ITimestampReader : IDisposable {
		int Count { get; }
		DateTime ReadTime(int number);
	}
}
