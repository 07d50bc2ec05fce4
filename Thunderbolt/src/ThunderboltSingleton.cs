/*
 * Keeps one main instance per Windows session and lets other instances talk to it. The first
 * process to take the session mutex becomes main and starts a named pipe server. Later processes
 * fail to take the mutex and, when asked, connect as pipe clients and send one line. The server
 * reads lines until the client disconnects: it raises AnotherAppInstanceEvent for NotifyUser and
 * passes ToastAction lines to ToastManager.OnActivated. It then replaces itself with a fresh
 * server instance, so it keeps listening for the life of the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using Thunderbolt.Model;

namespace Thunderbolt
{
    public class ThunderboltSingleton
    {

        /// <summary>
        /// Not owned when created; ownership comes only from Acquire. HaveAppMutex tracks ownership
        /// so that Release only releases a mutex this process holds, and ownership belongs to the
        /// thread that acquired it.
        /// </summary>
        private Mutex tbtProcessMutex = new System.Threading.Mutex(false, MutexName());
        internal bool HaveAppMutex { get; set; }

        public event AnotherAppInstanceHandler AnotherAppInstanceEvent;
        private const String ProcessMessage = "NotifyUser";

        /// <summary>
        /// A zero timeout makes the check immediate. An exception while acquiring the mutex or
        /// starting the server falls through to the secondary path.
        /// </summary>
        public bool IsMainTbtProcess(bool notifyOtherProccess)
        {
            try
            {
                if (Acquire(0))
                {
                    StartNamedPipeServer();
                    return true;
                }
            }
            catch
            { }
            if (notifyOtherProccess)
            {
                SendMsgToMainTbtProcess(ProcessMessage);
            }
            return false;
        }

        public bool Acquire(int timeout = 0)
        {
            bool acquired;
            try
            {
                acquired = tbtProcessMutex.WaitOne(timeout, false);
            }
            catch (AbandonedMutexException)
            {
                // The previous owner ended without releasing the mutex; ownership is still granted.
                acquired = true;
            }
            if (acquired)
            {
                HaveAppMutex = true;
                return true;
            }
            return false;
        }

        public void Release()
        {
            if (HaveAppMutex)
            {
                tbtProcessMutex.ReleaseMutex();
                HaveAppMutex = false;
            }
        }

        /// <summary>
        /// The session id is appended, so processes in session 1 and session 2 get different pipe
        /// and mutex names, giving one main instance per session.
        /// </summary>
        private static string pipeName()
        {
            const string NAMED_PIPE_SERVER_NAME = "IntelTBTNamedPipeServer";
            String session = Process.GetCurrentProcess().SessionId.ToString();
            return NAMED_PIPE_SERVER_NAME + session;
        }

        private static string MutexName()
        {
            return pipeName() + "Mutex";
        }

        private NamedPipeServerStream CreatePipeServer()
        {
            PipeSecurity ps = new PipeSecurity();
            // Allow only the current user access to the pipe.
            SecurityIdentifier sid;
            using (var identity = WindowsIdentity.GetCurrent())
            {
                sid = identity.User;
            }
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.FullControl, AccessControlType.Allow));
            // Up to 10 server instances, message mode, asynchronous so BeginWaitForConnection
            // works, 512-byte buffers, and the current-user-only access rule above.
            return new NamedPipeServerStream(pipeName(), PipeDirection.InOut, 10, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 512, 512, ps);
        }

        private void StartNamedPipeServer()
        {
            try
            {
                var pipeServer = CreatePipeServer();
                pipeServer.BeginWaitForConnection(connectionCallback, pipeServer);
            }
            catch (Exception e)
            {
                EtwLogger.Log.ErrorTrace("Named pipe server error: " + e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so subscribers to AnotherAppInstanceEvent must move to the
        /// UI thread themselves, as App does. ReadLine returns null once the client closes its end,
        /// which ends the loop. The instance is then closed and a new one begins waiting, even
        /// after a connection that sent nothing or whose read failed.
        /// </summary>
        void connectionCallback(IAsyncResult ar)
        {
            try
            {
                NamedPipeServerStream pipeServer = (ar.AsyncState as NamedPipeServerStream);
                pipeServer.EndWaitForConnection(ar);

                if (pipeServer.IsConnected)
                {
                    var sr = new StreamReader(pipeServer);
                    string message;

                    while ((message = sr.ReadLine()) != null)
                    {
                        if (message.Equals(ProcessMessage))
                        {
                            EtwLogger.Log.DebugTrace("Got Notify User message from other process");
                            if (AnotherAppInstanceEvent != null)
                                AnotherAppInstanceEvent();
                        }
                        else if (message.Contains("ToastAction"))
                        {
                            ToastManager.OnActivated(message);
                        }
                        else
                        {
                            EtwLogger.Log.DebugTrace("Got unfamiliar message from other process using named pipe: " + message);
                        }
                    }
                }
                pipeServer.Close();
                pipeServer = CreatePipeServer();
                pipeServer.BeginWaitForConnection(connectionCallback, pipeServer);
            }
            catch (Exception e)
            {
                EtwLogger.Log.ErrorTrace("Named pipe server error on connection callback: " + e.Message, e.StackTrace);
                (ar.AsyncState as NamedPipeServerStream)?.Close();
                StartNamedPipeServer();
            }
        }

        /// <summary>
        /// Connect waits at most five seconds for a server instance; a timeout is logged like
        /// other errors.
        /// Disposing the writer closes the pipe, which ends the server's read loop for this client.
        /// Errors are logged, not thrown.
        /// </summary>
        internal void SendMsgToMainTbtProcess(string message = ProcessMessage)
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(pipeName()))
                {
                    pipeClient.Connect(5000);

                    using (var sw = new StreamWriter(pipeClient))
                    {
                        sw.WriteLine(message);
                        sw.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                EtwLogger.Log.ErrorTrace("Error while tring to connect the main process: " + e.Message, e.StackTrace);
            }
        }

    }

}
