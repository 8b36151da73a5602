/*
 * Function of x that can also report its peak y over an x range.
 */
namespace VALRADOR.Windows.DirectX.Graph
{
    public interface IFunction
    {
        double ComputeY(double x);
        double PeakYOverRange(double xStart, double xStop);
    }
}
