using System.Drawing;
using System.Windows.Forms;

namespace jalriRen
{
    // SKELETON: compiles only; its issue fills it.
    internal class DlgSuspendOrStopScan : Form
    {
        public DlgSuspendOrStopScan(Color backColor, Color buttonBackColor, Translation translation, bool isSync)
        {
        }
    }
}
