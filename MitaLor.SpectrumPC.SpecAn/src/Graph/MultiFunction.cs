/*
 * Combines several functions into one whose value is the largest non-NaN value among them, so
 * several curves can be queried as one upper envelope.
 */
using System.Collections.Generic;
using VALRADOR.Windows.DirectX.Graph;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    class MultiFunction : IFunction
    {
        public IEnumerable<IFunction> Functions { get; set; }

        public MultiFunction(IEnumerable<IFunction> functions)
        {
            Functions = functions;
        }

        public double ComputeY(double x)
        {
            // hasValue tells "no function produced a number" apart from a real maximum, so an
            // empty Functions or all-NaN results give NaN rather than negative infinity.
            var hasValue = false;
            var maxY = double.NegativeInfinity;

            foreach (var f in Functions)
            {
                var y = f.ComputeY(x);

                if (!double.IsNaN(y))
                {
                    hasValue = true;

                    if (y > maxY)
                        maxY = y;
                }
            }

            return hasValue ? maxY : double.NaN;
        }

        public double PeakYOverRange(double xStart, double xStop)
        {
            var hasValue = false;
            var maxY = double.NegativeInfinity;

            foreach (var f in Functions)
            {
                // Each function's own peak over the range is taken, and the largest of these is
                // the combined peak, with the same NaN rule as ComputeY.
                var y = f.PeakYOverRange(xStart, xStop);

                if (!double.IsNaN(y))
                {
                    hasValue = true;

                    if (y > maxY)
                        maxY = y;
                }
            }

            return hasValue ? maxY : double.NaN;
        }
    }
}
