using System;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    /// <summary>
    /// This class is passed to the <see cref="FileOpenEvent"/> when a file is opened.
    /// </summary>
    public class FileOpenEventArgs : EventArgs
    {
    }
}
