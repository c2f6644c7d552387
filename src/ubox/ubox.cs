/*
 * Collects Android performance data for a Unity profiling tool and uploads recorded report files.
 * AndroidOSData reaches Android's Process, Debug, Debug$MemoryInfo and TrafficStats classes
 * through JNI. Its Init caches global class references and method IDs, so each later query is a
 * single call; it also reads /proc stat files to derive CPU usage. AndroidPerf wraps it and
 * appends per-frame network byte deltas to a tab file. HttpClient uploads files on a background
 * thread using the shared status object on uBox, which HttpClientProgress polls each frame to draw
 * progress. uBoxInterface forwards start, stop and upload requests to uBox.Instance, and
 * NetworkDetail buffers network messages and flushes them to numbered files.
 */
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;
using System.Diagnostics;
using UnityEngine;
using System.Text;
using System.Net.NetworkInformation;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using Debug = UnityEngine.Debug;


namespace Braririx.test.autotest
{
    /// <summary>
    /// Init must run before any query; each query returns 0 (or leaves its out values at 0) when
    /// its class or method lookup failed. Uninit releases the global references that Init created.
    /// </summary>
    internal class AndroidOSData
    {
        /// <summary>
        /// Empty argument array reused for every JNI call that takes no arguments.
        /// </summary>
        private jvalue[] NullParam = new jvalue[0];
        /// <summary>
        /// One-slot argument buffer overwritten by GetMemoryData and the per-uid TrafficStats
        /// queries before each call.
        /// </summary>
        private jvalue[] Param1 = new jvalue[1];
        /// <summary>
        /// Class handles and the MemoryInfo object are global references; method IDs are not
        /// references and need no release.
        /// </summary>
        IntPtr m_ProcessClass = IntPtr.Zero;
        IntPtr m_myPid = IntPtr.Zero;
        IntPtr m_myUid = IntPtr.Zero;
        IntPtr m_DebugClass = IntPtr.Zero;
        IntPtr m_getNativeHeapSize = IntPtr.Zero;
        IntPtr m_getNativeHeapAllocatedSize = IntPtr.Zero;
        IntPtr m_getThreadCpuTimeNanos = IntPtr.Zero;
        IntPtr m_getPss = IntPtr.Zero;
        IntPtr m_getMemoryInfo = IntPtr.Zero;
        IntPtr m_MemInfoClass = IntPtr.Zero;
        IntPtr m_MemInfoObj = IntPtr.Zero;
        IntPtr m_getTotalPrivateDirty = IntPtr.Zero;
        IntPtr m_getTotalPss = IntPtr.Zero;
        IntPtr m_TrafficStatsClass = IntPtr.Zero;
        IntPtr m_getUidRxBytes = IntPtr.Zero;
        IntPtr m_getUidTxBytes = IntPtr.Zero;
        IntPtr m_getTotalRxBytes = IntPtr.Zero;
        IntPtr m_getTotalTxBytes = IntPtr.Zero;

