using System.Windows.Forms;

namespace ScanKeys
{
    /// <summary>
    /// The run panel, shown while the main panel is hidden.
    /// </summary>
    public class RunPanel : Form
    {
        public RunPanel()
        {
        }
    }
}
