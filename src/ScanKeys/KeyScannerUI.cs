/*
 * Bridges a serial-port front panel to client windows and to a named-pipe server. The constructor
 * fills the port list, opens the selected port and starts the pipe server. Opening the port also
 * starts a background Read thread, which hands each received line to ProcessSerialPortInput; that
 * method moves the work to the UI thread, where FrontPanel.ProcessPanelMessages interprets it and
 * the line is logged. WndProc sends registered private window messages through
 * CheckPrivateMessages to Do* handlers, which write panel commands or post replies to the
 * connected client window. A timer copies CFrontPanel's static states and the shared ErrorCount
 * into the status labels, and static flags such as ReadContinue, ClientApp and the panel-type
 * flags are shared across all of these paths.
 */
using DPipeServer;
using FrontPanelInterface;
using System;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace ScanKeys
{
    public partial class KeyScannerUI : Form
    {
        /// <summary>
        /// Set from the port combo at startup and when the Open button is pressed;
        /// DoSetComPortNumber opens a port without updating it.
        /// </summary>
        public static string PortName;
        /// <summary>
        /// Holds the one reader thread; OpenSerialPort stops any running reader before it creates a
        /// replacement.
        /// </summary>
        private static Thread readThread;

        /// <summary>
        /// Static, so it exists before the instance initializer below passes it to the pipe server.
        /// </summary>
        private static readonly CCommandProc CmdProc = new CCommandProc();
        /// <summary>
        /// Started at the end of the constructor and shut down first in KeyScannerUI_FormClosing.
        /// </summary>
        private CNamedPipeServer PipeServer = new CNamedPipeServer(CmdProc);
        public KeyScannerUI()
        {
            // Must run first, because every line below uses designer-created controls.
            InitializeComponent();

            // Initialize COM list
            cbPortSelect.Items.Clear();
            // Replaces the designer's fixed COM1–COM4 entries with the ports the system actually
            // reports.
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                cbPortSelect.Items.Add(port);
            }
            // The default is the first port, but COM2 wins when it is second in the list. For
            // example, {COM1, COM2} selects COM2, {COM3, COM4} selects COM3, and with no ports
            // neither branch runs.
            if (ports.GetLength(0) > 0)
            {
                cbPortSelect.Text = ports[0];
            }
            if (ports.GetLength(0) > 1)
            {
                if (ports[1] == "COM2")
                {
                    cbPortSelect.Text = ports[1];
                }
            }
            // Captured after the default is chosen, so the port that is opened matches the one
            // shown in the combo.
            PortName = cbPortSelect.Text;

            // Initialize var
            listBox1.Items.Clear();
            Win32.RegisterPrivateMessages();

            // OpenSerialPort catches its own failures, so a missing port only logs "Open: Port
            // unavailable." and startup continues.
            OpenSerialPort(PortName);
            // ClientApp is still Zero here, so the label shows 0x00000000 until a client connects.
            LabelClientHWnd.Text = String.Format("0x{0:X8}", ClientApp.ToInt32());
            PipeServer.Start(@"\\.\pipe\FrontPanel");
            OutputLogMsg("FrontPanel server started...");
        }
        /// <summary>
        /// These statics are rewritten for each line handled by ProcessSerialPortInput. ErrorCount
        /// is raised both there and by the reader thread when a read fails, and the timer displays
        /// it.
        /// </summary>
        public static string LastPostedMessage = "Next Message:";
        public static string LastWParam = " ";
        public static int ErrorCount = 0;

        //
        // Store window sizes and start with the log collapsed.
        //
        private void KeyScannerUI_Load(object sender, EventArgs e)
        {
            // A message with WParam 0 makes DoLogControl turn the log off, so the form starts
            // collapsed.
            Message m = new Message();
            m.WParam = (System.IntPtr)0;
            FullWndSize = new System.Drawing.Size();
            CollapsedWndSize = new System.Drawing.Size();
            // The designer size is taken as the full size. The collapsed size keeps the same width
            // and is cut to 163 pixels high, which leaves the Status and Port groups visible.
            FullWndSize = Size;
            CollapsedWndSize = Size;
            CollapsedWndSize.Height = 163;

            // Both sizes must be set before this call, because DoLogControl assigns one of them to
            // Size.
            DoLogControl(ref m);
            WindowState = FormWindowState.Minimized;                        // Start minimized
        }
        /// <summary>
        /// Filled in KeyScannerUI_Load and applied by DoLogControl when the log is switched on or
        /// off.
        /// </summary>
        public System.Drawing.Size FullWndSize;
        public System.Drawing.Size CollapsedWndSize;

        private void KeyScannerUI_Shown(object sender, EventArgs e)
        {
           
       }


        //
        // exit button pressed
        //
        private void QuitButton_Click(object sender, EventArgs e)
        {
            // Raises FormClosing, which runs the shutdown sequence.
            Close();
        }

        //
        // form closed
        //
        private void KeyScannerUI_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stop reading from the port. Don't want to get this called when 
            // the form is being closed.
            PipeServer.Shutdown();
            // The reader thread is stopped before FrontPanel.Shutdown, so no read is in progress
            // when the panel shuts down.
            ShutdownReadThread();

            FrontPanel.Shutdown();
        }

        // Control over beeper
        private static bool BeepEnabled = true;
        /// <summary>
        /// A single static instance shared by the reader thread, the UI handlers and the timer.
        /// </summary>
        public static CFrontPanel FrontPanel = new CFrontPanel();

        public static bool IsBeepEnabled() { return BeepEnabled; }

        /// <summary>
        /// Loop condition for Read. OpenSerialPort sets it true and ShutdownReadThread sets it
        /// false.
        /// </summary>
        private static bool ReadContinue = false;
        /// <summary>
        /// A value of Zero means no client is connected; SendMsgToClient posts nothing in that
        /// case. The Last* pairs keep earlier clients so the menu handlers can switch back to them.
        /// </summary>
        public static IntPtr ClientApp = IntPtr.Zero;
        public static IntPtr ClientAppType = (IntPtr)Win32.CLASS_CURRENT;
        public static IntPtr LastClientApp = IntPtr.Zero;
        public static IntPtr LastClientAppType = (IntPtr)Win32.CLASS_CURRENT;
        public static IntPtr LastDisconnectedApp = IntPtr.Zero;
        public static IntPtr LastDisconnectedAppType = (IntPtr)Win32.CLASS_CURRENT;

        /// <summary>
        /// Set by the panel-type window messages; nothing in this class clears them.
        /// </summary>
        public static bool IsDemoBox = false;
        public static bool IsXYZ_TMC = false;
        public static bool IsEuro2Op = false;
        public static bool IsTC2 = false;

        /// <summary>
        /// Not assigned anywhere else in this class, so the BackLightEnabled checks below always
        /// pass here.
        /// </summary>
        private static bool BackLightEnabled = true;
        public static bool IsBackLightEnabled() { return BackLightEnabled; }

        /// <summary>
        /// Starts false, matching the collapsed start, and is changed only by DoLogControl.
        /// </summary>
        private static bool LogEnabled = false;
        public static bool IsLogEnabled() { return LogEnabled; }

        // Open the serial port
        public void OpenSerialPort(String name)
        {
            try
            {
                // If setup throws, no reader is started and the catch block logs the failure.
                FrontPanel.SetupSerialPort(name);
                // Stopping the old reader first keeps a single thread reading from the port.
                if (true == ReadContinue)
                {
                    ShutdownReadThread();
                }
                ReadContinue = true;
                // The form itself is passed as the thread argument, so Read can call back into
                // ProcessSerialPortInput.
                readThread = new Thread(new ParameterizedThreadStart(Read));
                readThread.Start(this);
                // v1.0.7 - Identify panel using "V" and "ID" commands
                FrontPanel.WriteCommandLine("V");
                FrontPanel.WriteCommandLine("ID");
                // The designer leaves the timer disabled; it starts only when the open succeeds,
                // at the default 100 ms interval.
                timer1.Enabled = true;              // v1.0.7x
            }
            catch
            {
                OutputLogMsg("Open: Port unavailable.");
            }
            finally
            {
                // Runs on success and on failure, so the button text always matches the real port
                // state.
                if (FrontPanel.ComPort.IsOpen)
                {
                    btnCommOpenCLose.Text = "Close";
                }
                else
                {
                    btnCommOpenCLose.Text = "Open";
                }
            }
        }

        // Close the serial port
        public void CloseSerialPort()
        {
            try
            {
                // The reader is stopped before the port closes, so the reader is not left reading
                // from a closed port.
                ShutdownReadThread();
                FrontPanel.CloseComPort();
            }
            catch
            {
                OutputLogMsg("Close: Port unavailable.");
            }
            finally
            {
                if (FrontPanel.ComPort.IsOpen)
                {
                    btnCommOpenCLose.Text = "Close";
                }
                else
                {
                    btnCommOpenCLose.Text = "Open";
                }
            }
        }

        //
        // WndProc - Windows message processing
        //
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            // Default processing is skipped only when Result is non-zero afterwards. The fallback
            // branch forces Zero, and the handlers here leave Result as it came in.
            CheckPrivateMessages(ref m);

            if (m.Result == (IntPtr)0)  // This prevents double call to WndProc if message was already handled
            {
                base.WndProc(ref m);
            }
        }

        // Output a single message to the list box.
        public delegate void DLister(string msg);
        /// <summary>
        /// Reached from the reader thread and from the UI test handlers. A leading line feed is
        /// dropped, so "\nKD 61" becomes "KD 61", and a bare "\n" becomes empty and is ignored.
        /// </summary>
        public void ProcessSerialPortInput(string msg)
        { 
            if (msg.Length > 0 && msg[0] == '\n')          // Delete leading <LF> character...
            {
                msg = msg.Substring(1); 
            }
            if (msg.Length > 0)
            {
                // See MSDN, How to: Make Thread-Safe Calls to Windows Forms Controls to understand
                // what is required to make a cross-thread active control call.
                if (listBox1.InvokeRequired)
                {
                    // Execute a delegate which is associated with this onscreen control's parent thread.

                    listBox1.Invoke(new MethodInvoker(delegate
                    {
                        // Invoke blocks the reader until the UI thread has handled the line. The
                        // recursive call then finds InvokeRequired false, and the return stops the
                        // line from being processed twice.
                        ProcessSerialPortInput(msg);
                    }));
                    return;
                }
                // This is executing within the scope of the owning thread...
                LastPostedMessage = "NO MSG POSTED";     // Assume no messages were posted
                LastWParam = " ";
                // LastPostedMessage is reset just above, so it holds a fresh value only if
                // ProcessPanelMessages replaces it. A return of zero marks the line as unposted
                // and counts as an error.
                int msgProcessed = FrontPanel.ProcessPanelMessages(msg);

                if (msgProcessed == 0)  // No message was posted? Output indication
                {
                    LastWParam = "NO MESSAGE POSTED";  // No msg posted - test indicates no msg posted
                    ErrorCount++;
                }

                // The text box is written here only while the log is off; while it is on, the
                // timer refreshes it instead.
                if (true == BackLightEnabled)
                {
                    if (false == LogEnabled)
                    {
                        tbLastMsg.Text = LastPostedMessage;
                    }
                    // Only this path trims the list. At 51 items, one is removed and one added, so
                    // the count stays at 51; other OutputLogMsg callers do not trim.
                    if (listBox1.Items.Count > 50)       // Limit length of logging window
                    {
                        listBox1.Items.RemoveAt(0);
                    }
                    OutputLogMsg(msg + " " + LastWParam);
                }
            }
        }

        public void OutputLogMsg(String msg)
        {
             // Touches controls directly, so callers must already be on the UI thread.
             listBox1.Items.Add(msg);
             // Selecting the newest line keeps the list scrolled to the end.
             listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        //
        // CheckPrivateMessages - Check messages from POS interface
        //
        public void CheckPrivateMessages(ref Message m)
        {
            // Messages whose wParam is this form's own handle are skipped. This covers the
            // SWI_IDENT broadcast from DoIdent, which also reaches this window.
            if (m.WParam != Handle)                      // Ignore message we posted..
            {
                uint iMsg = (uint)m.Msg;

                // The chain tests the Win32 message ids in turn and runs only the first match.
                if (iMsg == Win32.SWI_IDENT)                     // Ident? Simple test
                {
                    DoIdent(ref m);
                }
                else                                        // Connect
                if (iMsg == Win32.SWI_CONNECT)
                {
                    DoConnect(ref m);
                }
                else                                        // Set COM Port
                if (iMsg == Win32.SWI_COMPORT)
                {
                    DoSetComPortNumber(ref m);
                }
                else                                        // Disconnect - No response
                if (iMsg == Win32.SWI_DISCONNECT)
                {
                    DoDisconnect(ref m);
                }
                else                                        // Shutdown - no response
                if (iMsg == Win32.SWI_SHUTDOWN)
                {
                    DoShutdown(ref m);
                }
                else                                        // Beeper Control
                if (iMsg == Win32.SWI_BEEPER)
                {
                    DoBeepControl(ref m);
                }
                else                                        // Beep - No response
                if (iMsg == Win32.SWI_BEEP)
                {
                    DoOneBeep(ref m);
                }
                else                                        // Hardware diag
                if (iMsg == Win32.SWI_TEST_HARDWARE)
                {
                    DoTestHardware(ref m);
                }
                else                                        // Get Panel ID
                if (iMsg == Win32.SWI_PANELID)
                {
                    DoPanelID(ref m);
                }
                else                                        // Set LED State - No response
                if (iMsg == Win32.SWI_SETLEDS)
                {
                    DoSetLeds(ref m);
                }
                else                                        // Set DO State - No response
                if (iMsg == Win32.SWI_SETDIGITALOUT)
                {
                    DoSetDigitalOut(ref m);
                }
                else                                        // Get LED State
                if (iMsg == Win32.SWI_GETLEDS)
                {
                    DoGetLeds(ref m);
                }
                else                                        // Get DI State
                if (iMsg == Win32.SWI_GETDIGITALIN)
                {
                    DoGetDigitalIn(ref m);
                }
                else                                        // Get DO State
                if (iMsg == Win32.SWI_GETDIGITALOUT)
                {
                    DoGetDigitalOut(ref m);
                }
                else                                        // Demo Box event
                if (iMsg == Win32.SWI_DEMOBOX)
                {
                    // Only sets the flag, with no log line and no reply.
                    IsDemoBox = true;
                }
                else                                        // Euro TMC Box event
                if (iMsg == Win32.SWI_PANELXYZTMC)
                {
                    IsXYZ_TMC = true;
                    OutputLogMsg("Message Handler: Panel is Euro TMC");
                }
                else                                        // Euro 2OP Box event
                if (iMsg == Win32.SWI_PANELEURO2OP)
                {
                    IsEuro2Op = true;
                    OutputLogMsg("Message Handler: Panel is Euro 2OP");
                }
                else                                        // TC2 Box event
                if (iMsg == Win32.SWI_PANELTC2)
                {
                    IsTC2 = true;
                    OutputLogMsg("Message Handler: Panel is TC2");
                }
                else
                {
                    // Unrecognised messages get Result Zero, so WndProc passes them to
                    // base.WndProc.
                    m.Result = IntPtr.Zero;
                }
            }
        }

        // Simple ident
        private void DoIdent(ref Message msg)
        {
            // The reply carries this form's handle as wParam. Because CheckPrivateMessages ignores
            // that wParam, the form does not answer its own broadcast.
            if (msg.WParam != Handle)
            {
                Win32.PostMessage(Win32.HWND_BROADCAST, Win32.SWI_IDENT, Handle, IntPtr.Zero);
            }
	        OutputLogMsg("Ident called.");
        }

        // Asks for a panel ID. Result is posted....
        private void DoPanelID(ref Message msg)
        {
            // The panel type is read after a 20 ms pause. 'V' broadcasts SWI_PANELVMC; any other
            // value broadcasts SWI_PANELRX.
            FrontPanel.WriteCommandLine("ID");
            Thread.Sleep(20);
            if (FrontPanel.GetPanel() == 'V')
            {
                Win32.PostMessage(Win32.HWND_BROADCAST, Win32.SWI_PANELVMC, Handle, IntPtr.Zero);
                OutputLogMsg("PanelID called...panel is VMC");
            }
            else
            {
                Win32.PostMessage(Win32.HWND_BROADCAST, Win32.SWI_PANELRX, Handle, IntPtr.Zero);
                OutputLogMsg("PanelID called...panel is RX");
            }
        }

        // Selects the Com port to use, if opened
        private void DoSetComPortNumber(ref Message msg)
        {
            // WParam carries the port number, so 3 becomes "COM3".
            int comport = msg.WParam.ToInt32();
            string name = "COM" + comport.ToString();
            if (FrontPanel.ComPort.IsOpen)
            {
                CloseSerialPort();
            }
            OpenSerialPort(name);
            // FindStringExact returns -1 when the name is not listed, and an index of -1 clears
            // the selection.
            cbPortSelect.SelectedIndex = cbPortSelect.FindStringExact(name);

            if (FrontPanel.ComPort.IsOpen)
            {
                btnCommOpenCLose.Text = "Close";
            }
            else
            {
                btnCommOpenCLose.Text = "Open";
            }
        }

        // Connection of a client application to this application...
        // Only one application can be connected at a time.
        private void DoConnect(ref Message msg)
        {
            // The outgoing client's handle is broadcast before it is replaced, and then kept as
            // LastClientApp and LastClientAppType.
            Win32.PostMessage(Win32.HWND_BROADCAST, Win32.SWI_CURRENTCONNECT, ClientApp, IntPtr.Zero);
            LastClientApp = ClientApp;
            LastClientAppType = ClientAppType;
            ClientApp = msg.WParam;
            ClientAppType = msg.LParam;
            String stageState;
            // Staged clients get a ":S" suffix; others get two spaces. For example, handle 0x1A2B
            // staged shows as "0x00001A2B:S".
            if (ClientAppType == (IntPtr)Win32.CLASS_STAGED)
            {
                stageState = ":S";
            }
            else
            {
                stageState = "  ";
            }
            LabelClientHWnd.Text = String.Format("0x{0:X8}{1}", ClientApp.ToInt32(), stageState);
            OutputLogMsg("Connect called.");
        }


        // Connect back to last connected application.
        private void DoLastConnect(ref Message msg)
        {
            // Restores the Last* pair without overwriting it, so repeated calls always return to
            // the same client.
            ClientApp = LastClientApp;
            ClientAppType = LastClientAppType;
            String stageState;
            if (ClientAppType == (IntPtr)Win32.CLASS_STAGED)
            {
                stageState = ":S";
            }
            else
            {
                stageState = "  ";
            }
            LabelClientHWnd.Text = String.Format("0x{0:X8}{1}", ClientApp.ToInt32(), stageState);
            OutputLogMsg("Last Connect called.");
        }

        private void DoDisconnect(ref Message msg)
        {
            // ClientAppType is left as it was. The label is written without the "0x" prefix that
            // Connect uses.
            LastDisconnectedApp = ClientApp;
            LastDisconnectedAppType = ClientAppType;
            ClientApp = IntPtr.Zero;
            LabelClientHWnd.Text = ClientApp.ToString("X8");
            OutputLogMsg("Disconnect requested.");
	    }

        // Shutdown the app...No return is sent
        private void DoShutdown(ref Message msg)
        {
            // Close then raises FormClosing, which stops the pipe server, the reader and the
            // panel.
            ClientApp = IntPtr.Zero;
            LabelClientHWnd.Text = ClientApp.ToString("X8");
            OutputLogMsg("Shutdown requested.");
            Close();
	    }

        // Turn the beeper on/off....
        private void DoBeepControl(ref Message msg)
        {
            // WParam 1 turns the beeper on; any other value turns it off.
            int onOff = msg.WParam.ToInt32();
            if (onOff == 1)
            {
                BeepEnabled = true;
                OutputLogMsg("Beeper is ON.");
                btnBeepEnable.Text = "Beep ON";
                btnBeepEnable.BackColor = Color.LimeGreen;
            }
            else
            {
                BeepEnabled = false;
                OutputLogMsg("Beeper is OFF.");
                btnBeepEnable.Text = "Beep OFF";
                btnBeepEnable.BackColor = Color.Orange;
            }
        }

        // Turn the log display on/off....
        public void DoLogControl(ref Message msg)
        {
            // WParam 1 shows the log controls and restores FullWndSize; any other value hides them
            // and applies CollapsedWndSize. Both sizes must already be set by KeyScannerUI_Load.
            int onOff = msg.WParam.ToInt32();
            if (onOff == 1)
            {
                LogEnabled = true;
                OutputLogMsg("Log is ON.");
                btnLogEnable.Text = "Log ON";
                btnLogEnable.BackColor = Color.LimeGreen;
                tbLastMsg.Visible = true;
                listBox1.Visible = true;
                comboBox1.Visible = true;
                Size = FullWndSize;
            }
            else
            {
                LogEnabled = false;
                OutputLogMsg("Log is OFF.");
                btnLogEnable.Text = "Log OFF";
                btnLogEnable.BackColor = Color.Orange;
                tbLastMsg.Visible = false;
                listBox1.Visible = false;
                comboBox1.Visible = false;
                Size = CollapsedWndSize;
            }
        }

        /// <summary>
        /// Writes "B" only while beeping is enabled; otherwise the request is dropped without a
        /// reply.
        /// </summary>
        private void DoOneBeep(ref Message msg)
        {
            if (IsBeepEnabled())
            {
                FrontPanel.WriteCommandLine("B");
            }
        }

        // Hardware diagnostic: reports the hardware as OK to all listeners.
        private void DoTestHardware(ref Message msg)
        {
            // Posts SWI_HARDWARE_OK without checking the panel first.
            Win32.PostMessage(Win32.HWND_BROADCAST, Win32.SWI_HARDWARE_OK, Handle, IntPtr.Zero);
        }

        // Set the LEDS from the LParam
        private void DoSetLeds(ref Message msg)
        {
            // VMC panels ('V') get eight hex digits and others get four. Wider values are not cut,
            // so 0x12345 becomes "L 00012345" or "L 12345".
            int lParam = msg.LParam.ToInt32();
            String lStr;
            if (FrontPanel.GetPanel() == 'V')
            {
                lStr = String.Format("L {0:X8}", lParam);
            }
            else
            {
                lStr = String.Format("L {0:X4}", lParam);
            }
            FrontPanel.WriteCommandLine(lStr);
            // The command also goes through ProcessPanelMessages, the same way typed commands in
            // comboBox1 do.
            FrontPanel.ProcessPanelMessages(lStr);
        }

        // Get the LEDS, post result back to client.
        private void DoGetLeds(ref Message msg)
        {
            // The reply comes from the cached CFrontPanel state, not from a new panel query, and
            // is posted only if a client is connected.
            SendMsgToClient(Win32.SWI_LEDSTATE, (uint)CFrontPanel.LEDState.val);
        }

        // Get the Digital Input state, post result back to client.
        private void DoGetDigitalIn(ref Message msg)
        {
            SendMsgToClient(Win32.SWI_GETDIGITALIN, (uint)CFrontPanel.DigitalInState.val);
        }

        // Set the Digital Output state, send no response....
        private void DoSetDigitalOut(ref Message msg)
        {
            // LParam is written as at least two hex digits, so 5 becomes "DO 05" and 0x1FF becomes
            // "DO 1FF".
            String dataOut = String.Format("DO {0:X2}", msg.LParam.ToInt32());
            FrontPanel.WriteCommandLine(dataOut);
        }

        // Get the Digital Output state, post result back to client.
        private void DoGetDigitalOut(ref Message msg)
        {
            SendMsgToClient(Win32.SWI_GETDIGITALOUT, (uint)CFrontPanel.DigitalOutState.val);
        }

        // SendMsgToClient - sends lp in the lparam of a posted message.
        public void SendMsgToClient(uint msg, uint lp)
		{			
            // A Zero ClientApp means no client, so the reply is dropped.
            if(ClientApp.ToInt32() != 0)            // Only send if valid window
            {
		        Win32.PostMessage(ClientApp, msg, Handle, (IntPtr)lp);
            }
        }


        /// <summary>
        /// Runs on the background thread started by OpenSerialPort. ErrorCount is reset each time a
        /// new reader starts.
        /// </summary>
        public static void Read(object parent)
        {
            ErrorCount = 0;
            while (ReadContinue)
            {
                try
                {
                    // Timeouts from ReadLine are caught below, and the loop then tests
                    // ReadContinue again.
                    String message = FrontPanel.ReadLine();
                    // Checked again after the blocking read, so a line that arrives during
                    // shutdown is dropped.
                    if (ReadContinue)
                    {
                        if (message.Length > 0)
                        {
                            // Pass this to the parent who can decide what to 
                            // do with it.
                            ((KeyScannerUI)parent).ProcessSerialPortInput(message);
                        }
                        // Echoes every line to the console, including empty ones.
                        Console.WriteLine(message);
                    }
                }
                catch (TimeoutException)
                {
                    // ignored..
                }
                catch (Exception e) when (e is System.IO.IOException || e is InvalidOperationException)
                {
                    // The port failed or went away, so every further read would throw at once.
                    // The reader stops and counts the failure, unless it is being shut down.
                    if (ReadContinue)
                    {
                        ErrorCount++;
                        Console.WriteLine("Read: " + e.Message);
                    }
                    // Ends this reader thread; another one starts only when OpenSerialPort runs
                    // again.
                    break;
                }
                catch // Handle all other exceptions
                {
                    // Ignore..
                }
            }
        }

        /// <summary>
        /// Clears the loop flag and waits up to one second. If the thread is still running, a
        /// message box warns and the thread is left running.
        /// </summary>
        private void ShutdownReadThread()
        {
            ReadContinue = false;
            if (null != readThread)
            {
                // Wait for the thread to terminate.
                if (readThread.IsAlive)
                {
                    if (true != readThread.Join(1000))
                    {
                        MessageBox.Show("Could not stop the Read() thread using the Serial Port.  The port may be unavailable for future use.");
                    }
                }
            }
        }

        // Send user input in the combo box control to the panel
        private void comboBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // On Enter the text is uppercased, sent to the panel and processed locally, so "l 0f"
            // becomes "L 0F". The combo is then cleared.
            if (e.KeyChar == '\r')           // Input data if <cr> character...
            {
                String userData = comboBox1.Text.ToUpper();
                FrontPanel.WriteCommandLine(userData);
                FrontPanel.ProcessPanelMessages(userData);
                comboBox1.Text = "";
            }
        }

        // This function is triggered by the Windows Message Timer
        // Display keyboard information and scan mode.
        private void timer1_Tick(object sender, EventArgs e)
        {
            // When the port is open, check the key buffer.
            if (FrontPanel.AnyChange())
            {
                // The changed flags are reset only when the labels are refreshed, which needs both
                // the backlight flag and the log switched on.
                if (IsBackLightEnabled() && IsLogEnabled())
                {
                    CFrontPanel.LastKeyMessage.changed = false;  // Consume change.
                    CFrontPanel.DigitalInState.changed = false;
                    CFrontPanel.DigitalOutState.changed = false;

                    // Display the digital keyboard input
                    KeyBox.Text = CFrontPanel.KeyState.Panel.ToString() +
                        ((CFrontPanel.KeyState.UpDown == true) ? " U " : " D ") +
                        CFrontPanel.KeyState.val.ToString("X2");
                    DIBox.Text = "0x" + CFrontPanel.DigitalInState.val.ToString("X2");
                    DOBox.Text = "0x" + CFrontPanel.DigitalOutState.val.ToString("X2");
                    LEDBox.Text = "0x" + CFrontPanel.LEDState.val.ToString("X8");
                    tbLastMsg.Text = LastPostedMessage;
                }
             }
            // Keeps the button in step with the port even when the port changes outside the
            // Open/Close handlers, such as after a read failure. Only the first letter is
            // compared.
            if (FrontPanel.ComPort.IsOpen)
            {
                if (btnCommOpenCLose.Text[0] == 'C') { /* button says close, don't touch */ }
                else
                {
                    btnCommOpenCLose.Text = "Close";
                }
            }
            else
            {
                if (btnCommOpenCLose.Text[0] == 'O') { /* button says open, don't touch */ }
                else
                {
                    btnCommOpenCLose.Text = "Open";
                }
            }

            // Update error count if necessary
            if (ErrorCount != Int32.Parse(lblErrCount.Text))
            { lblErrCount.Text = ErrorCount.ToString(); }
        }

        // Show the run panel while the main panel is hidden
        private void runPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown modally, so the main form stays hidden until RunPanel closes.
            RunPanel rp = new RunPanel();
            Hide();
            rp.ShowDialog();
            Show();         // Show Main Panel
        }

        private void programmingPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void lblPortName_Click(object sender, EventArgs e)
        {
        }

        private void lblPortName_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Acts on the real port state, not on the button text. PortName is refreshed from the
        /// combo only when opening.
        /// </summary>
        private void btnCommOpenCLose_Click(object sender, EventArgs e)
        {
            if (FrontPanel.ComPort.IsOpen)
            {
                CloseSerialPort();
            }
            else
            {
                PortName = cbPortSelect.Text;
                OpenSerialPort(PortName);
            }
        }

        private void tbPort_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the list each time the combo opens, so ports added or removed since startup
        /// show up; the typed text is left unchanged.
        /// </summary>
        private void cbPortSelect_DropDown(object sender, EventArgs e)
        {
            // Populate Port List
            cbPortSelect.Items.Clear();
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                cbPortSelect.Items.Add(port);
            }
        }

        /// <summary>
        /// Builds a message with WParam 0 or 1, so the button and the window message share
        /// DoBeepControl.
        /// </summary>
        private void btnBeepEnable_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            if (BeepEnabled)
            {
                m.WParam = (System.IntPtr)0;
            }
            else
            {
                m.WParam = (System.IntPtr)1;
            }
            DoBeepControl(ref m);
        }

        /// <summary>
        /// Uses the same toggle pattern as the beep button, sending the state through DoLogControl.
        /// </summary>
        private void btnLogEnable_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            if (LogEnabled)
            {
                m.WParam = (System.IntPtr)0;
            }
            else
            {
                m.WParam = (System.IntPtr)1;
            }
            DoLogControl(ref m);
        }

        // Send an LED command to the panel one character at a time
        private void button1_Click_1(object sender, EventArgs e)
        {
            // Pending output is discarded first. The writes then send CR, 'L', space, '0' four
            // times and CR, one byte per call, which gives "\rL 0000\r". The designer leaves this
            // button hidden and disabled.
            byte[] data = new byte[] { (byte)'\r', (byte)'L', (byte)' ', (byte)'0', (byte)'\r' };
            FrontPanel.ComPort.DiscardOutBuffer();

            FrontPanel.Write(data, 0, 1);
            FrontPanel.Write(data, 1, 1);
            FrontPanel.Write(data, 2, 1);
            FrontPanel.Write(data, 3, 1);
            FrontPanel.Write(data, 3, 1);
            FrontPanel.Write(data, 3, 1);
            FrontPanel.Write(data, 3, 1);
            FrontPanel.Write(data, 4, 1);

            Thread.Sleep(20);
        }


        /// <summary>
        /// Feeds a key-down and a key-up line through the normal input path on the UI thread, 20 ms
        /// apart.
        /// </summary>
        private void sendTestKeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Send digit "1" to client
            ProcessSerialPortInput("KD 61");
            Thread.Sleep(20);
            ProcessSerialPortInput("KU 61");
        }

        private void activateLastAppToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switches to the last connected client without saving the current one into the Last*
        /// fields.
        /// </summary>
        private void lastConnectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClientApp = LastClientApp;
            ClientAppType = LastClientAppType;
            // Provide some feedback to user:
            ProcessSerialPortInput("KPD07 (0000)0000");
            ProcessSerialPortInput("KPU07 (0000)0000");
        }

        /// <summary>
        /// Switches to the last disconnected client without updating the Last* fields.
        /// </summary>
        private void lastDisconnectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Provide some feedback to user:
            ClientApp = LastDisconnectedApp;
            ClientAppType = LastDisconnectedAppType;
            ProcessSerialPortInput("KPD07 (0000)0000");
            ProcessSerialPortInput("KPU07 (0000)0000");

        }

        private void button2_Click(object sender, EventArgs e)
        {
            sendTestKeyToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// The designer wires button2 to this handler, which sends the same test key pair as the
        /// menu item.
        /// </summary>
        private void button2_Click_1(object sender, EventArgs e)
        {
            sendTestKeyToolStripMenuItem_Click(sender, e);
        }
    }
}
