using System.Drawing;
using System.Windows.Forms;

namespace jalriRen
{
    // SKELETON: compiles only; its issue fills it.
    internal class DlgCatalogFileLocked : Form
    {
        public DlgCatalogFileLocked(Color backColor, Color buttonBackColor, Translation translation)
        {
        }

        public string Filename { get; set; }
        public string Computer { get; set; }
        public string Date { get; set; }
        public string User { get; set; }
    }
}
