/*
 * Tests the form's buttons and command box by driving them on the UI thread: the log toggle, the
 * port open and close button, a typed command, and the invalid row and column test button. Each
 * test first connects client 0x1234 as current, so key and LED posts have a target.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static ScanKeys.Tests.Ui;
using static ScanKeys.Win32;

namespace ScanKeys.Tests
{
    public class ControlTests
    {
        const long Client = 0x1234;

        public ControlTests()
        {
            // The form registers the message numbers.
            Ui.Form.GetType();
            Send(SWI_CONNECT, Client, CLASS_CURRENT);
        }

        [Fact]
        public void LogButtonShowsTheLogAndItsStateThenCollapsesTheWindow()
        {
            // The log state carries over from other tests, so it is forced off first; the next
            // click then always turns it on.
            if (KeyScannerUI.IsLogEnabled())
            {
                Click("btnLogEnable");
            }
            Click("btnLogEnable");
            Assert.Equal("Log ON", Text("btnLogEnable"));
            // With the log on, the list is shown and the window takes its full size. With the log
            // off, the window is 163 pixels high.
            Assert.True(Get(f => Find(f, "listBox1").Visible && f.Size == f.FullWndSize));
            Panel("DI 3C");
            // The DI box is polled with Eventually until it shows the value from the line.
            Assert.True(Eventually(f => Find(f, "DIBox").Text == "0x3C"));

            Click("btnLogEnable");
            Assert.Equal("Log OFF", Text("btnLogEnable"));
            Assert.True(Get(f => !Find(f, "listBox1").Visible && f.Size.Height == 163));
        }

        [Fact]
        public void OpenCloseButtonClosesAndReopensThePort()
        {
            Click("btnCommOpenCLose");
            Assert.False(KeyScannerUI.FrontPanel.ComPort.IsOpen);
            Assert.True(Eventually(f => Find(f, "btnCommOpenCLose").Text == "Open"));

            // Selecting COM2 before the click makes the reopen use the panel's line; opening sends
            // V and then ID.
            Run(f => Find(f, "cbPortSelect").Text = "COM2");
            Assert.Equal("\rV\r\rID\r", Sent(() => Click("btnCommOpenCLose")));
            Assert.True(KeyScannerUI.FrontPanel.ComPort.IsOpen);
            Assert.True(Eventually(f => Find(f, "btnCommOpenCLose").Text == "Close"));
        }

        [Fact]
        public void CommandBoxSendsTheUpperCasedLineAndProcessesIt()
        {
            string[] posts = null;
            string sent = Sent(() => posts = Posts(() => Run(f =>
            {
                Control box = Find(f, "comboBox1");
                box.Text = "l 0012";
                // OnKeyPress is protected, so reflection calls it with Enter. The box sends the
                // line upper-cased, processes it and clears itself.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(box, new object[] { new KeyPressEventArgs('\r') });
            })));

            Assert.Equal("\rL 0012\r", sent);
            Assert.Equal(new[] { Post(Client, WM_KEYDOWN, 0x44c, 0x12) }, posts);
            Assert.Equal("", Text("comboBox1"));
        }

        [Fact]
        public void TestInvalidRowColPostsTheFallbackKeyDownAndUp()
        {
            // A click posts 179 to the client for both key down and key up, each followed by a
            // broadcast carrying 0.
            string[] posts = Posts(() => Click("button2"));

            Assert.Equal(new[]
            {
                Post(Client, WM_KEYDOWN, 179, 0), Post(0xffff, SWI_KEYDOWN, 0, 0),
                Post(Client, WM_KEYUP, 179, 0), Post(0xffff, SWI_KEYUP, 0, 0)
            }, posts);
        }
    }
}
