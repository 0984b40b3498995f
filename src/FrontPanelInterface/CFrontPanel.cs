/*
 * Reads text lines from a front panel over a serial port, parses key, digital I/O, LED and
 * identification messages into static state, and forwards them to a client window as posted Win32
 * messages. ProcessPanelMessages is the entry point. It dispatches on a line's first character to
 * a private parser, which checks the format, stores the result in KeyState, DigitalInState,
 * DigitalOutState or LEDState, and returns a nonzero code; the matching Send method then posts it.
 * Key codes come from 8x8 row/column tables chosen by the panel letter, which an ID line can
 * switch. SetupSerialPort must open the port before any read or write.
 */
namespace FrontPanelInterface
{
    using System;
    using System.IO.Ports;
    using System.Threading;
    using System.Globalization;
    using ScanKeys;
    using System.Windows.Forms;

    /// <summary>
    /// Key codes sent as wParam for panel keys; a zero byte in the tables below means no key.
    /// VK_RP_CONVEYOR_FWD and VK_RP_CHIP_FWD share 0x87, and the two REV names share 0x88, so
    /// either name yields the same code.
    /// </summary>
    public enum FPKeys : byte
    {
        VK_SWI_X = 0xb1,
        VK_SWI_Y = 0xb2,
        VK_SWI_Z = 0xb3,
        VK_SWI_4 = 0xbb,
        VK_SWI_5 = 0xb4,
        VK_SWI_6 = 0xb5,
        VK_SWI_7 = 0xbc,
        VK_SWI_8 = 0xb7,
        VK_SWI_9 = 0xb8,
        VK_SWI_1 = 0xba,
        VK_SWI_2 = 0xad,
        VK_SWI_3 = 0xb6,
        VK_INC_SET = 0xb0,
        VK_SWI_0 = 0xaf,
        VK_ABS_SET = 0xb9,
        VK_RSTR = 0xbd,
        VK_DBL_ASTERISK = 0xde,
        VK_ASTERISK = 0xaa,
        VK_SWI_BACK = 0xb0,
        VK_PLUS_MINUS = 0x26,
        VK_PERIOD = 0xae,
        VK_SWI_POWER = 0xd2,
        VK_SERVO_STOP = 0xc7,
        VK_SERVO_GO = 0xc8,
        VK_SPINDLE_REV = 0xc6,
        VK_SPINDLE_OFF = 0xc4,
        VK_SPINDLE_FWD = 0xc5,
        VK_EHW_FINE = 0xcc,
        VK_EHW_COARSE = 0xcd,
        VK_ACC = 0xc9,
        VK_RP_X = 0x81,
        VK_RP_Y = 0x82,
        VK_RP_Z = 0x83,
        VK_RP_4TH = 0x84,
        VK_RP_DOORUNLOCK = 0x85,
        VK_RP_DOORLOCK = 0x86,
        VK_RP_CONVEYOR_FWD = 0x87,
        VK_RP_CHIP_FWD = 0x87,
        VK_RP_CONVEYOR_REV = 0x88,
        VK_RP_CHIP_REV = 0x88,
        VK_RP_FC_EHW = 0x89,
        VK_RP_WASH = 0x8a,
        VK_RP_EHW = 0x8f,
        VK_RP_CTS = 0x8b,
        VK_RP_JOG_FAST = 0x92,
        VK_RP_JOG_0001 = 0x8e,
        VK_RP_JOG_0100 = 0x96,
        VK_RP_JOG_0010 = 0x97,
        VK_RP_COOLANT = 0x98,
        VK_RP_AIR = 0x99,
        VK_RP_SPARE = 0x9a
    }

    /// <summary>
    /// A string paired with a flag; AnyChange reads the flag of LastKeyMessage.
    /// </summary>
    public struct sStringVal
    {
        public string str;
        public bool changed;
    }

    /// <summary>
    /// An integer state paired with a flag that the parsers set to true when a message updates val.
    /// </summary>
    public struct sIntVal
    {
        public int val;
        public bool changed;
    }

    /// <summary>
    /// The most recent key event. Panel holds the map letter ('P', 'R' or 'V'), UpDown is true for
    /// a release, row and col index the key maps, and val packs the row into the high nibble and
    /// the column into the low nibble.
    /// </summary>
    public struct sKeyState
    {
        public char Panel;
        public bool UpDown;
        public int val;
        public short row;
        public short col;
        public bool changed;
    }

