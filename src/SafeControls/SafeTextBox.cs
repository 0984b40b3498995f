using System.Windows.Forms;

namespace SafeControls
{
    /// <summary>
    /// A TextBox whose Text may be set from any thread.
    /// </summary>
    public class SafeTextBox : TextBox
    {
        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(delegate { base.Text = value; }));
                }
                else
                {
                    base.Text = value;
                }
            }
        }
    }
}
