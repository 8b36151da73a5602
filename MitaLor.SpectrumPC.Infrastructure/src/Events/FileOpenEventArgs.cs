using System;
using System.Collections.Generic;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    /// <summary>
    /// This class is passed to the <see cref="FileOpenEvent"/> when a file is opened.
    /// </summary>
    public class FileOpenEventArgs : EventArgs
    {
        private readonly List<FileNoticationMessage> errors = new List<FileNoticationMessage>();

        public FileOpenEventArgs(string[] fileNames)
        {
            this.FileNames = fileNames;
        }

        /// <summary>
        /// The files to open; each subscriber takes those with its own extensions.
        /// </summary>
        public IEnumerable<string> FileNames { get; private set; }

        /// <summary>
        /// The files that a subscriber failed to open, in the order they were reported.
        /// </summary>
        public IEnumerable<FileNoticationMessage> Errors
        {
            get { return this.errors; }
        }

        /// <summary>
        /// Reports a file that could not be opened; the publisher shows the errors after publishing.
        /// </summary>
        public void AddError(FileNoticationMessage error)
        {
            this.errors.Add(error);
        }
    }
}