    /// <summary>
    /// Static maps and state are shared by every instance, so two CFrontPanel objects parse into
    /// and read the same KeyState and I/O values.
    /// </summary>
    public class CFrontPanel
    {
        /// <summary>
        /// Fixed wParam values that tell the client a posted message is a digital input, digital
        /// output or LED update rather than a key; the data itself travels in lParam.
        /// </summary>
        private static UInt16 VK_DI = 0x0449;
        private static UInt16 VK_DO = 0x044F;
        private static UInt16 VK_LED = 0x044C;
        /// <summary>
        /// Maps [row, col] from a 'P' panel key message to the code posted to the client. For
        /// example "KD:32" looks up [3,2] and gets VK_SWI_1 (0xba).
        /// </summary>
        public static FPKeys[,] ProgKeyMap = new FPKeys[8, 8] 
                    {{0,FPKeys.VK_RSTR,    FPKeys.VK_SWI_BACK,0,    0,0,0,0},
                     {FPKeys.VK_DBL_ASTERISK, FPKeys.VK_ASTERISK, 0,  0,0,0,0,0},
                     {FPKeys.VK_PERIOD,FPKeys.VK_SWI_0,     FPKeys.VK_PLUS_MINUS,  0,0,0,0,0},
                     {FPKeys.VK_SWI_3,FPKeys.VK_SWI_2,    FPKeys.VK_SWI_1,  0,0,0,0,0},
                     {FPKeys.VK_SWI_6,FPKeys.VK_SWI_5,    FPKeys.VK_SWI_4,  0,0,0,0,0},
                     {FPKeys.VK_SWI_9,FPKeys.VK_SWI_8,    FPKeys.VK_SWI_7,  0,0,0,0,0},
                     {FPKeys.VK_ABS_SET,0,                  FPKeys.VK_INC_SET,0,          0,0,0,0},
                     {FPKeys.VK_SWI_Z,FPKeys.VK_SWI_Y,    FPKeys.VK_SWI_X,  0,0,0,0,0}};
        /// <summary>
        /// Default map for a 'V' panel when none of the XYZ_TMC, Euro2Op or TC2 flags is set.
        /// Columns 4 to 6 hold the VK_RP_ keys, and [3,2] gives VK_SWI_6 here, not VK_SWI_1 as on a
        /// 'P' panel.
        /// </summary>
        public static FPKeys[,] VMC_ProgKeyMap = new FPKeys[8, 8]
                    {{FPKeys.VK_SWI_X,FPKeys.VK_SWI_Y,     FPKeys.VK_SWI_Z,  0,              FPKeys.VK_RP_Y,FPKeys.VK_RP_CHIP_FWD,     FPKeys.VK_RP_DOORLOCK,0},
                     {FPKeys.VK_INC_SET, 0,                  FPKeys.VK_ABS_SET,0,              0,FPKeys.VK_RP_CHIP_REV,                 FPKeys.VK_RP_FC_EHW,0                   },
                     {FPKeys.VK_SWI_7, FPKeys.VK_SWI_8,    FPKeys.VK_SWI_9,  0,              FPKeys.VK_RP_4TH,FPKeys.VK_RP_EHW,                 FPKeys.VK_RP_CTS,0                    },
                     {FPKeys.VK_SWI_4,      FPKeys.VK_SWI_5,    FPKeys.VK_SWI_6,  0,              FPKeys.VK_RP_X,FPKeys.VK_RP_JOG_0001,         FPKeys.VK_RP_WASH,0                   },
                     {FPKeys.VK_SWI_1,      FPKeys.VK_SWI_2,    FPKeys.VK_SWI_3,  0,              FPKeys.VK_RP_JOG_FAST,FPKeys.VK_RP_JOG_0100,        FPKeys.VK_RP_COOLANT,0                },
                     {FPKeys.VK_PLUS_MINUS,FPKeys.VK_SWI_0,     FPKeys.VK_PERIOD, 0,              FPKeys.VK_RP_Z,FPKeys.VK_RP_JOG_0010,        FPKeys.VK_RP_AIR,0                    },
                     {0,                 FPKeys.VK_ASTERISK, FPKeys.VK_DBL_ASTERISK,0,0,0,0,0},
                     {FPKeys.VK_SWI_BACK,FPKeys.VK_RSTR,    0,                  0,            0,0,                 0,0                    }};
        /// <summary>
        /// Map for a 'V' panel when KeyScannerUI.IsXYZ_TMC is set; it is checked before the other
        /// 'V' variants, so it wins if several flags are set.
        /// </summary>
        public static FPKeys[,] XYZTMC_ProgKeyMap = new FPKeys[8, 8]
                    {{FPKeys.VK_SWI_X,FPKeys.VK_SWI_Y,     FPKeys.VK_SWI_Z,  0,0,FPKeys.VK_RP_CONVEYOR_FWD,     FPKeys.VK_RP_DOORUNLOCK,0},
                     {FPKeys.VK_INC_SET, 0,                  FPKeys.VK_ABS_SET,0,              0,FPKeys.VK_RP_CONVEYOR_REV,                 FPKeys.VK_RP_FC_EHW,0                   },
                     {FPKeys.VK_SWI_7, FPKeys.VK_SWI_8,    FPKeys.VK_SWI_9,  0,              0,0,                 FPKeys.VK_RP_CTS,0                    },
                     {FPKeys.VK_SWI_4,      FPKeys.VK_SWI_5,    FPKeys.VK_SWI_6,  0,              0,0,         FPKeys.VK_RP_WASH,0                   },
                     {FPKeys.VK_SWI_1,      FPKeys.VK_SWI_2,    FPKeys.VK_SWI_3,  0,              0,0,        FPKeys.VK_RP_COOLANT,0                },
                     {FPKeys.VK_PLUS_MINUS,FPKeys.VK_SWI_0,     FPKeys.VK_PERIOD, 0,              0,0,        FPKeys.VK_RP_AIR,0                    },
                     {0,                 FPKeys.VK_ASTERISK, FPKeys.VK_DBL_ASTERISK,0,0,0,0,0},
                     {FPKeys.VK_SWI_BACK,FPKeys.VK_RSTR,    0,                  0,            0,0,                 0,0                    }};
        /// <summary>
        /// Map for a 'V' panel when IsEuro2Op is set and IsXYZ_TMC is not; it keeps only the door,
        /// coolant and air keys in the right-hand columns.
        /// </summary>
        public static FPKeys[,] Euro2OpProgKeyMap = new FPKeys[8, 8]
                    {{FPKeys.VK_SWI_X,FPKeys.VK_SWI_Y,     FPKeys.VK_SWI_Z,  0,0,0,     FPKeys.VK_RP_DOORUNLOCK,0},
                     {FPKeys.VK_INC_SET, 0,                  FPKeys.VK_ABS_SET,0,              0,0,                 0,0                   },
                     {FPKeys.VK_SWI_7, FPKeys.VK_SWI_8,    FPKeys.VK_SWI_9,  0,              0,0,                 0,0                    },
                     {FPKeys.VK_SWI_4,      FPKeys.VK_SWI_5,    FPKeys.VK_SWI_6,  0,              0,0,         0,0                   },
                     {FPKeys.VK_SWI_1,      FPKeys.VK_SWI_2,    FPKeys.VK_SWI_3,  0,              0,0,        FPKeys.VK_RP_COOLANT,0                },
                     {FPKeys.VK_PLUS_MINUS,FPKeys.VK_SWI_0,     FPKeys.VK_PERIOD, 0,              0,0,        FPKeys.VK_RP_AIR,0                    },
                     {0,                 FPKeys.VK_ASTERISK, FPKeys.VK_DBL_ASTERISK,0,0,0,0,0},
                     {FPKeys.VK_SWI_BACK,FPKeys.VK_RSTR,    0,                  0,            0,0,                 0,0                    }};
        /// <summary>
        /// Map for a 'V' panel when IsTC2 is set and neither earlier flag is.
        /// </summary>
        public static FPKeys[,] TC2_ProgKeyMap = new FPKeys[8, 8]
                    {{FPKeys.VK_SWI_X,0,     FPKeys.VK_SWI_Z,0,FPKeys.VK_RP_Z,0,     FPKeys.VK_RP_DOORLOCK,0},
                     {FPKeys.VK_INC_SET, 0,                  FPKeys.VK_ABS_SET,0,              0,0,                 0,0                   },
                     {FPKeys.VK_SWI_7, FPKeys.VK_SWI_8,    FPKeys.VK_SWI_9,  0,              0,FPKeys.VK_RP_EHW,                 FPKeys.VK_RP_SPARE,0                    },
                     {FPKeys.VK_SWI_4,      FPKeys.VK_SWI_5,    FPKeys.VK_SWI_6,  0,              FPKeys.VK_RP_X,FPKeys.VK_RP_JOG_0001,0,0                   },
                     {FPKeys.VK_SWI_1,      FPKeys.VK_SWI_2,    FPKeys.VK_SWI_3,  0,              FPKeys.VK_RP_JOG_FAST,FPKeys.VK_RP_JOG_0100,FPKeys.VK_RP_COOLANT,0                },
                     {FPKeys.VK_PLUS_MINUS,FPKeys.VK_SWI_0,     FPKeys.VK_PERIOD, 0,              0           ,FPKeys.VK_RP_JOG_0010,0,0               },
                     {0,                 FPKeys.VK_ASTERISK, FPKeys.VK_DBL_ASTERISK,0,0,0,0,0},
                     {FPKeys.VK_SWI_BACK,FPKeys.VK_RSTR,    0,                  0,            0,0,                 0,0                    }};

