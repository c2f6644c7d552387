// Replacement for the uBox report server: stores each uploaded file as <folder>/<data_id>/<file_name>
// and prints when a report is complete (status=1). Usage: UploadServer <port> <folder>
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UploadServer
{
    public class UploadServer
    {
        readonly HttpListener m_Listener = new HttpListener();
        readonly string m_Folder;

        // Raised with the data_id and file count when a report is complete.
        public event Action<string, int> ReportCompleted;

        public UploadServer(int port, string folder)
        {
            m_Folder = folder;
            m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            m_Listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Handle(context.Request);
                context.Request.InputStream.CopyTo(Stream.Null);
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }

        void Handle(HttpListenerRequest request)
        {
            string dataID = request.QueryString["data_id"];
            string fileName = request.QueryString["file_name"];
            if (request.HttpMethod != "POST" || string.IsNullOrEmpty(dataID))
                return;
            string reportFolder = Path.Combine(m_Folder, Path.GetFileName(dataID));
            if (!string.IsNullOrEmpty(fileName))
            {
                Directory.CreateDirectory(reportFolder);
                using (FileStream file = File.Create(Path.Combine(reportFolder, Path.GetFileName(fileName))))
                {
                    request.InputStream.CopyTo(file);
                }
            }
            else if (request.QueryString["status"] == "1")
            {
                int count = Directory.Exists(reportFolder) ? Directory.GetFiles(reportFolder).Length : 0;
                Console.WriteLine("report {0} is complete: {1} files", dataID, count);
                if (ReportCompleted != null)
                    ReportCompleted(dataID, count);
            }
        }

        public static void Main(string[] args)
        {
            UploadServer server = new UploadServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("listening on http://127.0.0.1:{0}/upload, storing reports in {1}", args[0], Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
