/*
 * Rebuilds one waterfall row as a single-segment byte trace. The requested frequency range is
 * clamped to the waterfall and turned into column indices at the selected resolution. Those
 * columns are read through GetDataRegion and copied into the segment's buffer. The trace is then
 * stamped with that row's time from a new timestamp reader.
 */
using System;
using System.Runtime.InteropServices;

namespace VALRADOR.Data.Waterfall.OSCORII {
	internal class O2TraceReconstructor : ITraceReconstructor {
		private readonly O2Waterfall waterfall;

		public O2TraceReconstructor(O2Waterfall waterfall) {
			this.waterfall = waterfall;
		}

		public Trace ConstructTrace(int traceNumber) {
			return ConstructTrace(traceNumber, waterfall.StartFrequency, waterfall.StopFrequency);
		}

		public Trace ConstructTrace(int traceNumber, 
		                            double startFrequency, 
		                            double stopFrequency) {
			if (startFrequency < waterfall.StartFrequency) {
				startFrequency = waterfall.StartFrequency;
			}
			if (stopFrequency > waterfall.StopFrequency) {
				stopFrequency = waterfall.StopFrequency;
			}
			
			var result = new WaterfallReconstructedTrace();
			
			// The waterfall start rounds to the nearest column, while the request floors its start
			// and ceils its stop so that partial bins at both edges are kept; with resolution 10
			// and waterfall start 1000, the start index is 100, and a request for 1015 to 1042
			// gives columns 101 up to 105, exclusive.
			int waterfallStartIdx = (int)((waterfall.StartFrequency / waterfall.SelectedResolution) + 0.5);
			int startIdx = (int)Math.Floor(startFrequency / waterfall.SelectedResolution);
			int stopIdx = (int)Math.Ceiling(stopFrequency / waterfall.SelectedResolution);
			
			if (startIdx < waterfallStartIdx) {
				startIdx = waterfallStartIdx;
			}
			
			// stopIdx is exclusive and the last recorded column is waterfallStartIdx + Width - 1, so
			// stopIdx never exceeds waterfallStartIdx + Width.
			if (stopIdx > (waterfallStartIdx + waterfall.Width)) {
				stopIdx = waterfallStartIdx + waterfall.Width;
			}
			
			// Indices become offsets from the waterfall's first column; the example above becomes
			// 1 to 5, with frequency offset 1 * 10 + 1000 = 1010.
			startIdx -= waterfallStartIdx;
			stopIdx -= waterfallStartIdx;
			
			var resultSegment = new TraceSegment {
				AmplitudeSpan = new SpanProperties {
					Offset = waterfall.AmplitudeOffset, 
					Resolution = waterfall.AmplitudeResolution
				}, 
				FrequencySpan = new SpanProperties {
					Offset = startIdx * waterfall.SelectedResolution + waterfall.StartFrequency, 
					Resolution = waterfall.SelectedResolution
				}, 
				ResolutionBandwidth = Double.NaN
			};
			
			int datapointCount = stopIdx - startIdx;
			resultSegment.CreateSegmentBuffer(typeof(Byte), datapointCount);
			
			
			// Reads a region one row tall, at row traceNumber.
			byte[,] data = waterfall.GetDataRegion(startIdx, 
			                                       traceNumber,
			                                       datapointCount,
			                                       1);

			byte[] buffer = new byte[datapointCount];
			// BlockCopy treats the 2D array as flat row-major bytes; with height 1, the first
			// datapointCount bytes are that row.
			System.Buffer.BlockCopy(data, 0, buffer, 0, datapointCount);
			
			// Moves the managed bytes into the segment's Data buffer created above with the same
			// count.
			Marshal.Copy(buffer, 0, resultSegment.Data, datapointCount);
			result.TraceSegments.Add(resultSegment);
			
			using (var reader = waterfall.CreateTimestampReader()) {
				result.BeginTime = reader.ReadTime(traceNumber);
				// A single row has one timestamp, so it is used for both the begin and end times.
				result.EndTime = result.BeginTime;
			}
			
			return result;
		}
	}
}