        /// <summary>
        /// Codes sent in the broadcast message for every key event on both 'P' and 'V' panels. Most
        /// cells are 0, so most key presses broadcast wParam 0, while column 3 carries the spindle,
        /// servo and power keys.
        /// </summary>
        public static FPKeys[,] RunKeyMap = new FPKeys[8, 8]
                    {{0,FPKeys.VK_RSTR,    FPKeys.VK_SWI_BACK,FPKeys.VK_SWI_POWER,                0,0,0,0},
                     {0,0,0,                                 FPKeys.VK_EHW_FINE,0,0,0,0},
                     {0,0,0,                                 FPKeys.VK_ACC,0,0,0,0},
                     {0,0,0,                                 FPKeys.VK_SPINDLE_REV,0,0,0,0},
                     {0,0,0,                                 FPKeys.VK_SERVO_STOP,0,0,0,0},
                     {0,0,0,                                 FPKeys.VK_SERVO_GO,0,0,0,0},
                     {FPKeys.VK_ABS_SET,0,                  FPKeys.VK_INC_SET,FPKeys.VK_SPINDLE_OFF,          0,0,0,0},
                     {0, 0, 0,                                FPKeys.VK_SPINDLE_FWD,FPKeys.VK_EHW_COARSE,0,0,0 }};
        /// <summary>
        /// Static state written by the parsers. LastPanelMessage holds the raw text of the most
        /// recent non-empty line, and LastKeyMessage holds the most recent accepted key line.
        /// </summary>
        public static sStringVal LastPanelMessage;
        public static sStringVal LastKeyMessage;
        public static sKeyState KeyState;
        public static sIntVal DigitalInState;
        public static sIntVal DigitalOutState;
        public static sIntVal LEDState;
        public SerialPort ComPort;
        /// <summary>
        /// Named, manual-reset event, created unsignaled. Because it is named, other processes that
        /// open "ModeKeyStateEvent" share it. Once SendKeyToClient sets it, it stays set until
        /// someone resets it.
        /// </summary>
        public EventWaitHandle m_ModeKeyStateEvent;

