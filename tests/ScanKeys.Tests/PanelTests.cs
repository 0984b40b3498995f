/*
 * Tests how the form turns lines from the panel into posts. It covers key down and up through the
 * row and column map, the map chosen by panel type and by the panel-kind messages, digital in and
 * out, LED state, init and ID lines, error counting, and the numbers ProcessPanelMessages returns
 * for rejected lines. Each test starts with client 0x1234 connected and beeper mode 1. Dispose
 * clears the four panel-kind flags and sends an init line, so the next test starts from the
 * default map.
 */
using System;
using System.Linq;
using FrontPanelInterface;
using Xunit;
using static ScanKeys.Tests.Ui;
using static ScanKeys.Win32;

namespace ScanKeys.Tests
{
    public class PanelTests : IDisposable
    {
        const long Client = 0x1234;

        public PanelTests()
        {
            // The form registers the message numbers.
            Ui.Form.GetType();
            Send(SWI_CONNECT, Client, CLASS_CURRENT);
            Send(SWI_BEEPER, 1, 0);
        }

        public void Dispose()
        {
            // The panel-kind flags are static and set by the panel-kind and demo box messages, so
            // without this they would carry into later tests.
            KeyScannerUI.IsDemoBox = KeyScannerUI.IsXYZ_TMC = KeyScannerUI.IsEuro2Op = KeyScannerUI.IsTC2 = false;
            Panel(": Init called.");
        }

        /// <summary>
        /// Feeds a line and returns the wParam text the form last recorded: a four-digit key code,
        /// or the error text for an unmapped position.
        /// </summary>
        static string Code(string line)
        {
            Panel(line);
            return KeyScannerUI.LastWParam;
        }

        static string Code(FPKeys key)
        {
            // Formats a key the way LastWParam holds it, four digits with leading zeros: a value
            // of 7 becomes 0007.
            return ((int)key).ToString("D4");
        }

        [Fact]
        public void KeyDownReachesTheClientWithTheCodeFromThePanelsMap()
        {
            // KD:30 is row 3, column 0. On a P panel it maps to VK_SWI_3, which goes to the client
            // as WM_KEYDOWN, followed by a broadcast SWI_KEYDOWN with 0.
            string[] posts = Posts(() => Panel("KD:30"));

            Assert.Equal(new[] { Post(Client, WM_KEYDOWN, (long)FPKeys.VK_SWI_3, 0), Post(0xffff, SWI_KEYDOWN, 0, 0) }, posts);
        }

        [Fact]
        public void KeyUpPostsTheRunMapsKeyAndAPositionWithNoKeyPosts179ButNotOnADemoBox()
        {
            // Position 03 has no client key, so the client gets 179 while the broadcast carries
            // VK_SWI_POWER from the run map.
            string[] posts = Posts(() => Panel("KU:03"));

            Assert.Equal(new[] { Post(Client, WM_KEYUP, 179, 0), Post(0xffff, SWI_KEYUP, (long)FPKeys.VK_SWI_POWER, 0) }, posts);
            Assert.Equal("Unsupported Row/Column combination detected. Row:0 Col:3", KeyScannerUI.LastWParam);
            // On a demo box the 179 post is left out and only the broadcast remains.
            Send(SWI_DEMOBOX, 0, 0);
            Assert.Equal(new[] { Post(0xffff, SWI_KEYUP, (long)FPKeys.VK_SWI_POWER, 0) }, Posts(() => Panel("KU:03")));
            Assert.Equal(new[] { Post(Client, WM_KEYUP, (long)FPKeys.VK_SWI_3, 0), Post(0xffff, SWI_KEYUP, 0, 0) }, Posts(() => Panel("KU:30")));
        }

        [Fact]
        public void TheMapFollowsThePanel()
        {
            Assert.Equal(Code(FPKeys.VK_SWI_3), Code("KD:30"));
            // A V panel uses another map: the same KD:30 now gives VK_SWI_4, and KD:06 gives door
            // lock.
            Panel(": OK 31615-03");
            Assert.Equal('V', KeyScannerUI.FrontPanel.GetPanel());
            Assert.Equal(Code(FPKeys.VK_SWI_4), Code("KD:30"));
            Assert.Equal(Code(FPKeys.VK_RP_DOORLOCK), Code("KD:06"));

            // Each panel-kind message switches position 06 to door unlock. Each flag is cleared by
            // hand before the next message, so only one is set at a time. Euro2Op leaves 05
            // unmapped, and TC2 maps 04 to Z.
            Send(SWI_PANELXYZTMC, 0, 0);
            Assert.Equal(Code(FPKeys.VK_RP_DOORUNLOCK), Code("KD:06"));
            KeyScannerUI.IsXYZ_TMC = false;
            Send(SWI_PANELEURO2OP, 0, 0);
            Assert.StartsWith("Unsupported", Code("KD:05"));
            Assert.Equal(Code(FPKeys.VK_RP_DOORUNLOCK), Code("KD:06"));
            KeyScannerUI.IsEuro2Op = false;
            Send(SWI_PANELTC2, 0, 0);
            Assert.Equal(Code(FPKeys.VK_RP_Z), Code("KD:04"));
            Assert.Contains("Message Handler: Panel is TC2", Log());
        }

