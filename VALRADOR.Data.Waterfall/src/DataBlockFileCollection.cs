using System.Collections.ObjectModel;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// A collection of spectrogram data files.
    /// </summary>
    public class DataBlockFileCollection : Collection<DataBlockFile>
    {
    }
}