        /// <summary>
        /// The port is only created here, not opened; ReadLine and the Write methods need
        /// SetupSerialPort first, or SerialPort throws.
        /// </summary>
        public CFrontPanel()
        {
            ComPort = new SerialPort();
            m_ModeKeyStateEvent = new EventWaitHandle(false,EventResetMode.ManualReset,"ModeKeyStateEvent");
            // Reset starts the key mapping in 'P' mode until an ID line says otherwise.
            Reset();
            InitKeyMaps();
        }

        /// <summary>
        /// Selects which key map SendKeyToClient uses: 'P' uses ProgKeyMap, and 'V' uses one of the
        /// machine-specific maps. KeyMsgProc also accepts 'R'.
        /// </summary>
        public void SetPanelMap(char c)
        {
            KeyState.Panel = c;
        }

        /// <summary>
        /// Also runs when the panel reports ": Init called.", which drops any 'V' mode set by an
        /// earlier ID line back to 'P'.
        /// </summary>
        public void Reset()
        {
            LastPanelMessage.str = "";
            KeyState.Panel = 'P';
            KeyState.UpDown = false;
        }

        public void InitKeyMaps()
        {
        }

        /// <summary>
        /// True if any tracked flag is set. LastPanelMessage is not included, and nothing here
        /// clears the flags.
        /// </summary>
        public bool AnyChange()
        {
            return LastKeyMessage.changed || KeyState.changed || DigitalInState.changed || DigitalOutState.changed || LEDState.changed;
        }

        /// <summary>
        /// Blocks until a carriage return arrives, because SetupSerialPort sets NewLine to "\r". It
        /// throws TimeoutException after the 500 ms read timeout.
        /// </summary>
        public string ReadLine()
        {
            return (ComPort.ReadLine());
        }

        public void WriteLine(string msg)
        {
            ComPort.WriteLine(msg);
        }

        public void Write(char[] buffer, int offset, int count)
        {
            ComPort.Write(buffer, offset, count);
        }
        /// <summary>
        /// The 10 ms pause after every byte-array write paces output to the panel. WriteCommandLine
        /// depends on it, because it writes one byte at a time.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            ComPort.Write(buffer, offset, count);
            System.Threading.Thread.Sleep(10);
        }
        public void Write(string msg)
        {
            ComPort.Write(msg);
        }