        /// <summary>
        /// AndroidJNI.FindClass returns a local reference, which is only valid in the current JNI
        /// frame, so it is promoted to a global reference before being cached; a missing class
        /// yields IntPtr.Zero.
        /// </summary>
        private IntPtr FindClass(string name)
        {
            IntPtr clazz = AndroidJNI.FindClass(name);
            if (clazz != IntPtr.Zero)
                clazz = AndroidJNI.NewGlobalRef(clazz);
            return clazz;
        }
        private IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig)
        {
            return AndroidJNI.GetStaticMethodID(clazz, name, sig);
        }
        public void Init()
        {
            // Attaches the calling thread to the Java VM so the JNI lookups below can run on it.
            AndroidJNI.AttachCurrentThread ();
            m_ProcessClass = FindClass ("android/os/Process");
            if (m_ProcessClass != IntPtr.Zero) {
                // JNI signature "()I" means no arguments and an int result; "()J" below means a
                // long result.
                m_myPid = GetStaticMethodID (m_ProcessClass, "myPid", "()I");
                m_myUid = GetStaticMethodID (m_ProcessClass, "myUid", "()I");
            }
            m_DebugClass = FindClass ("android/os/Debug");
            if (m_DebugClass != IntPtr.Zero) {
                m_getNativeHeapSize = GetStaticMethodID (m_DebugClass, "getNativeHeapSize", "()J");
                m_getNativeHeapAllocatedSize = GetStaticMethodID (m_DebugClass, "getNativeHeapAllocatedSize", "()J");
                m_getThreadCpuTimeNanos = GetStaticMethodID (m_DebugClass, "threadCpuTimeNanos", "()J");
                // getMemoryInfo takes a MemoryInfo object and fills it in place, returning void.
                m_getMemoryInfo = GetStaticMethodID (m_DebugClass, "getMemoryInfo", "(Landroid/os/Debug$MemoryInfo;)V");
            }
            m_MemInfoClass = FindClass ("android/os/Debug$MemoryInfo");
            if (m_MemInfoClass != IntPtr.Zero) {
                // "<init>" with "()V" is the no-argument constructor; a single MemoryInfo instance
                // is created here and refilled on each GetMemoryData call.
                IntPtr ctor = AndroidJNI.GetMethodID (m_MemInfoClass, "<init>", "()V");
                if (ctor != IntPtr.Zero) {
                    m_MemInfoObj = AndroidJNI.NewObject (m_MemInfoClass, ctor, NullParam);
                    if (m_MemInfoObj != IntPtr.Zero)
                        m_MemInfoObj = AndroidJNI.NewGlobalRef (m_MemInfoObj);
                }
                // These are instance methods of MemoryInfo, so they are looked up with GetMethodID
                // rather than GetStaticMethodID.
                m_getTotalPrivateDirty = AndroidJNI.GetMethodID (m_MemInfoClass, "getTotalPrivateDirty", "()I");
                m_getTotalPss = AndroidJNI.GetMethodID (m_MemInfoClass, "getTotalPss", "()I");
            }
            m_TrafficStatsClass = FindClass ("android/net/TrafficStats");
            if (m_TrafficStatsClass != IntPtr.Zero) {
                // "(I)J" takes a uid and returns a byte count as a long.
                m_getUidRxBytes = GetStaticMethodID (m_TrafficStatsClass, "getUidRxBytes", "(I)J");
                m_getUidTxBytes = GetStaticMethodID (m_TrafficStatsClass, "getUidTxBytes", "(I)J");
                m_getTotalRxBytes = GetStaticMethodID (m_TrafficStatsClass, "getTotalRxBytes", "()J");
                m_getTotalTxBytes = GetStaticMethodID (m_TrafficStatsClass, "getTotalTxBytes", "()J");
            }
        }
        /// <summary>
        /// Each reference is zeroed after deletion so the query methods' guards return 0 instead of
        /// calling through a released handle. The method IDs are left as they are; the zeroed class
        /// fields are enough to stop their use.
        /// </summary>
        public void Uninit()
        {
            if (m_ProcessClass != IntPtr.Zero) {
                AndroidJNI.DeleteGlobalRef (m_ProcessClass);
                m_ProcessClass = IntPtr.Zero;
            }
            if (m_DebugClass != IntPtr.Zero) {
                AndroidJNI.DeleteGlobalRef (m_DebugClass);
                m_DebugClass = IntPtr.Zero;
            }
            if (m_MemInfoObj != IntPtr.Zero) {
                AndroidJNI.DeleteGlobalRef (m_MemInfoObj);
                m_MemInfoObj = IntPtr.Zero;
            }
            if (m_MemInfoClass != IntPtr.Zero) {
                AndroidJNI.DeleteGlobalRef (m_MemInfoClass);
                m_MemInfoClass = IntPtr.Zero;
            }
            if (m_TrafficStatsClass != IntPtr.Zero) {
                AndroidJNI.DeleteGlobalRef (m_TrafficStatsClass);
                m_TrafficStatsClass = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Returns the Android process id, or 0 when Process or myPid was not found.
        /// </summary>
        public int GetPid()
        {
            if (m_ProcessClass == IntPtr.Zero || m_myPid == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticIntMethod (m_ProcessClass, m_myPid, NullParam);
        }
        public int GetUid()
        {
            if (m_ProcessClass == IntPtr.Zero || m_myUid == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticIntMethod (m_ProcessClass, m_myUid, NullParam);
        }
        public long GetNativeHeapSize()
        {
            if (m_DebugClass == IntPtr.Zero || m_getNativeHeapSize == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticLongMethod (m_DebugClass, m_getNativeHeapSize, NullParam);
        }
        public long GetNativeHeapAllocatedSize()
        {
            if (m_DebugClass == IntPtr.Zero || m_getNativeHeapSize == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticLongMethod (m_DebugClass, m_getNativeHeapAllocatedSize, NullParam);
        }
        public long GetThreadCpuTimeNanos()
        {
            if (m_DebugClass == IntPtr.Zero || m_getNativeHeapSize == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticLongMethod (m_DebugClass, m_getThreadCpuTimeNanos, NullParam);
        }
        public long GetPss()
        {
            if (m_DebugClass == IntPtr.Zero || m_getPss == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticLongMethod (m_DebugClass, m_getPss, NullParam);
        }
        /// <summary>
        /// Both outputs start at 0 and stay 0 unless all five handles exist. Otherwise
        /// Debug.getMemoryInfo refills the cached object, and the two totals are read from it, both
        /// in kilobytes under the Android API.
        /// </summary>
        public void GetMemoryData(out int pss, out int uss)
        {
            pss = 0;
            uss = 0;
            if (m_DebugClass == IntPtr.Zero || m_MemInfoObj == IntPtr.Zero || m_getTotalPrivateDirty == IntPtr.Zero || m_getMemoryInfo == IntPtr.Zero || m_getTotalPss == IntPtr.Zero) return;
            // The jvalue field l carries an object reference argument.
            Param1[0].l = m_MemInfoObj;
            AndroidJNI.CallStaticVoidMethod (m_DebugClass, m_getMemoryInfo, Param1);
            pss = AndroidJNI.CallIntMethod (m_MemInfoObj, m_getTotalPss, NullParam);
            uss = AndroidJNI.CallIntMethod (m_MemInfoObj, m_getTotalPrivateDirty, NullParam);
        }
        /// <summary>
        /// Returns bytes received by the given uid since boot, as reported by TrafficStats.
        /// </summary>
        public long GetUidRxBytes(int uid)
        {
            if (m_TrafficStatsClass == IntPtr.Zero || m_getUidRxBytes == IntPtr.Zero)
                return 0;
            // The uid goes into the int field i of the shared argument slot.
            Param1[0].i = uid;
            return AndroidJNI.CallStaticLongMethod (m_TrafficStatsClass, m_getUidRxBytes, Param1);
        }
        public long GetUidTxBytes(int uid)
        {
            if (m_TrafficStatsClass == IntPtr.Zero || m_getUidTxBytes == IntPtr.Zero)
                return 0;
            Param1[0].i = uid;
            return AndroidJNI.CallStaticLongMethod (m_TrafficStatsClass, m_getUidTxBytes, Param1);
        }
        public long GetTotalRxBytes()
        {
            if (m_TrafficStatsClass == IntPtr.Zero || m_getTotalRxBytes == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticLongMethod (m_TrafficStatsClass, m_getTotalRxBytes, NullParam);
        }
        public long GetTotalTxBytes()
        {
            if (m_TrafficStatsClass == IntPtr.Zero || m_getTotalTxBytes == IntPtr.Zero)
                return 0;
            return AndroidJNI.CallStaticLongMethod (m_TrafficStatsClass, m_getTotalTxBytes, NullParam);
        }
        /// <summary>
        /// Samples from the previous GetProcessCpuUsage call; both start at 0, so the first call
        /// measures against zero and covers all time counted since boot.
        /// </summary>
        private long m_lastTotalCpuTime;
        private long m_lastProcessCpuTime;
        /// <summary>
        /// Returns the share of all CPU time spent by the process since the previous call, as a
        /// percentage. Example: if the total advanced by 1000 ticks and the process by 50, the
        /// result is 50 * 100 / 1000 = 5. Both samples are then stored for the next call.
        /// </summary>
        public float GetProcessCpuUsage(int pid)
        {
            long totalCpuTime = this.GetCpuTotalTime();
            long processCpuTime = this.GetProcessCpuTime(pid);
            float ret = (processCpuTime - m_lastProcessCpuTime) * 100f / (totalCpuTime - m_lastTotalCpuTime);

            m_lastTotalCpuTime = totalCpuTime;
            m_lastProcessCpuTime = processCpuTime;

            return ret;
        }
        /// <summary>
        /// Reads /proc/stat up to the aggregate "cpu" line and sums every numeric field after the
        /// label, such as user, nice, system and idle ticks. Example: "cpu 100 0 50 800" gives 950.
        /// Fields that fail to parse count as 0, and a read error returns whatever was summed,
        /// usually 0.
        /// </summary>
        private long GetCpuTotalTime()
        {
            string cpuInfoFile = "/proc/stat";
            long cpuTotalTime = 0;
            string[] cpuInfos = null;
            try
            {
                using (StreamReader cpuSR = new StreamReader(cpuInfoFile, Encoding.Default))
                {
                    string cpuInfoLine = null;
                    while ((cpuInfoLine = cpuSR.ReadLine()) != null)
                    {
                        cpuInfos = cpuInfoLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only the exact token "cpu" matches; per-core lines start with "cpu0",
                        // "cpu1" and so on.
                        if (cpuInfos[0] == "cpu")
                            break;
                    }
                }

                for (int i = 1; i < cpuInfos.Length; ++i)
                {
                    long curTime = 0;
                    try
                    {
                        curTime = long.Parse(cpuInfos[i]);
                    }
                    catch
                    {
                        curTime = 0;
                    }
                    cpuTotalTime += curTime;
                }
            }
            catch { }

            return cpuTotalTime;
        }
        /// <summary>
        /// Sums tokens 13 to 16 of the first line of /proc/&lt;pid&gt;/stat, which hold the
        /// process's utime, stime, cutime and cstime in clock ticks. Any read or parse failure
        /// returns the partial sum reached so far.
        /// </summary>
        private long GetProcessCpuTime(int pid)
        {
            string cpuInfoFile = string.Format("/proc/{0}/stat", pid);
            long pCpuTime = 0;
            string[] cpuInfos = null;
            try
            {
                using (StreamReader cpuSR = new StreamReader(cpuInfoFile, Encoding.Default))
                {
                    cpuInfos = cpuSR.ReadLine().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
                pCpuTime += long.Parse(cpuInfos[13]);
                pCpuTime += long.Parse(cpuInfos[14]);
                pCpuTime += long.Parse(cpuInfos[15]);
                pCpuTime += long.Parse(cpuInfos[16]);
            }
            catch { }
            return pCpuTime;
        }
    }

    /// <summary>
    /// Records per-frame network traffic to a file: Init opens it and takes baseline counters, each
    /// Record writes the deltas since the previous call, and Uninit closes it.
    /// </summary>
    internal class AndroidPerf
    {
        AndroidOSData osData;
        string m_path ;
        int pid;
        int uid;
        long lastRecv = 0;
        long lastSend = 0;
        long lastTrecv = 0;
        long lastTsend = 0;
        private StreamWriter m_sw = null;

        /// <summary>
        /// Any failure is swallowed; if the writer was not created, Record does nothing. Baselines
        /// are taken here, so the first Record reports traffic since Init.
        /// </summary>
        public void Init(string path)
        {
            try
            {
                osData = new AndroidOSData();
                osData.Init();
                // StreamWriter with a path overwrites any existing "_androidperf.tab" in the given
                // directory.
                m_path = Path.Combine(path, "_androidperf.tab");
                pid = osData.GetPid();
                uid = osData.GetUid();
                lastRecv = osData.GetUidRxBytes(uid);
                lastSend = osData.GetUidTxBytes(uid);
                lastTrecv = osData.GetTotalRxBytes();
                lastTsend = osData.GetTotalTxBytes();

                m_sw = new StreamWriter(m_path);
                // Header line written before any data rows.
                m_sw.WriteLine("values");
            }
            catch
            {

            }
        }
        /// <summary>
        /// Flushes and closes the writer, then releases the JNI references; if Init never ran, the
        /// null osData throws and is swallowed by the catch.
        /// </summary>
        public void Uninit()
        {
            try
            {
                if (m_sw != null)
                {
                    m_sw.Flush();
                    m_sw.Close();
                    m_sw = null;
                }
                osData.Uninit();
            }
            catch
            {

            }
        }
        public void Record(int frame)
        {
            if (osData == null || m_path == null || m_sw == null) return;
            try
            {
                long recv = osData.GetUidRxBytes(uid);
                long send = osData.GetUidTxBytes(uid);
                long trecv = osData.GetTotalRxBytes();
                long tsend = osData.GetTotalTxBytes();
                m_sw.WriteLine(string.Format("{0:0}@@{1:0.##}@@{2:0.##}@@{3:0.##}@@{4:0.##}", frame, (recv - lastRecv) / 1024f, (send - lastSend) / 1024f, (trecv - lastTrecv) / 1024f, (tsend - lastTsend) / 1024f));
                lastRecv = recv;
                lastSend = send;
                lastTrecv = trecv;
                lastTsend = tsend;
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// Upload status shared between the upload worker thread, which advances m_upfileIndex and sets
    /// m_finish, and the UI, which reads FinishCount, FileCount and Finish. m_upfileIndex counts
    /// completed files and is also the index of the next file to send.
    /// </summary>
    public class HttpClientStat
    {
        internal string m_uri;
        internal System.Collections.Specialized.NameValueCollection m_queryString;
        internal int m_upfileIndex;
        internal string[] m_files;
        internal bool m_finish;
        internal System.Threading.Thread m_Thread;
        public bool compress;
        internal WebClient m_webclient = new WebClient();
        public bool m_Uploading = false;
        /// <summary>
        /// Becomes true when the worker loop ends, whether every file was sent or three attempts in
        /// a row failed.
        /// </summary>
        public bool Finish
        {
            get { return m_finish; }
        }
        /// <summary>
        /// Requires m_files to be set before it is read.
        /// </summary>
        public int FileCount
        {
            get { return m_files.Length; }
        }
        public int FinishCount
        {
            get { return m_upfileIndex; }
        }
        /// <summary>
        /// Blocks the caller until the worker thread ends, then drops it; later calls do nothing.
        /// </summary>
        public void Close()
        {
            if (m_Thread != null)
            {
                m_Thread.Join();
                m_Thread = null;
            }
        }
    }

    public class HttpClient
    {
        /// <summary>
        /// Marks the shared uBox.m_UploadStat as uploading and starts UploadFiles_Ex on a new
        /// thread with it. The thread is stored on the status, and that same object is returned.
        /// The worker takes the URI, query string and file list from that status object.
        /// </summary>
        public static HttpClientStat Upload(System.Collections.Specialized.NameValueCollection queryString, String url, String[] files, bool compress)
        {
            uBox.m_UploadStat.m_Uploading = true;
            Thread th = new Thread(UploadFiles_Ex);
            th.Start(uBox.m_UploadStat);
            uBox.m_UploadStat.m_Thread = th;
            return uBox.m_UploadStat;
        }
        /// <summary>
        /// Builds
        /// "url?file_name=&lt;name&gt;&amp;&lt;key&gt;=&lt;value&gt;...&amp;send_index=&lt;n&gt;",
        /// escaping every name and value. send_index is FinishCount + 1, the 1-based number of the
        /// file being sent. Example: file "a.tab", one pair id=7 and nothing finished gives
        /// "U?file_name=a.tab&amp;id=7&amp;send_index=1". Because "?" is appended directly, url
        /// must carry no query of its own.
        /// </summary>
        static System.Uri ChangeURL(string url, System.Collections.Specialized.NameValueCollection queryString, string fileName)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            str.Append(url);
            str.Append(string.Format("?file_name={0}", Uri.EscapeDataString(fileName)));
            for (int i = 0; i < queryString.AllKeys.Length; ++i)
            {
                str.Append(string.Format("&{0}={1}", Uri.EscapeDataString(queryString.AllKeys[i]), Uri.EscapeDataString(queryString[i])));
            }
            str.Append(string.Format("&send_index={0}", uBox.m_UploadStat.FinishCount + 1));
            return new System.Uri(str.ToString());
        }
        /// <summary>
        /// POSTs the raw file bytes as the request body in chunks the size of buff, with a 60
        /// second timeout. Returns true only when nothing threw. An HTTP error status makes
        /// GetResponse throw a WebException, which is logged and turns into false.
        /// </summary>
        private static bool UploadFile(System.Uri url, string filePath, byte[] buff)
        {
            try
            {
                using (FileStream reader = File.OpenRead(filePath))
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    // With write buffering off the body is streamed rather than held in memory,
                    // which is why ContentLength is set before the request stream is opened.
                    request.AllowWriteStreamBuffering = false;
                    request.Method = "POST";
                    request.Timeout = 60 * 1000;
                    request.ContentLength = reader.Length;
                    using (Stream outStream = request.GetRequestStream())
                    {
                        int len = 0;
                        while ((len = reader.Read(buff, 0, buff.Length)) > 0)
                        {
                            outStream.Write(buff, 0, len);
                        }
                        // GetResponse completes the exchange and surfaces server errors; the
                        // response body is not read.
                        using (HttpWebResponse rsp = (HttpWebResponse)request.GetResponse())
                        {

                        }
                    }
                    request.Abort();
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            return false;
        }
        /// <summary>
        /// Worker loop. The index advances only on success, so a failed file is retried, and a
        /// success resets the failure count. Example: fail, fail, succeed, fail, fail, fail stops
        /// after the sixth attempt with one file done. Because the loop starts at the current
        /// m_upfileIndex, a reused status continues where it stopped. One 8 KB buffer serves every
        /// file.
        /// </summary>
        private static void UploadFiles_Ex(object obj)
        {
            HttpClientStat record = (HttpClientStat)obj;
            byte[] buff = new byte[8192];
            int failures = 0;
            while (record.m_upfileIndex < record.m_files.Length && failures < 3)
            {
                string file = record.m_files[record.m_upfileIndex];
                string name = Path.GetFileName(file);
                if (UploadFile(ChangeURL(record.m_uri, record.m_queryString, name), file, buff))
                {
                    record.m_upfileIndex++;
                    failures = 0;
                }
                else
                    failures++;
                // Short pause between attempts.
                Thread.Sleep(5);
            }
            record.m_finish = true;
            buff = null;
            // Forces a collection after the buffer reference is dropped.
            System.GC.Collect();
            Debug.Log("传输完成");
        }
        /// <summary>
        /// Starts an asynchronous POST with an empty form; exceptions thrown before sending, such
        /// as a malformed URI, are swallowed, and the outcome is never observed.
        /// </summary>
        public static void UploadValues(string urlString)
        {
            try
            {
                new WebClient().UploadValuesAsync(new Uri(urlString), "POST", new System.Collections.Specialized.NameValueCollection());
            }
            catch { }
        }
        /// <summary>
        /// Appends the values as an escaped query string, "url?k1=v1&amp;k2=v2", with no trailing
        /// "&amp;", then starts an asynchronous POST with an empty form. A null collection leaves
        /// the URL unchanged, and an empty one leaves a bare trailing "?".
        /// </summary>
        public static void UploadValues(string url, System.Collections.Specialized.NameValueCollection values)
        {
            System.Net.WebClient w = new System.Net.WebClient();
            StringBuilder str = new StringBuilder();
            str.Append(url);
            if (values != null)
            {
                str.Append("?");
                for (int i = 0; i < values.AllKeys.Length; ++i)
                {
                    str.Append(string.Format("{0}={1}", Uri.EscapeDataString(values.AllKeys[i]), Uri.EscapeDataString(values[i])));
                    if (i < values.AllKeys.Length - 1)
                    {
                        str.Append("&");
                    }
                }
            }
            try
            {
                w.UploadValuesAsync(new Uri(str.ToString()),
                "POST", new System.Collections.Specialized.NameValueCollection());
            }
            catch { }
        }
    }

    /// <summary>
    /// Draws upload progress in the middle of the screen. While an upload is unfinished, Update
    /// refreshes the text every frame with a one-second lifetime. Once uBox.m_UploadStat is null,
    /// the text stays until it expires and then the game object is destroyed.
    /// </summary>
    public class HttpClientProgress : MonoBehaviour
    {
        private string m_ShowString = "";
        private float m_ShowEndTime = 0;
        /// <summary>
        /// Calls uBox.Instance.InitHttpClientProgress before handing the arguments to
        /// HttpClient.Upload.
        /// </summary>
        public static HttpClientStat UploadFile(System.Collections.Specialized.NameValueCollection queryString, String url, String[] files, bool compress)
        {
            uBox.Instance.InitHttpClientProgress();

            return Braririx.test.autotest.HttpClient.Upload(queryString, url, files, compress);
        }
        public void OnGUI()
        {
            if (string.IsNullOrEmpty(m_ShowString))
                return;
            // Approximates centring by assuming 20 pixels per character, using integer division.
            // Example: a 1080-pixel-wide screen and 30 characters give x = (1080 - 600) / 2 = 240.
            m_lablePos.x = (Screen.width - m_ShowString.Length * 20) / 2;
            m_lablePos.y = Screen.height / 2;
            m_lablePos.width = 500;
            m_lablePos.height = 20;
            m_GuiStyle.fontSize = 40;
            m_GuiStyle.normal.textColor = Color.red;
            GUI.Label(m_lablePos, m_ShowString, m_GuiStyle);
        }
        GUIStyle m_GuiStyle = new GUIStyle();
        Rect m_lablePos;
        /// <summary>
        /// When the status exists but Finish is true, nothing is refreshed or destroyed here, and
        /// the last text stays until the status becomes null and the time expires.
        /// </summary>
        public void Update()
        {
            if (uBox.m_UploadStat == null)
            {
                if (string.IsNullOrEmpty(m_ShowString))
                    return;

                if (Time.realtimeSinceStartup > m_ShowEndTime)
                {
                    m_ShowString = "";
                    Destroy(this.gameObject);
                }
                return;
            }
            if (!uBox.m_UploadStat.Finish)
            {
                Show(string.Format("Uploading...({0}/{1})\r\n{2}", uBox.m_UploadStat.FinishCount, uBox.m_UploadStat.FileCount, uBox.Instance.GetCollectMessage()), 1);
            }
        }
        /// <summary>
        /// The expiry uses realtimeSinceStartup, so it is not affected by Time.timeScale or pauses.
        /// </summary>
        public void Show(string content, int second)
        {
            m_ShowString = content;
            m_ShowEndTime = Time.realtimeSinceStartup + second;
        }
    }

    /// <summary>
    /// Static entry points that forward to uBox.Instance. After SetUploadIP has been called, every
    /// later upload passes false for the internet flag.
    /// </summary>
    public static class uBoxInterface
    {
        static bool m_setUploadIP = false;
        /// <summary>
        /// 启动采集
        /// </summary>
        /// <param name="gameID">游戏ID</param>
        /// <param name="version">版本</param>
        public static void StartProfiler(string gameID, string version, string userId = "")
        {
            // The four single-mode starters each enable exactly one of profiler, capture, network
            // or resAnalyzer; StartLiteBox enables none of them but sets basic to true along with
            // the chosen extra flags.
            StartRecord(gameID, version, true, false, false,false,userId);
        }
        public static void StartCapture(string gameID, string version, string userId = "")
        {
            StartRecord(gameID, version, false, true, false,false,userId);
        }
        public static void StartNetWork(string gameID, string version, string userId = "")
        {
            StartRecord(gameID, version, false, false, true,false,userId);
        }
        public static void StartResAnalyzer(string gameID, string version, string userId = "")
        {
            StartRecord(gameID, version, false, false, false,true,userId);
        }
        public static void StartLiteBox(string gameID, string version, string userId,bool resource,bool memory,bool wwise,bool stack)
        {
            StartRecord(gameID, version, false, false, false, false, userId, resource, true, memory, wwise, stack);
        }
        public static void StartRecord(string gameID, string version, bool profiler, bool capture, bool network,bool resAnalyzer, string userId = "",bool resource = false,bool basic = false,bool memory = false,bool wwise = false,bool stack = false)
        {
            uBox.Instance.StartRecord(gameID, version, profiler, capture, network, resAnalyzer, userId,resource,basic,memory,wwise,stack);
        }
        public static void StopRecord()
        {
            uBox.Instance.StopRecord();
        }
        /// <summary>
        /// Once an upload IP has been set, internet is forced to false whatever the caller passes.
        /// </summary>
        public static void StopRecordAndUpload(bool compress = false, bool internet = true)
        {
            if (m_setUploadIP)
            {
                uBox.Instance.StopRecordAndUpload(compress,false); 
                return;
            }
            uBox.Instance.StopRecordAndUpload(compress, internet);
        }
        /// <summary>
        /// Picks the subdirectory of the record root whose "_base.info" file was written most
        /// recently. Directories without that file get DateTime.MinValue and are never chosen. A
        /// missing root or no match returns an empty string, and on equal times the first directory
        /// found wins.
        /// </summary>
        public static string GetLastReportPath()
        {
            string rootPath = uBox.Instance.GetRecordRootPath();
            string result = string.Empty;
            if (Directory.Exists(rootPath))
            {
                string[] files = Directory.GetDirectories(rootPath);
                DateTime latest = DateTime.MinValue;
                for (int i = 0; i < files.Length; i++)
                {
                    string baseInfo = string.Format("{0}/{1}", files[i], "_base.info");
                    DateTime written = File.Exists(baseInfo) ? File.GetLastWriteTime(baseInfo) : DateTime.MinValue;
                    if (written > latest)
                    {
                        latest = written;
                        result = files[i];
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A missing directory returns silently. Otherwise the parent directory and the report path
        /// are set, the data ID becomes the folder name, and the upload runs. Example: "root/123"
        /// gives parent "root/" as a full path and ID "123".
        /// </summary>
        public static void UploadReport(string reportPath, bool compress = false, bool internet = true)
        {
            if (!Directory.Exists(reportPath))
                return;
            uBox.Instance.SetPath(Path.GetFullPath(Path.Combine(reportPath,"../")), reportPath);
            uBox.SetDataID(new DirectoryInfo(reportPath).Name);
            if (m_setUploadIP)
            {
                uBox.Instance.Upload(compress, false);
                return;
            }
            uBox.Instance.Upload(compress, internet);
        }
        /// <summary>
        /// The message is built on every call but stored only while NetworkDetail is enabled;
        /// writing to disk happens later in NetworkDetail.Output.
        /// </summary>
        public static void SaveNetworkDetail(string tag, string cmd, int length)
        {
            NetMessage networkMsg = new NetMessage(tag, cmd, length);
            if (NetworkDetail.Enabled)
            {
                NetworkDetail.networkMsgs.Add(networkMsg);                
            }
        }

        /// <summary>
        /// Returns false when AddEventMsg throws, otherwise true.
        /// </summary>
        public static bool AddEvent(string message)
        {
            try
            {
                uBox.Instance.AddEventMsg(message);
            }
            catch 
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The flag is static and nothing here resets it, so it lasts for the rest of the process.
        /// </summary>
        public static void SetUploadIP(string ip, int port)
        {
            uBox.Instance.SetUploadIP(ip,port);
            m_setUploadIP = true;
        }
        public static string GetVersion()
        {
            return uBox.Instance.GetVersion();
        }
    }



    #region DesignPattern

    /// <summary>
    /// Read-only record of one network message; Cmd exposes the message text.
    /// </summary>
    public class NetMessage
    {
        string tag;
        string message;
        int size;

        public NetMessage(string tag, string message, int size)
        {
            this.tag = tag;
            this.message = message;
            this.size = size;
        }

        public string Tag
        {
            get { return tag; }
        }

        public string Cmd
        {
            get { return message; }
        }

        public int Size
        {
            get { return size; }
        }
    }

    /// <summary>
    /// Static buffer of network messages. Output swaps the list out and writes it to
    /// "NetworkDetail_&lt;n&gt;" under path, registering a ManualResetEvent that is set when the
    /// write finishes. SetState(false) waits on all those events, writes what is left and resets
    /// everything.
    /// </summary>
    public static class NetworkDetail
    {
        /// <summary>
        /// Callers add to this list directly; Output replaces the instance, so a reference held
        /// elsewhere would keep pointing at the old list.
        /// </summary>
        public static List<NetMessage> networkMsgs = new List<NetMessage>();
        //用于线程同步
        private static List<System.Threading.ManualResetEvent> manualResetEvent = null;

        private static int maxMsgSize = 40000;
        private static bool enabled = false;
        private static string path = "";
        /// <summary>
        /// Suffix of the next output file, so files run NetworkDetail_1, NetworkDetail_2 and so on;
        /// reset to 1 when disabled.
        /// </summary>
        private static int fileCount = 1;
        public static bool Enabled
        {
            get { return enabled; }
        }
        public static int MaxMsgSize
        {
            get { return maxMsgSize; }
        }
        public static void SetOutputPath(string outputPath)
        {
            path = outputPath;
        }
        /// <summary>
        /// Enabling only flips the flag. Disabling waits for every flush started so far, writes any
        /// remaining messages, then clears the counter, path, buffer and event list, so the next
        /// session starts from file 1 with an empty path until SetOutputPath is called.
        /// </summary>
        public static void SetState(bool state)
        {
            enabled = state;
            if (!enabled)
            {
                if (manualResetEvent != null && manualResetEvent.Count > 0)
                {
                    System.Threading.WaitHandle.WaitAll(manualResetEvent.ToArray());
                }

                Output();
                fileCount = 1;
                path = "";
                networkMsgs.Clear();
                manualResetEvent = null;
            }

        }

        public static void Output()
        {
            if (networkMsgs.Count > 0)
            {
                if (manualResetEvent == null)
                {
                    manualResetEvent = new List<System.Threading.ManualResetEvent>();
                }

                StreamWriter sw = new StreamWriter(Path.Combine(path, string.Format("NetworkDetail_{0}", fileCount)), true);
                // Messages saved after this swap go to the fresh list and are left for the next
                // flush.
                List<NetMessage> tmpList = networkMsgs;
                networkMsgs = new List<NetMessage>();
                System.Threading.ManualResetEvent instance = new System.Threading.ManualResetEvent(false);
                manualResetEvent.Add(instance);
                fileCount++;

                for (int i = 0; i < tmpList.Count; i++)
                {
                    StringBuilder str = new StringBuilder();
                    str.Append(uBox.Instance.GetCurrentFrame());
                    str.Append("@@");
                    str.Append(tmpList[i].Tag);
                    str.Append("@@");
                    str.Append(tmpList[i].Cmd);
                    str.Append("@@");
                    str.Append(tmpList[i].Size);
                    sw.WriteLine(str);

                }

                tmpList.Clear();

                sw.Close();
                // Signals that this flush is written and closed, which releases SetState's wait.
                instance.Set();
            }
        }
    }
    #endregion
}