        [Fact]
        public void DigitalInAndOutPostTheirMarkerWithTheValue()
        {
            // Digital lines post WM_KEYDOWN with a wParam for their kind and the hex value as
            // lParam, and they store the value in CFrontPanel's static state.
            Assert.Equal(new[] { Post(Client, WM_KEYDOWN, 0x449, 0x3f) }, Posts(() => Panel("DI 3F")));
            Assert.Equal(new[] { Post(Client, WM_KEYDOWN, 0x44f, 0x05) }, Posts(() => Panel("DO 05")));
            Assert.Equal(0x3f, CFrontPanel.DigitalInState.val);
            Assert.Equal(0x05, CFrontPanel.DigitalOutState.val);
        }

        [Fact]
        public void LedLinePostsTheLedMarkerWithTheValue()
        {
            Assert.Equal(new[] { Post(Client, WM_KEYDOWN, 0x44c, 0xa5) }, Posts(() => Panel("L 00A5")));
            Assert.Equal(0xa5, CFrontPanel.LEDState.val);
        }

        [Fact]
        public void InitResetsToPAndOnlyAnIdWithThePartNumberSelectsV()
        {
            // The exact init line resets the panel to P, but with a trailing space the line leaves
            // V in place. An ID ending in -02 instead of -03 selects P.
            Panel(": OK 31615-03");
            Panel(": Init called.");
            Assert.Equal('P', KeyScannerUI.FrontPanel.GetPanel());

            Panel(": OK 31615-03");
            Panel(": Init called. ");
            Assert.Equal('V', KeyScannerUI.FrontPanel.GetPanel());
            Panel(": OK 31615-02");
            Assert.Equal('P', KeyScannerUI.FrontPanel.GetPanel());
        }

        [Fact]
        public void ALineThatPostsNothingCountsAsAnError()
        {
            int before = KeyScannerUI.ErrorCount;
            // DI 3G is not valid hex, so nothing is posted. That adds one to the error count, logs
            // the line with NO MESSAGE POSTED and updates the label.
            Assert.Empty(Posts(() => Panel("DI 3G")));

            Assert.Equal(before + 1, KeyScannerUI.ErrorCount);
            Assert.Equal("DI 3G NO MESSAGE POSTED", Log().Last());
            Assert.True(Eventually(f => Find(f, "lblErrCount").Text == (before + 1).ToString()));
            // A valid line with a leading newline does not raise the count.
            Panel("\nL 0001");
            Assert.Equal(before + 1, KeyScannerUI.ErrorCount);
        }

        [Fact]
        public void UnknownShortAndMalformedLinesAreRejected()
        {
            CFrontPanel panel = KeyScannerUI.FrontPanel;
            // An unknown command returns 7 and an unknown colon line returns 8. Empty, short,
            // out-of-range, wrong-separator and bad-hex lines return 0.
            Assert.Equal(7, panel.ProcessPanelMessages("X 01"));
            Assert.Equal(8, panel.ProcessPanelMessages(": ?"));
            Assert.Equal(0, panel.ProcessPanelMessages(""));
            Assert.Equal(0, panel.ProcessPanelMessages("KD:3"));
            Assert.Equal(0, panel.ProcessPanelMessages("KD:38"));
            Assert.Equal(0, panel.ProcessPanelMessages("KD:/0"));
            Assert.Equal(0, panel.ProcessPanelMessages("KS:30"));
            Assert.Equal(0, panel.ProcessPanelMessages("DI 3"));
            Assert.Equal(0, panel.ProcessPanelMessages("DX 3F"));
            Assert.Equal(0, panel.ProcessPanelMessages("DI-3F"));
            Assert.Equal(0, panel.ProcessPanelMessages("L 00F"));
            Assert.Equal(0, panel.ProcessPanelMessages("L 0G00"));
            Assert.Equal(0, panel.ProcessPanelMessages("L-00FF"));
        }
    }
}
