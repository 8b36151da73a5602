/*
 * Declares a public class with no members, so its instances hold no state and have no behavior.
 */
namespace VALRADOR.Data.Waterfall
{
    public class WaterfallScanner
    {
    }
}
