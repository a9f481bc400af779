using System;
using System.Collections.Generic;
using System.IO;
using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// A file plugin: the extensions it takes, from its option, and what it does with a file.
    /// </summary>
    internal abstract class ScanPluginBase
    {
        private readonly HashSet<string> _extensions = new HashSet<string>();

        public abstract bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParams);

        /// <summary>
        /// Keeps the ';'-separated extensions of an option, trimmed and in lower case.
        /// </summary>
        protected void ParseTheExtensionsList(string list)
        {
            _extensions.Clear();
            foreach (var oneExt in list.Split(';'))
            {
                _extensions.Add(oneExt.Trim().ToLowerInvariant());
            }
        }

        public bool MatchTheFile(string path)
        {
            var ext = Path.GetExtension(path);
            return !string.IsNullOrEmpty(ext) && _extensions.Contains(ext.ToLowerInvariant());
        }

        /// <summary>
        /// The folder of the program's own exe, where its helper programs lie. Under Mono the
        /// process's main module is the runtime, so the assembly's own place is taken.
        /// </summary>
        public static string GetCurrentProcessFolder()
        {
            return Path.GetDirectoryName(typeof(ScanPluginBase).Assembly.Location);
        }
    }
}
