/*
 * Callback that builds the display text for an (x, y) cursor position.
 */
namespace VALRADOR.Windows.DirectX.Graph
{
    public delegate string FormatCursorTextDel(double x, double y);
}