        public char GetPanel()
        {
            return (KeyState.Panel);
        }

        /// <summary>
        /// Frames a command as CR, the command bytes and CR. For "B" that is three single-byte
        /// writes, so at least 30 ms of sleeping; a command of n characters takes at least (n+2)*10
        /// ms.
        /// </summary>
        public void WriteCommandLine(string cmd)
        {
            int i;
            // Drops any bytes still waiting to go out, so leftover output cannot run into this
            // command.
            ComPort.DiscardOutBuffer();
            Write(new byte[]{13},0,1);
            for (i = 0; i < cmd.Length; i++)
            {
                // Each char is cast to one byte, so only its low 8 bits are sent.
                Write(new byte[] { (byte)(cmd[i]) }, 0, 1);
            }
            Write(new byte[]{13},0,1);
        }

        /// <summary>
        /// Turns a message id into text for the log line: the three key messages by name, anything
        /// else as "0x" plus at least four hex digits, such as 0x0400 becoming "0x0400".
        /// </summary>
        public string MapMessage(UInt32 msg)
        {
            if (msg == Win32.WM_KEYDOWN)
                return ("WM_KEYDOWN");
            if (msg == Win32.WM_KEYUP)
                return ("WM_KEYUP");
            if (msg == Win32.WM_CHAR)
                return ("WM_CHAR");
            else
                return ("0x" + msg.ToString("X04"));
        }
        /// <summary>
        /// Records a formatted line in KeyScannerUI.LastPostedMessage, then posts asynchronously to
        /// the client window. Handle, wParam and lParam are printed as 8-digit hex through ToInt32.
        /// </summary>
        public void PostAndShow(UInt32 msg, IntPtr wp,IntPtr lp)
        {
            string sMsg = MapMessage(msg);
            KeyScannerUI.LastPostedMessage = String.Format("0x{0:X8} {1} 0x{2:X8} 0x{3:X8}",KeyScannerUI.ClientApp.ToInt32(),sMsg,wp.ToInt32(),lp.ToInt32());
            Win32.PostMessage(KeyScannerUI.ClientApp, msg, wp, lp);
        }
        public void PostAndShowBroadCast(UInt32 msg, IntPtr wp, IntPtr lp)
        {
            string sMsg = MapMessage(msg);
            KeyScannerUI.LastPostedMessage = String.Format("0x{0:X8} {1} 0x{2:X8} 0x{3:X8} Broadcast", KeyScannerUI.ClientApp.ToInt32(), sMsg, wp.ToInt32(), lp.ToInt32());
            // HWND_BROADCAST is the Win32 broadcast handle, so every top-level window receives
            // this message. The logged handle is still the client's, not the broadcast target.
            Win32.PostMessage(Win32.HWND_BROADCAST,msg,wp,lp);
        }

