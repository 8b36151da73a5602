/*
 * Callback that turns a numeric axis value into its display string.
 */
namespace VALRADOR.Windows.DirectX.Graph
{
    public delegate string FormatAxisDel(double value);
}
