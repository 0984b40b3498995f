/*
 * Tests how the main form answers window messages from client programs: connecting and
 * disconnecting, the beeper, LED and digital output commands, state queries, panel identification,
 * ident and hardware test, and reopening the port by number. Each test starts with the form
 * running and client 0x1234 connected as current. Dispose restores beeper mode 1 and sends an init
 * line, so the next test starts from a P panel. Send hands a message straight to
 * CheckPrivateMessages, Posts captures what was posted meanwhile and Sent captures what reached
 * the panel.
 */
using System;
using Xunit;
using static ScanKeys.Tests.Ui;
using static ScanKeys.Win32;

namespace ScanKeys.Tests
{
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// The handle the form is given as its current client; the expected posts to the client use
        /// it as hWnd.
        /// </summary>
        const long Client = 0x1234;
        /// <summary>
        /// The form's own window handle, read on the UI thread. Replies to queries carry it as
        /// wParam.
        /// </summary>
        readonly long Own = Get(f => f.Handle.ToInt64());

        public ClientTests()
        {
            // The form registers the message numbers.
            Ui.Form.GetType();
            // Connecting before every test gives key and LED posts a client to go to.
            Send(SWI_CONNECT, Client, CLASS_CURRENT);
        }

        public void Dispose()
        {
            // Beeper mode 1 is restored because a test may switch to mode 2, which would silence
            // beeps in later tests.
            Send(SWI_BEEPER, 1, 0);
            // The init line puts the panel back to P after a test that identified it as V.
            Panel(": Init called.");
        }

        [Fact]
        public void ConnectAnnouncesThePreviousClientAndDisconnectStopsPosting()
        {
            // Connecting a new client broadcasts SWI_CURRENTCONNECT with the previous client's
            // handle in wParam.
            string[] posts = Posts(() => Send(SWI_CONNECT, 0x5678, CLASS_STAGED));

            Assert.Equal(new[] { Post(0xffff, SWI_CURRENTCONNECT, Client, 0) }, posts);
            Assert.Equal("0x00005678:S", Text("LabelClientHWnd"));
            Send(SWI_CONNECT, Client, CLASS_CURRENT);
            Assert.Equal("0x00001234  ", Text("LabelClientHWnd"));

            // After a disconnect the label shows zeros. A key is still broadcast as SWI_KEYDOWN
            // but nothing goes to a client, and a LED query posts nothing at all.
            Send(SWI_DISCONNECT, 0, 0);
            Assert.Equal("00000000", Text("LabelClientHWnd"));
            Assert.Equal(new[] { Post(0xffff, SWI_KEYDOWN, 0, 0) }, Posts(() => Panel("KD:30")));
            Assert.Empty(Posts(() => Send(SWI_GETLEDS, 0, 0)));
        }

        [Fact]
        public void TheBeeperDecidesWhetherKeysAndBeepSoundThePanel()
        {
            Send(SWI_BEEPER, 1, 0);
            // In mode 1 both a key down and SWI_BEEP send a B line to the panel; a key up sends
            // nothing.
            Assert.Equal("\rB\r", Sent(() => Panel("KD:30")));
            Assert.Equal("", Sent(() => Panel("KU:30")));
            Assert.Equal("\rB\r", Sent(() => Send(SWI_BEEP, 0, 0)));

            // Mode 2 turns the beep off and the button shows it; clicking the button turns it back
            // on.
            Send(SWI_BEEPER, 2, 0);
            Assert.Equal("Beep OFF", Text("btnBeepEnable"));
            Assert.Equal("", Sent(() => { Panel("KD:30"); Send(SWI_BEEP, 0, 0); }));
            Click("btnBeepEnable");
            Assert.Equal("Beep ON", Text("btnBeepEnable"));
            Assert.Equal("\rB\r", Sent(() => Send(SWI_BEEP, 0, 0)));
        }