        /// <summary>
        /// Sends two messages for one key event: the program-map code to the client window as
        /// WM_KEYDOWN or WM_KEYUP, and the RunKeyMap code as a SWI_KEYDOWN or SWI_KEYUP broadcast.
        /// lParam is 0 in both.
        /// </summary>
        public void SendKeyToClient(sKeyState k)
        {
            IntPtr wParam, wParamBC,lParam,lParamBC;
            uint msg, msgBC;
            wParam = lParam = wParamBC = lParamBC = (IntPtr)0;
            msg = msgBC = 0;

            // UpDown is true for 'U' lines, so a release maps to the up messages.
            if (k.UpDown) // up event
            {
                msg = Win32.WM_KEYUP;
                msgBC = Win32.SWI_KEYUP;
            }
            else        // down event
            {
                msg = Win32.WM_KEYDOWN;
                msgBC = Win32.SWI_KEYDOWN;
            }

            // For any panel letter other than 'P' or 'V', including 'R', neither lookup runs, so
            // wParam takes the fallback below and the broadcast carries 0.
            if (k.Panel == 'P')
            {
                wParam = (IntPtr)(int)ProgKeyMap[k.row,k.col];
                wParamBC = (IntPtr)(int)RunKeyMap[k.row,k.col];
            }
            else
            {
                // The flags are tested in a fixed order: XYZ_TMC first, then Euro2Op, then TC2,
                // and VMC when none is set.
                if (k.Panel == 'V')
                {
                    if (KeyScannerUI.IsXYZ_TMC)
                    {
                        wParam = (IntPtr)(int)XYZTMC_ProgKeyMap[k.row, k.col];
                        wParamBC = (IntPtr)(int)RunKeyMap[k.row, k.col];
                    }
                    else if (KeyScannerUI.IsEuro2Op)
                    {
                        wParam = (IntPtr)(int)Euro2OpProgKeyMap[k.row, k.col];
                        wParamBC = (IntPtr)(int)RunKeyMap[k.row, k.col];
                    }
                    else if (KeyScannerUI.IsTC2)
                    {
                        wParam = (IntPtr)(int)TC2_ProgKeyMap[k.row, k.col];
                        wParamBC = (IntPtr)(int)RunKeyMap[k.row, k.col];
                    }
                    else
                    {
                        wParam = (IntPtr)(int)VMC_ProgKeyMap[k.row, k.col];
                        wParamBC = (IntPtr)(int)RunKeyMap[k.row, k.col];
                    }
                    
                }
            }

            // An empty map cell is replaced by the fixed code 179, and LastWParam records the row
            // and column instead of a code. For example, a 'P' panel [0,0] takes this path.
            if (wParam == (IntPtr)0)
            {
                KeyScannerUI.LastWParam = "Unsupported Row/Column combination detected. Row:" + k.row.ToString() + " Col:" + k.col.ToString();
                wParam = (IntPtr)179;
            }
            else
                KeyScannerUI.LastWParam = String.Format("{0:D4}",wParam.ToInt32());


            // On a key press with beeping enabled, the panel is sent the "B" command line over the
            // same serial port.
            if ((msg == Win32.WM_KEYDOWN) && ((wParam.ToInt32() != 0) && KeyScannerUI.IsBeepEnabled()))
            {
                WriteCommandLine("B");
            }

            // The client is posted to only when a client window handle is known. The broadcast at
            // the end is sent either way.
            if (KeyScannerUI.ClientApp.ToInt32() != 0)
            {
                // Signals the shared mode-key event only for a press whose code is 333 and only
                // when the client is of class CLASS_CURRENT.
                if ((msg == Win32.WM_KEYDOWN) && (wParam.ToInt32() == 333) && (KeyScannerUI.ClientAppType == (IntPtr)Win32.CLASS_CURRENT))
                {
                    m_ModeKeyStateEvent.Set();
                }
                // On a demo box, the fallback code 179 is not posted to the client, so unmapped
                // keys are silent there; the broadcast still goes out.
                if (!((wParam == (IntPtr)179) && KeyScannerUI.IsDemoBox))
                {
                    PostAndShow(msg, wParam, (IntPtr)0);
                }
            }
            PostAndShowBroadCast(msgBC,wParamBC,lParamBC);
        }

        /// <summary>
        /// Posts the digital input byte as lParam, with wParam VK_DI, to the client as WM_KEYDOWN.
        /// Nothing is broadcast, and nothing is sent without a client handle.
        /// </summary>
        public void SendDigiInToClient(sIntVal din)
        {
            IntPtr wParam, wParamBC, lParam, lParamBC;
            uint msg, msgBC;
            wParam = lParam = wParamBC = lParamBC = (IntPtr)0;
            msg = msgBC = 0;

            msg = Win32.WM_KEYDOWN;
            msgBC = Win32.SWI_GETDIGITALIN;

            if (KeyScannerUI.ClientApp.ToInt32() != 0)
            {
                PostAndShow(msg, (IntPtr)VK_DI, (IntPtr)din.val);
            }
        }
        /// <summary>
        /// Same as SendDigiInToClient, but with wParam VK_DO and the output byte.
        /// </summary>
        public void SendDigiOutToClient(sIntVal dout)
        {
            IntPtr wParam, wParamBC, lParam, lParamBC;
            uint msg, msgBC;
            wParam = lParam = wParamBC = lParamBC = (IntPtr)0;
            msg = msgBC = 0;

            msg = Win32.WM_KEYDOWN;
            msgBC = Win32.WM_KEYDOWN;

            if (KeyScannerUI.ClientApp.ToInt32() != 0)
            {
                PostAndShow(msg, (IntPtr)VK_DO, (IntPtr)dout.val);
            }
        }

