using jalriRen.pellaNix;

namespace jalriRen
{
    // SKELETON: compiles only; its issue fills it.
    internal class ScanPluginMediaInfo : ScanPluginBase
    {
        public static string DefaultExtensions
        {
            get { return ""; }
        }

        public override bool ProcessFile(string path, PropertyList item, ulong idItem, ulong idParent, ScanParams scanParam)
        {
            return false;
        }
    }
}
