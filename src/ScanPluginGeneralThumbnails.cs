using jalriRen.pellaNix;

namespace jalriRen
{
    /// <summary>
    /// Stores the thumbnail the Windows shell draws for a document as the item's preview.
    /// </summary>
    internal class ScanPluginGeneralThumbnails : ScanPluginBase
    {
        /// <summary>
        /// Gets default extensions handled by this plugin.
        /// </summary>
        public static string DefaultExtensions
        {
            get { return ".pdf; .doc; .docx; .xls; .xlsx; .ppt; .pptx;"; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScanPluginGeneralThumbnails()
        {
            ParseTheExtensionsList(Settings.ScanGeneralThumbnailsExtensions);
        }

        /// <summary>
        /// Returns false when the shell gives no thumbnail (always so outside Windows) or it cannot
        /// be saved.
        /// </summary>
        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            using (var pic = new PictureHelper())
            {
                if (!pic.LoadFromShell(path) || !pic.SavePictureToDb(idItem, item, scanParam.Database))
                {
                    return false;
                }
                item.SetValue(PropertyID.HasPreviewPicture, 1);
                scanParam.SetLastThumbnail(pic.GetImage(), path);
                scanParam.IncrementPictures();
                return true;
            }
        }
    }
}