        /// <summary>
        /// Posts the LED value as lParam with wParam VK_LED. On a 'V' panel the value can have up
        /// to 32 bits.
        /// </summary>
        public void SendLedChangedToClient(sIntVal ledstate)
        {
            IntPtr wParam, wParamBC, lParam, lParamBC;
            uint msg, msgBC;
            wParam = lParam = wParamBC = lParamBC = (IntPtr)0;
            msg = msgBC = 0;

            msg = Win32.WM_KEYDOWN;
            msgBC = Win32.WM_KEYDOWN;

            if (KeyScannerUI.ClientApp.ToInt32() != 0)
            {
                PostAndShow(msg, (IntPtr)VK_LED, (IntPtr)ledstate.val);
            }
        }

 
        /// <summary>
        /// Return codes: 0 for an empty or rejected line, 1 or 2 for a parsed line (2 only for a
        /// digital output), 7 for an unknown leading character, and 8 for a ':' line that is
        /// neither init nor ID. Only parsed K, D and L lines reach the client.
        /// </summary>
        public int ProcessPanelMessages(string msg)
        {
            int msgProcessed = 0;

            if (msg.Length > 0)
            {
                // Set before parsing, so rejected lines are kept as well. An init line then clears
                // it again through Reset.
                LastPanelMessage.str = msg;
                switch (msg[0])
                {
                    case 'K':
                        msgProcessed = KeyMsgProc(msg);
                        if (msgProcessed > 0)
                            SendKeyToClient(KeyState);
                        break;
                    case 'D':
                        msgProcessed = DigitalIOMsgProc(msg);
                        if (msgProcessed == 1)
                            this.SendDigiInToClient(DigitalInState);
                        else if (msgProcessed == 2)
                            this.SendDigiOutToClient(DigitalOutState);
                        break;
                    case 'L':
                        msgProcessed = LedMsgProc(msg);
                        if (msgProcessed > 0)
                            this.SendLedChangedToClient(LEDState);
                        break;
                    // ':' lines are told apart by their third character: 'I' for the exact init
                    // text and 'O' for an identification line.
                    case ':':
                        if ((msg.Length > 4) && (msg[2] == 'I'))
                            msgProcessed = InitMsgProc(msg);
                        else if ((msg.Length > 4) && (msg[2] == 'O'))
                            msgProcessed = IDMsgProc(msg);
                        else
                            msgProcessed = 8;
                        break;
                    default:
                        msgProcessed = 7; // unknown command
                        break;
                }
            }
            return (msgProcessed);
        }

        /// <summary>
        /// Parses "K&lt;U|D&gt;:&lt;row&gt;&lt;col&gt;" with single-digit row and column, such as
        /// "KD:23". That gives row 2, col 3, val 0x23 (35) and UpDown false. Returns 1 when
        /// accepted, otherwise 0, leaving KeyState unchanged.
        /// </summary>
        private int KeyMsgProc(string msg)
        {
            int msgProcessed = 0;

            // At least five characters are needed for the read up to index 4. Anything after the
            // column digit is ignored.
            if (msg.Length > 4)
            {
                int i = 0;
                char key_leader = msg[i++];
                char udchar = msg[i++];
                // Index 2 is skipped without being checked, so any character there is accepted.
                i++; // skip over ':'
                char rowchar = msg[i++];
                char colchar = msg[i];
                int row = 0;
                int col = 0;

                if (key_leader == 'K') // is a key message
                {
                    if ((udchar == 'U') || (udchar == 'D')) 
                    {
                        if ((KeyState.Panel == 'P') || (KeyState.Panel == 'R') || (KeyState.Panel == 'V'))
                        {
                            // Subtracting '0' turns a digit into 0-9. A non-digit gives a value
                            // outside 0-7, which the bounds check below rejects.
                            row = rowchar - '0';
                            col = colchar - '0';

                            // All maps are 8x8, so checking against ProgKeyMap's size keeps the
                            // later lookup in any map in range. For example, row '8' is rejected.
                            if ((row >= 0) && (row < ProgKeyMap.GetLength(0)) && (col >= 0) && (col < ProgKeyMap.GetLength(1)))
                            {
                                KeyState.row = (short)row;
                                KeyState.col = (short)col;
                                KeyState.val = row << 4;
                                KeyState.val += col;
                                KeyState.UpDown = ((udchar == 'U') ? true : false);
                                LastKeyMessage.str = msg;
                                KeyState.changed = true;
                                msgProcessed = 1; // Key event processed
                            }
                        }
                    }
                }
            } 
            return (msgProcessed);
        }

