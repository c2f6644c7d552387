using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The SDK keeps its state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Braririx.test.autotest.Tests
{
    // A test's own persistent-data folder and platform, a report server on a free port, and the frames to run.
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// A GUID gives each session a folder of its own.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ubox-tests", Guid.NewGuid().ToString("N"));
        public readonly int Port;
        readonly UploadServer.UploadServer m_Server;
        readonly ManualResetEvent m_Completed = new ManualResetEvent(false);
        string m_CompletedID;

        public Session(string platform = "Android")
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
            // Set before the server starts and before the SDK runs, so every test records into its
            // own data folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Folder, "data"));
            Port = FreePort();
            m_Server = new UploadServer.UploadServer(Port, Path.Combine(Folder, "server"));
            // This runs on the server thread. The id is stored before Set, so UploadedReport reads
            // it after WaitOne.
            m_Server.ReportCompleted += (id, count) => { m_CompletedID = id; m_Completed.Set(); };
            m_Server.Start();
        }

        // A port on this machine that nothing listens on.
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. The probe is stopped to free it again,
            // though another process could still take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Player.RunFrame();
        }

        // Plays frames until no behaviour is left (uBox destroys itself when idle).
        public void FramesUntilIdle()
        {
            // A 30 s limit fails the test instead of hanging.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Length > 0)
            {
                Assert.True(DateTime.Now < end, "uBox did not go idle");
                Player.RunFrame();
                Thread.Sleep(5);
            }
        }

        // Plays frames until the upload is done; returns the folder the server stored the complete report in.
        public string UploadedReport()
        {
            FramesUntilIdle();
            // Waits up to 10 s for the status=1 request.
            Assert.True(m_Completed.WaitOne(10000), "the report was not completed");
            return Path.Combine(Folder, "server", m_CompletedID);
        }

        public string Read(string report, string file)
        {
            return File.ReadAllText(Path.Combine(report, file));
        }

        // Leaves no object behind for the next test.
        public void Dispose()
        {
            FramesUntilIdle();
            foreach (UnityEngine.Object obj in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object)))
                UnityEngine.Object.Destroy(obj);
            // One more frame, so the Destroy calls take effect before the server stops.
            Player.RunFrame();
            m_Server.Stop();
        }
    }
}
