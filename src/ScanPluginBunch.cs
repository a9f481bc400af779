/*
 * Builds the list of scan plugins that the settings enable and offers each scanned file to every
 * plugin in it. The list is filled once, in the constructor, so settings changed later do not
 * affect an existing instance. ProcessFile walks the list in the order it was filled.
 */
#region Directives

using System;
using System.Collections.Generic;
using System.IO;
using jalriRen.pellaNix;

#endregion Directives

// ReSharper disable once CheckNamespace

namespace jalriRen
{
    internal class ScanPluginBunch
    {
        #region Constructors

        public ScanPluginBunch()
        {
            Initialize();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Every matching plugin runs, not just the first. The result is true when at least one
        /// plugin reports success, so a later failure does not undo an earlier success.
        /// </summary>
        public bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParams)
        {
            var result = false;
            try
            {
                // The debug line has its own try, so an exception while building it costs only the
                // log entry and the plugins still run.
                Logger.WriteLine($"Running plugins for file {Path.GetExtension(path)}", Logger.Levels.DebugMessage);
            }
            catch (Exception x)
            {
                Logger.WriteLine(x, Logger.Levels.DebugMessage);
            }
            foreach (var plugin in _plugins)
            {
                // An exception from one plugin is logged and the loop moves on to the next plugin.
                try
                {
                    if (!plugin.MatchTheFile(path)) continue;
                    if (plugin.ProcessFile(path, item, idItem, idParent, scanParams))
                    {
                        result = true;
                    }
                }
                catch (Exception x)
                {
                    Logger.WriteLine(x);
                }
            }
            return result;
        }


        /// <summary>
        /// The order of the adds sets the run order. For example, with pictures and archives both
        /// enabled, the picture plugin sees a file before the archive plugin.
        /// </summary>
        private void Initialize()
        {
            if (Settings.ScanPicsEnable || Settings.ScanExifEnable)
            {
                _plugins.Add(new ScanPluginPicture());
            }
            if (Settings.ScanArchivesEnable)
            {
                _plugins.Add(new ScanPluginArchive());
            }
            if (Settings.ScanMediaInfoEnable)
            {
                _plugins.Add(new ScanPluginMediaInfo());
            }
            if (Settings.ScanId3Enable)
            {
                _plugins.Add(new ScanPluginId3());
            }
            if (Settings.ScanRawEnable)
            {
                _plugins.Add(new ScanPluginRaw());
            }
            if (Settings.ScanTextEnable)
            {
                _plugins.Add(new ScanPluginText());
            }
            if (Settings.ScanHtmlEnable)
            {
                _plugins.Add(new ScanPluginHtml());
            }
            if (Settings.ScanEbookEnable)
            {
                _plugins.Add(new ScanPluginEbook());
            }
            if (Settings.ScanGeneralThumbnails)
            {
                _plugins.Add(new ScanPluginGeneralThumbnails());
            }
        }

        #endregion Methods

        #region Fields

        private readonly List<ScanPluginBase> _plugins = new List<ScanPluginBase>();

        #endregion Fields
    }
}
