using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ScanKeys.Tests
{
    /// <summary>
    /// Runs the program's main form on a UI thread of its own, as Program.Main does, and plays the
    /// panel (through PANEL, from stubs/run) and the client programs (window messages in,
    /// posted messages out through the user32 stand-in's USER32_LOG file).
    /// </summary>
    static class Ui
    {
        static readonly string PostLog = Path.Combine(Path.GetTempPath(), "scankeys-tests-user32.log");
        static readonly string PanelPath = Environment.GetEnvironmentVariable("PANEL");
        static readonly StringBuilder FromPanel = new StringBuilder();
        static KeyScannerUI form;

        static Ui()
        {
            // COM2, the program's end of the panel's line, lies beside PANEL.
            Environment.CurrentDirectory = Path.GetDirectoryName(PanelPath);
            Environment.SetEnvironmentVariable("USER32_LOG", PostLog);
            Thread reader = new Thread(delegate()
            {
                using (FileStream panel = new FileStream(PanelPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] buffer = new byte[256];
                    int n;
                    while ((n = panel.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        lock (FromPanel) FromPanel.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>The running form; a new one is started when the last one was closed.</summary>
        public static KeyScannerUI Form
        {
            get
            {
                if (form == null || form.IsDisposed)
                {
                    ManualResetEvent shown = new ManualResetEvent(false);
                    Thread ui = new Thread(delegate()
                    {
                        form = new KeyScannerUI();
                        form.Shown += delegate { shown.Set(); };
                        Application.Run(form);
                    });
                    ui.SetApartmentState(ApartmentState.STA);
                    ui.IsBackground = true;
                    ui.Start();
                    shown.WaitOne(30000);
                }
                return form;
            }
        }

        public static void Run(Action<KeyScannerUI> action)
        {
            KeyScannerUI f = Form;
            f.Invoke((MethodInvoker)delegate { action(f); });
        }

        public static T Get<T>(Func<KeyScannerUI, T> get)
        {
            T result = default(T);
            Run(f => result = get(f));
            return result;
        }

        public static Control Find(KeyScannerUI f, string name)
        {
            return f.Controls.Find(name, true)[0];
        }

        public static string Text(string name)
        {
            return Get(f => Find(f, name).Text);
        }

        /// <summary>The lines of the form's log.</summary>
        public static string[] Log()
        {
            return Get(f => ((ListBox)Find(f, "listBox1")).Items.Cast<object>().Select(o => o.ToString()).ToArray());
        }

        /// <summary>A line from the panel, as the reader thread hands it to the form.</summary>
        public static void Panel(string line)
        {
            Run(f => f.ProcessSerialPortInput(line));
        }

        /// <summary>A window message from a client program.</summary>
        public static void Send(uint msg, long wParam, long lParam)
        {
            Run(f =>
            {
                Message m = Message.Create(f.Handle, (int)msg, (IntPtr)wParam, (IntPtr)lParam);
                f.CheckPrivateMessages(ref m);
            });
        }

        public static void Click(string button)
        {
            Run(f => ((Button)Find(f, button)).PerformClick());
        }

        /// <summary>The messages the program posted while the action ran.</summary>
        public static string[] Posts(Action action)
        {
            File.WriteAllText(PostLog, "");
            action();
            return File.ReadAllLines(PostLog);
        }

        public static string Post(long hWnd, uint msg, long wParam, long lParam)
        {
            return String.Format("PostMessage 0x{0:x} 0x{1:x} 0x{2:x} 0x{3:x}", hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// What the program sent to the panel while the action ran. A closing "#" line is sent
        /// after it and waited for, so nothing sent before it can still be on its way.
        /// </summary>
        public static string Sent(Action action)
        {
            int since;
            lock (FromPanel) since = FromPanel.Length;
            action();
            Run(f => KeyScannerUI.FrontPanel.WriteCommandLine("#"));
            for (int i = 0; i < 100; i++)
            {
                lock (FromPanel)
                {
                    string text = FromPanel.ToString(since, FromPanel.Length - since);
                    int end = text.IndexOf("\r#\r");
                    if (end >= 0)
                    {
                        return text.Substring(0, end);
                    }
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("nothing reached PANEL");
        }

        /// <summary>Writes to PANEL as the panel does.</summary>
        public static void PanelWrite(string text)
        {
            using (FileStream panel = new FileStream(PanelPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                panel.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>Waits up to five seconds for the condition, checked on the UI thread.</summary>
        public static bool Eventually(Func<KeyScannerUI, bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (Get(condition))
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return false;
        }
    }
}
