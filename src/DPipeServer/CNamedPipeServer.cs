namespace DPipeServer
{
    using System.IO;
    using System.IO.Pipes;
    using System.Threading;

    /// <summary>
    /// Serves a named pipe on a background thread, one client at a time. Each line a client sends
    /// is handed to the command processor and its answer is written back as one line.
    /// </summary>
    public class CNamedPipeServer
    {
        private readonly CCommandProc CmdProc;
        private volatile bool Running = false;
        private NamedPipeServerStream Pipe;

        public CNamedPipeServer(CCommandProc cmdProc)
        {
            CmdProc = cmdProc;
        }

        public void Start(string pipePath)
        {
            // The pipe name is the last part of a path like \\.\pipe\FrontPanel.
            string name = pipePath.Substring(pipePath.LastIndexOf('\\') + 1);
            Running = true;
            Thread serverThread = new Thread(delegate() { Serve(name); });
            serverThread.IsBackground = true;
            serverThread.Start();
        }

        private void Serve(string name)
        {
            try
            {
                using (Pipe = new NamedPipeServerStream(name, PipeDirection.InOut))
                {
                    while (Running)
                    {
                        Pipe.WaitForConnection();
                        try
                        {
                            StreamReader reader = new StreamReader(Pipe);
                            StreamWriter writer = new StreamWriter(Pipe);
                            string cmd;
                            while (Running && ((cmd = reader.ReadLine()) != null))
                            {
                                writer.WriteLine(CmdProc.ProcessCommand(cmd));
                                writer.Flush();
                            }
                        }
                        catch (IOException)
                        {
                            // The client went away.
                        }
                        catch (System.InvalidOperationException)
                        {
                            // The serial port is closed, so the command could not be sent. The
                            // client is dropped without an answer.
                        }
                        // Ready for the next client.
                        Pipe.Disconnect();
                    }
                }
            }
            catch (System.ObjectDisposedException)
            {
                // Shutdown closed the pipe.
            }
        }

        /// <summary>
        /// Stops serving without waiting, also while no client is connected.
        /// </summary>
        public void Shutdown()
        {
            Running = false;
            NamedPipeServerStream pipe = Pipe;
            if (pipe != null)
            {
                pipe.Dispose();
            }
        }
    }
}
