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
        private Thread ServerThread;

        public CNamedPipeServer(CCommandProc cmdProc)
        {
            CmdProc = cmdProc;
        }

        public void Start(string pipePath)
        {
            // The pipe name is the last part of a path like \\.\pipe\FrontPanel.
            string name = pipePath.Substring(pipePath.LastIndexOf('\\') + 1);
            Running = true;
            ServerThread = new Thread(delegate() { Serve(name); });
            ServerThread.IsBackground = true;
            ServerThread.Start();
        }

        private void Serve(string name)
        {
            while (Running)
            {
                try
                {
                    using (Pipe = new NamedPipeServerStream(name, PipeDirection.InOut))
                    {
                        Pipe.WaitForConnection();
                        StreamReader reader = new StreamReader(Pipe);
                        StreamWriter writer = new StreamWriter(Pipe);
                        string cmd;
                        while (Running && ((cmd = reader.ReadLine()) != null))
                        {
                            writer.WriteLine(CmdProc.ProcessCommand(cmd));
                            writer.Flush();
                        }
                    }
                }
                catch (IOException)
                {
                    // The client went away; wait for the next one.
                }
                catch (System.ObjectDisposedException)
                {
                    // Shutdown closed the pipe.
                }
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
