/*
 * Tests the named pipe server end to end with a real client on the pipe FrontPanel. Each Ask
 * connects, sends one line, reads one answer line and closes, so every call is a new client. The
 * answer is the number ProcessPanelMessages returned.
 */
using System.IO;
using System.IO.Pipes;
using Xunit;
using static ScanKeys.Tests.Ui;

namespace ScanKeys.Tests
{
    public class PipeTests
    {
        static string Ask(string command)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", "FrontPanel", PipeDirection.InOut))
            {
                // Waits up to five seconds for the server, which takes one client at a time.
                client.Connect(5000);
                StreamWriter writer = new StreamWriter(client);
                writer.WriteLine(command);
                writer.Flush();
                return new StreamReader(client).ReadLine();
            }
        }

        public PipeTests()
        {
            // The form registers the message numbers.
            Ui.Form.GetType();
        }

        [Fact]
        public void APipeCommandReachesThePanelAndIsAnsweredClientAfterClient()
        {
            Send(Win32.SWI_CONNECT, 0x1234, Win32.CLASS_CURRENT);
            string first = null, second = null;
            string[] posts = null;
            // Two Asks in a row show that the server disconnects one client and takes the next. L
            // 0012 answers 1, the unknown X answers 7, and both lines reach the panel.
            string sent = Sent(() => posts = Posts(() => { first = Ask("L 0012"); second = Ask("X"); }));

            Assert.Equal("1", first);
            Assert.Equal("7", second);
            Assert.Equal("\rL 0012\r\rX\r", sent);
            Assert.Equal(new[] { Post(0x1234, Win32.WM_KEYDOWN, 0x44c, 0x12) }, posts);
        }

        [Fact]
        public void ACommandWhileThePortIsClosedDropsTheClientAndTheServerGoesOn()
        {
            Click("btnCommOpenCLose");
            // With the port closed the server drops the client, so ReadLine reaches the end of the
            // stream and returns null.
            Assert.Null(Ask("L 0012"));

            // After the port is reopened, the next Ask is answered, so the server went on after
            // the dropped client.
            Send(Win32.SWI_COMPORT, 2, 0);
            Assert.Equal("7", Ask("X"));
        }
    }
}