        [Fact]
        public void SetLedsSendsFourDigitsToAPPanelAndEightToAVPanel()
        {
            string[] posts = null;
            // Sent wraps Posts, so one call captures both the panel traffic and the client posts.
            // A P panel gets four hex digits: lParam 0x12 becomes L 0012.
            Assert.Equal("\rL 0012\r", Sent(() => posts = Posts(() => Send(SWI_SETLEDS, 0, 0x12))));
            Assert.Equal(new[] { Post(Client, WM_KEYDOWN, 0x44c, 0x12) }, posts);

            // An ID answer with this part number makes the panel V, which widens the LED value to
            // eight digits.
            Panel(": OK 31615-03");
            Assert.Equal("\rL 00000012\r", Sent(() => posts = Posts(() => Send(SWI_SETLEDS, 0, 0x12))));
            Assert.Equal(new[] { Post(Client, WM_KEYDOWN, 0x44c, 0x12) }, posts);
        }

        [Fact]
        public void SetDigitalOutSendsDoToThePanel()
        {
            Assert.Equal("\rDO 05\r", Sent(() => Send(SWI_SETDIGITALOUT, 0, 5)));
        }

        [Fact]
        public void QueriesPostTheStateBackToTheClient()
        {
            // These lines store the state that the queries report later: L 00A5 gives 0xa5, DI 3C
            // gives 0x3c and DO 0F gives 0x0f.
            Panel("L 00A5");
            Panel("DI 3C");
            Panel("DO 0F");

            // The LED query answers with SWI_LEDSTATE, while each digital query answers with the
            // same message it came in as.
            Assert.Equal(new[] { Post(Client, SWI_LEDSTATE, Own, 0xa5) }, Posts(() => Send(SWI_GETLEDS, 0, 0)));
            Assert.Equal(new[] { Post(Client, SWI_GETDIGITALIN, Own, 0x3c) }, Posts(() => Send(SWI_GETDIGITALIN, 0, 0)));
            Assert.Equal(new[] { Post(Client, SWI_GETDIGITALOUT, Own, 0x0f) }, Posts(() => Send(SWI_GETDIGITALOUT, 0, 0)));
        }

        [Fact]
        public void PanelIdAsksThePanelAndAnswersRxOrVmc()
        {
            string[] posts = null;
            // Before any ID answer the panel is P, so the reply is SWI_PANELRX; after a V answer
            // the reply is SWI_PANELVMC.
            Assert.Equal("\rID\r", Sent(() => posts = Posts(() => Send(SWI_PANELID, 0, 0))));
            Assert.Equal(new[] { Post(0xffff, SWI_PANELRX, Own, 0) }, posts);

            Panel(": OK 31615-03");
            Assert.Equal(new[] { Post(0xffff, SWI_PANELVMC, Own, 0) }, Posts(() => Send(SWI_PANELID, 0, 0)));
        }

        [Fact]
        public void IdentAndTestHardwareAnswerByBroadcastButNotToTheFormsOwnMessages()
        {
            Assert.Equal(new[] { Post(0xffff, SWI_IDENT, Own, 0) }, Posts(() => Send(SWI_IDENT, Client, 0)));
            Assert.Equal(new[] { Post(0xffff, SWI_HARDWARE_OK, Own, 0) }, Posts(() => Send(SWI_TEST_HARDWARE, 0, 0)));
            // An ident whose wParam is the form's own handle gets no answer, so the form does not
            // answer its own broadcast.
            Assert.Empty(Posts(() => Send(SWI_IDENT, Own, 0)));
        }

        [Fact]
        public void ComPortReopensThePortByNumber()
        {
            try
            {
                // Port 9 cannot be opened, so the port stays closed, the failure is logged and the
                // button offers Open.
                Send(SWI_COMPORT, 9, 0);
                Assert.False(KeyScannerUI.FrontPanel.ComPort.IsOpen);
                Assert.Contains("Open: Port unavailable.", Log());
                Assert.Equal("Open", Text("btnCommOpenCLose"));
            }
            finally
            {
                // Reopening COM2 runs in finally, so a failed assertion above does not leave the
                // port closed for later tests. Opening sends V and then ID.
                Assert.Equal("\rV\r\rID\r", Sent(() => Send(SWI_COMPORT, 2, 0)));
            }
            Assert.True(KeyScannerUI.FrontPanel.ComPort.IsOpen);
            Assert.Equal("COM2", KeyScannerUI.FrontPanel.ComPort.PortName);
            Assert.Equal("Close", Text("btnCommOpenCLose"));
        }
    }
}
