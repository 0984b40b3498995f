/*
 * Holds the standard key message numbers, the two client classes, the broadcast handle, and one
 * static field for each private message that the program and its client programs exchange. The
 * private fields stay at zero until RegisterPrivateMessages gives them their numbers, so it must
 * run before any code compares or posts them; the tests touch Ui.Form first for this reason.
 * PostMessage and RegisterWindowMessage come from user32.
 */
using System;
using System.Runtime.InteropServices;

namespace ScanKeys
{
    /// <summary>
    /// Window message numbers and the user32 calls used to talk to client programs.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Standard Win32 key messages. The tests expect the program to post them to the connected
        /// client with a key code in wParam.
        /// </summary>
        public const uint WM_KEYDOWN = 0x0100;
        public const uint WM_KEYUP = 0x0101;
        public const uint WM_CHAR = 0x0102;

        // Client classes, passed by a client as lParam of SWI_CONNECT
        public const int CLASS_CURRENT = 0;
        /// <summary>
        /// The tests expect a staged client to show in the label with an ":S" after its handle, and
        /// a current client with two spaces.
        /// </summary>
        public const int CLASS_STAGED = 1;

        /// <summary>
        /// The Win32 broadcast handle. A post to it goes to every top-level window, which is how
        /// connect, ident, panel id and key notices reach all clients.
        /// </summary>
        public static readonly IntPtr HWND_BROADCAST = (IntPtr)0xffff;

        // Private messages shared with the client programs, set by RegisterPrivateMessages
        public static uint SWI_IDENT;
        /// <summary>
        /// These fields are static and not readonly because RegisterPrivateMessages assigns them at
        /// run time; until then each is zero, so any two of them compare equal.
        /// </summary>
        public static uint SWI_CONNECT;
        public static uint SWI_COMPORT;
        public static uint SWI_DISCONNECT;
        public static uint SWI_SHUTDOWN;
        public static uint SWI_BEEPER;
        public static uint SWI_BEEP;
        public static uint SWI_TEST_HARDWARE;
        public static uint SWI_HARDWARE_OK;
        public static uint SWI_PANELID;
        public static uint SWI_PANELVMC;
        public static uint SWI_PANELRX;
        public static uint SWI_SETLEDS;
        public static uint SWI_GETLEDS;
        public static uint SWI_LEDSTATE;
        public static uint SWI_SETDIGITALOUT;
        public static uint SWI_GETDIGITALIN;
        public static uint SWI_GETDIGITALOUT;
        public static uint SWI_KEYDOWN;
        public static uint SWI_KEYUP;
        public static uint SWI_CURRENTCONNECT;
        public static uint SWI_DEMOBOX;
        public static uint SWI_PANELXYZTMC;
        public static uint SWI_PANELEURO2OP;
        public static uint SWI_PANELTC2;

        /// <summary>
        /// PostMessage queues the message and returns without waiting for the target window to
        /// handle it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// RegisterWindowMessage returns the same number for the same string in every process of
        /// the session, in the range 0xC000 to 0xFFFF.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint RegisterWindowMessage(string lpString);

        //
        // Each message is registered under its own name, so a client program that registers
        // the same name gets the same number.
        //
        public static void RegisterPrivateMessages()
        {
            // Calling this again does no harm: each name keeps the number it got the first time.
            SWI_IDENT = RegisterWindowMessage("SWI_IDENT");
            SWI_CONNECT = RegisterWindowMessage("SWI_CONNECT");
            SWI_COMPORT = RegisterWindowMessage("SWI_COMPORT");
            SWI_DISCONNECT = RegisterWindowMessage("SWI_DISCONNECT");
            SWI_SHUTDOWN = RegisterWindowMessage("SWI_SHUTDOWN");
            SWI_BEEPER = RegisterWindowMessage("SWI_BEEPER");
            SWI_BEEP = RegisterWindowMessage("SWI_BEEP");
            SWI_TEST_HARDWARE = RegisterWindowMessage("SWI_TEST_HARDWARE");
            SWI_HARDWARE_OK = RegisterWindowMessage("SWI_HARDWARE_OK");
            SWI_PANELID = RegisterWindowMessage("SWI_PANELID");
            SWI_PANELVMC = RegisterWindowMessage("SWI_PANELVMC");
            SWI_PANELRX = RegisterWindowMessage("SWI_PANELRX");
            SWI_SETLEDS = RegisterWindowMessage("SWI_SETLEDS");
            SWI_GETLEDS = RegisterWindowMessage("SWI_GETLEDS");
            SWI_LEDSTATE = RegisterWindowMessage("SWI_LEDSTATE");
            SWI_SETDIGITALOUT = RegisterWindowMessage("SWI_SETDIGITALOUT");
            SWI_GETDIGITALIN = RegisterWindowMessage("SWI_GETDIGITALIN");
            SWI_GETDIGITALOUT = RegisterWindowMessage("SWI_GETDIGITALOUT");
            SWI_KEYDOWN = RegisterWindowMessage("SWI_KEYDOWN");
            SWI_KEYUP = RegisterWindowMessage("SWI_KEYUP");
            SWI_CURRENTCONNECT = RegisterWindowMessage("SWI_CURRENTCONNECT");
            SWI_DEMOBOX = RegisterWindowMessage("SWI_DEMOBOX");
            SWI_PANELXYZTMC = RegisterWindowMessage("SWI_PANELXYZTMC");
            SWI_PANELEURO2OP = RegisterWindowMessage("SWI_PANELEURO2OP");
            SWI_PANELTC2 = RegisterWindowMessage("SWI_PANELTC2");
        }
    }
}