        /// <summary>
        /// Parses "DI xx" or "DO xx" with two hex digits after a space, such as "DI 3F", which
        /// gives 63. Returns 1 for an input, 2 for an output, 0 otherwise.
        /// </summary>
        private int DigitalIOMsgProc(string msg)
        {
            int msgProcessed = 0;

            if (msg.Length > 4)
            {
                int i = 0;
                char msgType = msg[i++]; // msg type of 'D'
                char direction = msg[i++]; // ('I' or 'O')
                char space = msg[i++]; // ' '
                // Length above 4 makes indices 3 and 4 exist, so this two-character substring
                // cannot run past the end.
                string hexbyte = msg.Substring(i,2);

                if (msgType == 'D') // is a digital I/O message
                {
                    if ((direction == 'I') || (direction == 'O')) // in or out message
                    {
                        if ((space == ' ') && Uri.IsHexDigit(hexbyte[0]) && Uri.IsHexDigit(hexbyte[1]))
                        {
                            // Two hex digits limit the value to 0-255.
                            int hexval = Int32.Parse(hexbyte, NumberStyles.HexNumber);
                            if (direction == 'I')
                            {
                                DigitalInState.val = hexval;
                                DigitalInState.changed = true;
                                msgProcessed = 1;
                            }
                            else
                            {
                                DigitalOutState.val = hexval;
                                DigitalOutState.changed = true;
                                msgProcessed = 2;
                            }
                        }
                    }
                }
            }
            return msgProcessed;
        }
        /// <summary>
        /// Parses an LED line into LEDState.val and returns 1, or returns 0 if the prefix, space or
        /// any digit is wrong.
        /// </summary>
        private int LedMsgProc(string msg)
        {
            int msgProcessed = 0;

            // The shortest accepted form is six characters, like "L 00FF", which gives 255. A 'V'
            // panel's line of ten characters or more, like "L 00000012", carries eight digits.
            // All digits must be hex before parsing.
            if (msg.Length > 5)
            {
                int i = 0;
                char ledChar = msg[i++]; // should be 'L'
                char space = msg[i++];   // should be a ' '
                string hexdigits = msg.Substring(i, ((KeyState.Panel == 'V') && (msg.Length > 9)) ? 8 : 4);
                // 4 hex digits, or 8 on a 'V' panel
                
                if ((ledChar == 'L') && (space == ' '))
                {
                    int nonHex = 0;
                    for (i = 0; i < hexdigits.Length; i++)
                    {
                        if (!Uri.IsHexDigit(hexdigits[i]))
                        {
                            nonHex = 1;
                            break;
                        }
                    }
                    if (nonHex == 0)
                    {
                        // With eight digits a value whose top bit is set, such as "80000000",
                        // parses to a negative Int32.
                        int hexval = Int32.Parse(hexdigits, NumberStyles.HexNumber);
                        LEDState.val = hexval;
                        msgProcessed = 1;
                    }
                }
            }
            return msgProcessed;
        }

        private int HelpMsgProc(string msg)
        {
            if (msg.Length > 0)
            {
                char c = msg[0];
            }
            return (1);
        }

        /// <summary>
        /// Accepts only the exact text ": Init called." (ordinal-sensitive comparison, no extra
        /// characters) and then resets the panel state; any other 'I' line returns 0.
        /// </summary>
        private int InitMsgProc(string msg)
        {
            int msgProcessed = 0;

            if (msg.CompareTo(": Init called.") == 0)
            {
                msgProcessed = 1;
                Reset();
            }
            return (msgProcessed);
        }

        /// <summary>
        /// Chooses the key map from the identification line: 'V' when it contains "31615-03",
        /// otherwise 'P'. Any ID line therefore overwrites the current panel letter.
        /// </summary>
        private int IDMsgProc(string msg)
        {
            string idstr = "31615-03";
            if (msg.Contains(idstr))
            {
                SetPanelMap('V');
                return (1);
            }
            SetPanelMap('P');
            return (0);
        }
        /// <summary>
        /// Can be called at any time; it does nothing if the port is already closed.
        /// </summary>
        public void CloseComPort()
        {
            if ((ComPort != null) &&
                (ComPort.IsOpen))
            {
                ComPort.Close();
            }
        }
        /// <summary>
        /// Closes any open port first, so it can be called again to switch ports. The settings are
        /// 115200 baud, 8 data bits, no parity, one stop bit and no handshake. Open throws if the
        /// port name does not exist or is in use.
        /// </summary>
        public void SetupSerialPort(string portname)
        {
            CloseComPort();

            ComPort.PortName = portname;
            ComPort.BaudRate = 115200;
            ComPort.Parity = Parity.None;
            ComPort.DataBits = 8;
            ComPort.StopBits = StopBits.One;
            ComPort.Handshake = Handshake.None;
            // CR as the line terminator matches the CR framing in WriteCommandLine and decides
            // where ReadLine splits incoming lines.
            ComPort.NewLine = "\r";
            // Both timeouts are 500 ms, so a silent panel makes ReadLine throw rather than block
            // forever.
            ComPort.ReadTimeout = 500;
            ComPort.WriteTimeout = 500;
            ComPort.Open();
        }

        /// <summary>
        /// Only the port is released here; the static state and the named event remain.
        /// </summary>
        public void Shutdown()
        {
            CloseComPort();
        }
    }
}
