using System.Collections.ObjectModel;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// A collection of spectrogram or waterfall plot scales.
    /// </summary>
    public class WaterfallScaleCollection : Collection<WaterfallScale>
    {
    }
}
