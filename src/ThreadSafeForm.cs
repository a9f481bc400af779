using System.Windows.Forms;

namespace jalriRen
{
    /// <summary>
    /// Base of the progress window, which the scanner thread updates through Invoke.
    /// </summary>
    internal class ThreadSafeForm : Form
    {
    }
}
