/*
 * Pairs a display name with a list of file extensions; one constructor wraps a single extension in
 * a one-item list, the other copies a sequence.
 */
using System;
using System.Collections.Generic;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    public class FileExtensionFilter
    {
        public FileExtensionFilter(string name, string extension)
        {
            this.Name = name;
            this.Extensions = new System.Collections.Generic.List<string>(new String[] { extension });
        }

        public FileExtensionFilter(string name, IEnumerable<string> extensions)
        {
            this.Name = name;
            // The sequence is copied into a new list, so later changes to the caller's collection
            // do not reach Extensions.
            this.Extensions = new System.Collections.Generic.List<string>(extensions);
        }

        public string Name { get; private set; }
        public List<string> Extensions { get; private set; }
    }
}
