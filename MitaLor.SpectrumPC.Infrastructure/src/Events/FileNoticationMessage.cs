/*
 * Holds a file name with the error text reported for it; both are set only by the constructor.
 */
namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class FileNoticationMessage
    {
        public string File { get; private set; }
        public string Error { get; private set; }

        public FileNoticationMessage(string file, string error)
        {
            this.File = file;
            this.Error = error;
        }
    }
}
