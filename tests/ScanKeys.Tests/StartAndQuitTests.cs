/*
 * Tests the form's life cycle: at start-up it opens the port, identifies the panel and starts the
 * pipe server. A closed port stream stops the reader and counts one error, and Quit and
 * SWI_SHUTDOWN close the form, the pipe and the port. Several tests close the form, so the next
 * use of Ui.Form starts a new one.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using Xunit;
using static ScanKeys.Tests.Ui;
using static ScanKeys.Win32;

namespace ScanKeys.Tests
{
    public class StartAndQuitTests
    {
        [Fact]
        public void StartOpensThePortIdentifiesThePanelAndServesThePipe()
        {
            // Closing the form first makes the Form access below build a new one, so Sent captures
            // its start-up traffic.
            Run(f => f.Close());
            string sent = Sent(() => Form.GetType());

            Assert.Equal("\rV\r\rID\r", sent);
            Assert.True(KeyScannerUI.FrontPanel.ComPort.IsOpen);
            Assert.Contains("FrontPanel server started...", Log());
            // The reader thread hands a line written to PANEL to the form.
            PanelWrite("KD:30\r");
            // A line written to PANEL arrives through the serial port and the reader thread, and
            // the form logs it with the code from the map.
            Assert.True(Eventually(f => Array.IndexOf(Log(), "KD:30 0182") >= 0));
        }

        [Fact]
        public void AFailedPortStopsTheReaderAndCountsOneError()
        {
            int before = Get(f => KeyScannerUI.ErrorCount);
            // Closing the stream under the reader makes its next read fail; the sleep gives the
            // reader time to fail and count the error once.
            KeyScannerUI.FrontPanel.ComPort.BaseStream.Close();
            Thread.Sleep(1500);

            Assert.Equal(before + 1, KeyScannerUI.ErrorCount);
            Assert.True(Eventually(f => Find(f, "lblErrCount").Text == (before + 1).ToString()));
            Run(f => f.Close());
        }

        [Fact]
        public void QuitClosesTheFormThePipeAndThePort()
        {
            KeyScannerUI form = Form;
            Click("QuitButton");

            Assert.True(form.IsDisposed);
            Assert.False(KeyScannerUI.FrontPanel.ComPort.IsOpen);
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", "FrontPanel"))
            {
                // After Quit no pipe server is listening, so the connect fails within half a
                // second.
                Assert.ThrowsAny<Exception>(() => client.Connect(500));
            }
        }

        [Fact]
        public void ShutdownMessageClosesTheForm()
        {
            KeyScannerUI form = Form;
            Send(SWI_CONNECT, 0x1234, CLASS_CURRENT);
            Send(SWI_SHUTDOWN, 0, 0);

            Assert.True(form.IsDisposed);
            // SWI_SHUTDOWN also clears the connected client handle.
            Assert.Equal(IntPtr.Zero, KeyScannerUI.ClientApp);
            Assert.False(KeyScannerUI.FrontPanel.ComPort.IsOpen);
        }
    }
}
