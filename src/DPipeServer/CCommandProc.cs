namespace DPipeServer
{
    using ScanKeys;

    /// <summary>
    /// Carries out a command line that came in on the pipe.
    /// </summary>
    public class CCommandProc
    {
        /// <summary>
        /// Sends the command to the panel and processes it as the command box does. The answer is
        /// the number that ProcessPanelMessages returned.
        /// </summary>
        public string ProcessCommand(string cmd)
        {
            KeyScannerUI.FrontPanel.WriteCommandLine(cmd);
            return KeyScannerUI.FrontPanel.ProcessPanelMessages(cmd).ToString();
        }
    }
}
