/*
 * Builds a trace by number, optionally limited to a frequency range.
 */
namespace VALRADOR.Data.Waterfall {
	public interface ITraceReconstructor {
		Trace ConstructTrace(int traceNumber);
		Trace ConstructTrace(int traceNumber, double startFrequency, double stopFrequency);
	}
}
