/*
 * Records one performance test session into its own directory and uploads it over HTTP. Instance
 * builds a persistent singleton that picks a root data directory and, on Android, the current
 * activity. StartRecord resets state through InitRecord, then starts each requested collector:
 * screenshots, network stats, resource sampling, profiler binary logs and native sampling.
 * LateUpdate counts frames, rotates profiler log files, logs scene changes and feeds the frame to
 * the native side. StopRecord stops the collectors, checks the expected files and writes
 * _base.info. Upload requests only set flags, which Update polls to send the files and clean up.
 * Update destroys the object whenever nothing is active. Most state is static, so it outlives a
 * destroyed instance.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Braririx.test.autotest
{
    public class uBox : MonoBehaviour
    {
        /// <summary>
        /// Endpoint name used until SetUploadIP switches it to DEFALUT_UBOX_NAME.
        /// </summary>
        private const String DEFALUT_SERVER_NAME = "upload_data.php";
        private const String DEFALUT_UBOX_NAME = "upload";

        /// <summary>
        /// Default host for non-internet uploads, replaced by SetUploadIP.
        /// </summary>
        private static string m_uploadIP = "sdk.upload.example";
        private static string m_uploadName = DEFALUT_SERVER_NAME;
        private static int m_uploadPort = 80;

        private string m_UploadUrl = "";

        /// <summary>
        /// Creates the object on first access and keeps it across scene loads. Update destroys it
        /// once no recording or upload is active. The next access then builds a new instance, while
        /// static fields such as paths, flags and frame index keep their values.
        /// </summary>
        public static uBox Instance
        {
            get
            {
                if (null == m_Inst)
                {
                    m_Inst = new GameObject("uBox").AddComponent<uBox>();
                    GameObject.DontDestroyOnLoad(m_Inst);
                    m_Inst.SetRootDataDir();
                    m_Inst.InitJavaEnv();
                }
                return m_Inst;
            }
        }

        string GetDataID()
        {
            return m_DataID;
        }

        public static void SetDataID(string data_id)
        {
            m_DataID = data_id;
        }

        public string GetPath()
        {
            return m_RecordPath;
        }

        /// <summary>
        /// Sets the shared static paths. InitRecord later overwrites the record path with root plus
        /// a new data id.
        /// </summary>
        public void SetPath(string rootPath, string recordPath)
        {
            m_RecordRootPath = rootPath;
            m_RecordPath = recordPath;
        }

        private AndroidJavaObject GetAndroidJavaObject()
        {
            return jo;
        }

        public String Tag
        {
            get
            {
                return m_Tag;
            }
            set
            {
                m_Tag = value;
            }
        }

        public void InitHttpClientProgress()
        {
            if (m_HttpClientProgress == null)
            {
                m_HttpClientProgress = new GameObject("HttpClientProgress").AddComponent<HttpClientProgress>();
                GameObject.DontDestroyOnLoad(Instance.m_HttpClientProgress);
            }
        }

        /** 获取指定目录下的文件大小 */
        private float GetDirectoryLength(string dirPath)
        {
            //判断给定的路径是否存在,如果不存在则退出
            if (!Directory.Exists(dirPath))
                return 0f;
            // Worked example: 2 MB of files at this level plus a subfolder holding 3 MB. The
            // recursion returns 3, which is multiplied back to 3145728 bytes, added to 2097152,
            // and divided to give 5.
            float len = 0f;
            //定义一个DirectoryInfo对象
            DirectoryInfo di = new DirectoryInfo(dirPath);

            //通过GetFiles方法,获取di目录中的所有文件的大小
            foreach (FileInfo fi in di.GetFiles())
            {
                len = len + fi.Length;
            }
            //获取di中所有的文件夹,并存到一个新的对象数组中,以进行递归
            DirectoryInfo[] dis = di.GetDirectories();
            if (dis.Length > 0)
            {
                for (int i = 0; i < dis.Length; i++)
                {
                    // The recursive call already returned megabytes, so it is scaled back to bytes
                    // before summing with this level's files.
                    len = len + GetDirectoryLength(dis[i].FullName) * 1048576f;
                }
            }

            return len / 1048576f;
        }

        public string GetCollectMessage()
        {
            return m_CollectMessage;
        }

        /// <summary>
        /// Creates the progress display on first use, so messages work even if
        /// InitHttpClientProgress was never called.
        /// </summary>
        void ShowText(string content, int second)
        {
            if (m_HttpClientProgress == null)
            {
                InitHttpClientProgress();
            }

            m_HttpClientProgress.Show(content, second);
        }

        public void LateUpdate()
        {
            // Only counts frames while recording, so the index restarts at the value InitRecord
            // set and freezes after StopRecord.
            if (m_StartRecord)
            {
                m_CurrentFrameIndex++;

                if (UnityEngine.Profiling.Profiler.enabled)
                {
                    // On the first recorded frame, logging goes to P1 and m_logIndex becomes 2.
                    // After that, whenever the counter reaches 280, output switches to the next
                    // file, so frames 1–280 go to P1 and frame 281 starts P2.
                    if (m_logIndex == 1 || m_RecordedFrameCount == 280)
                    {
                        UnityEngine.Profiling.Profiler.logFile = System.IO.Path.Combine(m_RecordPath, String.Format("P{0}", m_logIndex));
                        m_logIndex++;
                        m_RecordedFrameCount = 0;
                    }
                    m_RecordedFrameCount++;
                }

                int currentLevelIndex = 0;
                string currentLevelName = null;
                UnityEngine.SceneManagement.Scene currentActiveScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                currentLevelName = currentActiveScene.name;
                currentLevelIndex = currentActiveScene.buildIndex;

                // m_CurrentSceneIndex starts at -2, so the first recorded frame always adds an
                // entry. Each entry is "name[frames since start] ", e.g. "Menu[0] Battle[530] ",
                // and this list is written as scene_list.
                if (currentLevelIndex != m_CurrentSceneIndex || !String.Compare(currentLevelName,m_lastSceneName).Equals(0))
                {
					m_SceneNameList += String.Format("{0}[{1}] ", currentLevelName, UnityEngine.Time.frameCount-m_StartFrameCount);
					m_lastSceneName = currentLevelName;
                    m_CurrentSceneIndex = currentLevelIndex;
                }

                UboxNativeInterface.OnUpdate(m_CurrentFrameIndex);
            }
        }

        public void SetUploadIP(string ip,int port)
        {
            m_uploadIP = ip;
            m_uploadPort = port;
            m_uploadName = DEFALUT_UBOX_NAME;
        }
        public void Update()
        {
            // A failed data check combined with an upload request shows a notice for 5 seconds and
            // deletes the whole root directory instead of uploading. Setting the check back to
            // true makes this happen only once.
            if (!m_SrcDataCheck && m_StartUploadFile)
            {
                m_SrcDataCheck = true;
                m_StartUploadFile = false;
                ShowText("本次测试数据异常，请重新进行测试", 5);
                DeleteRootPathDir();
                return;
            }

            // Skipped until LateUpdate has counted at least one frame, so the index passed is
            // never negative.
            if (m_StartRecord && androidPerf != null && Application.platform == RuntimePlatform.Android
                && m_CurrentFrameIndex > 0)
            {
                androidPerf.Record(m_CurrentFrameIndex - 1);
            }
            // Once buffered network messages reach NetworkDetail.MaxMsgSize, writing them out is
            // moved to a background thread.
            if (m_StartRecord && NetworkDetail.Enabled && NetworkDetail.networkMsgs.Count >= NetworkDetail.MaxMsgSize)
            {
                Thread processTask = new Thread(NetworkDetail.Output);
                processTask.Start();
            }
            // Success means every file was counted as finished. Only then is the completion notice
            // sent and the session directory deleted. Either way the path and upload references
            // are cleared, so a later Upload call finds nothing to send.
            if (m_UploadStat != null && m_UploadStat.Finish)
            {
                bool uploaded = m_UploadStat.FinishCount == m_UploadStat.FileCount;
                if (uploaded)
                    UploadPerfDataDone();
                ShowText(uploaded ? "Upload Finished" : "Upload Failed", 2);
                m_StartUploadFile = false;
                m_StartUploadSingleReport = false;
                if (uploaded)
                    Directory.Delete(m_RecordPath, true);
                m_RecordPath = "";
                m_UploadStat.m_files = null;
                m_UploadStat.m_queryString = null;
                m_UploadStat.m_Thread = null;
                m_UploadStat.m_webclient = null;
                m_UploadStat = null;
                GC.Collect();
            }

            // Called every frame while the flag is set, but UploadPerfData only begins a transfer
            // while m_UploadStat is null.
            if (m_StartUploadFile)
            {
                UploadPerfData();
            }

            if (m_StartUploadSingleReport)
            {
                UploadSingleReport();
            }

            // With nothing active the object destroys itself. A caller must therefore start a
            // recording or upload in the same frame it first touches Instance, before this Update
            // runs.
            if (!m_StartUploadFile
                && !m_StartUploadSingleReport
                && !m_StartRecord)
            {
                Destroy(this.gameObject);
            }
        }

        public int GetCurrentFrame()
        {
            return m_CurrentFrameIndex;
        }

        void InitJavaEnv()
                {
            if (Application.platform == RuntimePlatform.Android)
            {

                jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
        }

        /// <summary>
        /// Refused while any recording or upload is running. The request is picked up by Update on
        /// the next frame and uploads whatever the last session left in the record path.
        /// </summary>
        public void Upload(bool compress = false , bool internet = false)
        {
            if (m_StartUploadFile || m_StartUploadSingleReport || m_StartRecord)
                return;

            SetUploadInfo(compress, internet);

            m_StartUploadSingleReport = true;
        }

        /// <summary>
        /// internet selects the fixed report server. Otherwise the URL is built as host:port/name
        /// from the static upload fields, where the name depends on whether SetUploadIP was called.
        /// </summary>
        void SetUploadInfo(bool compress = false, bool internet = false)
        {
            m_compress = compress;

            if (internet)
            {
                m_UploadUrl = "http://report.upload.example/"+ DEFALUT_SERVER_NAME;
            }
            else
                m_UploadUrl = String.Format("http://{1}:{2}/{0}", m_uploadName, m_uploadIP, m_uploadPort);
        }

        /// <summary>
        /// The root always ends in "/", because InitRecord appends the data id directly to it.
        /// </summary>
        void SetRootDataDir()
        {
            if (Application.platform == RuntimePlatform.Android && Directory.Exists("/sdcard"))
            {
                    m_RecordRootPath = "/sdcard/uBox/";
            }
            else
            {
                    m_RecordRootPath = Application.persistentDataPath + "/uBox/";
                }
        }

        /// <summary>
        /// Errors are swallowed, so a missing root directory on the first run does not stop
        /// InitRecord.
        /// </summary>
        static void DeleteRootPathDir()
        {
            try
            {
                Directory.Delete(m_RecordRootPath, true);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Every session gets a new 32-hex-digit id ("N" format has no hyphens) as its directory
        /// name. The whole root directory is wiped first, which also removes any earlier session
        /// that was never uploaded.
        /// </summary>
        void InitRecord(String gameID, String version, bool profiler, bool capture, bool network, bool resAnalyzer,String userId,
            bool resource = false, bool basic = false, bool memory = false, bool wwise = false, bool stack = false)
        {
            m_SrcDataCheck = true;
            m_StartFrameCount = UnityEngine.Time.frameCount;
            SetDataID(Guid.NewGuid().ToString("N"));
            m_RecordPath = String.Format("{0}{1}",m_RecordRootPath, m_DataID);
            DeleteRootPathDir();
            Directory.CreateDirectory(m_RecordRootPath);
            if(!Directory.Exists(m_RecordPath))
            {
                Directory.CreateDirectory(m_RecordPath);
            }

            m_StartRecord = true;
            m_GameID = gameID;
            m_Version = version;
            m_UserId = userId;
            // Events added before this point are dropped, because the list is reset here.
            m_events = null;

            m_startProfiler = profiler;
            m_startCapture = capture;
            m_startNetWork = network;
            m_startResource = resAnalyzer;
            m_CollectMessage = string.Empty;
            m_startCuboxBasic = basic;
            m_startCuboxResource = resource;
            m_startCuboxMemory = memory;
            m_startCuboxWwise = wwise;
            m_startCuboxStack = stack;
            m_CurrentFrameIndex = 0;
            m_RecordedFrameCount = 0;
            m_logIndex = 1;
            m_SceneNameList = "";
            m_CurrentSceneIndex = -2;
        }

        /// <summary>
        /// Refuses to start while recording or uploading, and also on platforms where the Unity
        /// profiler is unsupported, even when profiler is false.
        /// </summary>
        public void StartRecord(String gameID, String version, bool profiler, bool capture, bool network, bool resAnalyzer, 
            String userId = "", bool resource = false, bool basic = false, bool memory = false, bool wwise = false, bool stack = false )
        {
            if (m_StartRecord)
                return;

            if (m_StartUploadFile)
                return;

            if (m_StartUploadSingleReport)
                return;

			if(!UnityEngine.Profiling.Profiler.supported){
			    return ;
			}

            // InitRecord runs first so the session directory and flags exist before each collector
            // reads m_RecordPath.
            InitRecord(gameID, version, profiler, capture, network,resAnalyzer,userId,resource,basic, memory, wwise , stack);

            StartCapture();
            StartNetWork();
            StartResource();
            StartProfiler();
            StartCuBox(resource , basic , memory, wwise, stack);
        }

        public void StopRecord()
        {
            if (!m_StartRecord)
                return;

            m_StartRecord = false;
            // Size is measured before the collectors stop, so files written afterwards, such as
            // event.info and _base.info, are not counted.
            float len = GetDirectoryLength(m_RecordPath);

            m_CollectMessage = String.Format("已采集:{0}MB", len.ToString("0.00"));

            StopCapture();
            StopNetWork();
            StopResource();
            StopEvent();
            StopProfiler();
            StopCuBox();

            // MakeBaseConfig reads the m_start* flags through GetTestType, so those flags are
            // cleared only after it runs. The native sampling flags are not cleared here, only by
            // the next InitRecord.
            if (!DataVerification())
            {
                m_SrcDataCheck = false;
            }
            else
                MakeBaseConfig();

            m_events = null;
            m_startProfiler = false;
            m_startCapture = false;
            m_startNetWork = false;
            m_startResource = false;
        }

		
		/// <summary>
		/// Fails when there is no session path, when profiling was requested but the first binary
		/// log P1.raw is missing, or when network stats were requested but _androidperf.tab is
		/// missing. On non-Android, StartNetWork already cleared the network flag, so that check is
		/// skipped.
		/// </summary>
		bool DataVerification()
		{
			if(string.IsNullOrEmpty(m_RecordPath))
                return false;

		       if (m_startProfiler && !File.Exists(Path.Combine(m_RecordPath, "P1.raw")))
                return false;

		       if (m_startNetWork && !File.Exists(Path.Combine(m_RecordPath, "_androidperf.tab")))
				return false;

		       return true;

		}

		public void StopRecordAndUpload(bool compress = false, bool internet = false)
        {
            if (m_StartUploadFile || m_StartUploadSingleReport)
                return;

            // Read before StopRecord clears it. A running session is queued for upload even when
            // verification fails, and Update then takes the discard branch instead.
            bool recording = m_StartRecord;
            StopRecord();

            if(m_SrcDataCheck || recording)
            {
                SetUploadInfo(compress, internet);

                m_StartUploadFile = true;
            }
        }

        /// <summary>
        /// Appends "type":1 or "type":0, followed by a comma unless end is set.
        /// </summary>
        void SetTestType(System.Text.StringBuilder sb, bool enable, String type, bool end = false)
        {
            sb.Append(String.Format("{0}:", type));
            if (enable)
                sb.Append("1");
            else
                sb.Append("0");
            if (!end)
                sb.Append(",");
        }

        /// <summary>
        /// Produces the body of a JSON-like object, e.g. "profiler":1,"capture":0,…,"n_wwise":0.
        /// MakeBaseConfig wraps it in braces.
        /// </summary>
        string GetTestType()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            SetTestType(sb, m_startProfiler, "\"profiler\"");
            SetTestType(sb, m_startCapture, "\"capture\"");
            SetTestType(sb, m_startNetWork, "\"network\"");
            SetTestType(sb, m_startResource, "\"resource\"");
            SetTestType(sb, m_startCuboxResource, "\"n_res_mgr\"");
            SetTestType(sb, m_startCuboxStack, "\"n_stack\"");
            SetTestType(sb, m_startCuboxMemory, "\"n_mem\"");
            SetTestType(sb, m_startCuboxBasic, "\"n_basic\"");
            SetTestType(sb, m_startCuboxWwise, "\"n_wwise\"", true);

            return sb.ToString();
        }

        public bool isStartCubox()
        {
            return m_startCuboxResource || m_startCuboxStack || m_startCuboxMemory || m_startCuboxBasic || m_startCuboxWwise;
        }

        /// <summary>
        /// Returns the literal "Imei" on non-Android platforms, when no activity object was
        /// obtained, or when the Java call throws.
        /// </summary>
        string getImei()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    AndroidJavaObject jo = GetAndroidJavaObject();
                    if (jo != null)
                    {

                        return jo.Call<String>("getImei");
                    }
                }
                catch
                {
                }
            }

            return "Imei";
        }

        /// <summary>
        /// Writes one key:value line per field into _base.info inside the session directory.
        /// endframe is the frame at StopRecord, and related_to_user appears only when a user id was
        /// given.
        /// </summary>
        void MakeBaseConfig()
        {
            using (StreamWriter sw = new StreamWriter(m_RecordPath + "/_base.info"))
            {
                sw.WriteLine("data_id:" + GetDataID());
                sw.WriteLine("version:" + m_Version);
                sw.WriteLine("startframe:" + m_StartFrameCount.ToString());
                sw.WriteLine("endframe:" + UnityEngine.Time.frameCount.ToString());
                sw.WriteLine("os_type:" + Application.platform.ToString());
                sw.WriteLine("phone_type:" + SystemInfo.deviceModel);
                sw.WriteLine("game_id:" + m_GameID);
                sw.WriteLine("unity_version:" + Application.unityVersion);
                sw.WriteLine("sdk_version:" + this.GetVersion());
                sw.WriteLine("record_type:{" + GetTestType() + "}");
                sw.WriteLine("is_bin:true");

                sw.WriteLine("imei:" + getImei());
                sw.WriteLine("scene_list:" + m_SceneNameList);
                sw.WriteLine("device_info:" + string.Format("cpu {0} mem {1}MB OS {2}", SystemInfo.processorCount, SystemInfo.systemMemorySize, SystemInfo.operatingSystem));
                if (!string.IsNullOrEmpty(m_UserId))
                    sw.WriteLine("related_to_user:" + m_UserId);
            }
        }

        /// <summary>
        /// Uses the data id and path left by the last session. It does nothing if either is gone.
        /// </summary>
        void UploadSingleReport()
        {

            if (string.IsNullOrEmpty(GetDataID()))
				return ;

            if (!Directory.Exists(m_RecordPath))
                return;

            UploadPerfData();
        }

        void UploadPerfData()
        {

			if(string.IsNullOrEmpty(m_RecordPath)){
				return ;
			}
			
            if(!Directory.Exists(m_RecordPath))
            {
                return ;
            }

            // Only files directly in the session directory are sent; subdirectories are not
            // searched.
            string[] files = Directory.GetFiles(m_RecordPath);

            if(files.Length == 0)
            {
                Directory.Delete(m_RecordPath, true);
                return ;
            }

            // The transfer starts once: the query sends status 0 and the file count, and the stat
            // object is what Update polls for completion.
            if (m_UploadStat == null)
            {
                NameValueCollection queryString = new NameValueCollection();
                queryString.Add("data_id", GetDataID());
                queryString.Add("status", "0");
                queryString.Add("send_count", files.Length.ToString());

                m_UploadStat = new HttpClientStat();
                m_UploadStat.m_uri = m_UploadUrl;
                m_UploadStat.m_files = files;
                m_UploadStat.m_queryString = queryString;
                m_UploadStat.compress = m_compress;

                HttpClientProgress.UploadFile(queryString, m_UploadUrl, files, m_compress);
            }
        }

        /// <summary>
        /// Status 1 with the same data id marks the session's upload as complete.
        /// </summary>
        void UploadPerfDataDone()
        {
            NameValueCollection queryString = new NameValueCollection();
            queryString.Add("data_id", GetDataID());
            queryString.Add("status", "1");
            HttpClient.UploadValues(m_UploadUrl, queryString);
        }


        public string GetRecordRootPath()
        {
            return m_RecordRootPath;
        }

        void StartProfiler()
        {
            if (!m_startProfiler)
                return;

            // The log file name is set before binary logging and the profiler are enabled, so
            // output lands in the session directory.
            UnityEngine.Profiling.Profiler.logFile = System.IO.Path.Combine(m_RecordPath, "P1");
            UnityEngine.Profiling.Profiler.enableBinaryLog = true;
            UnityEngine.Profiling.Profiler.enabled = true;
        }

        void StopProfiler()
        {
            if (!m_startProfiler)
                return;

            UnityEngine.Profiling.Profiler.enableBinaryLog = false;
            UnityEngine.Profiling.Profiler.logFile = "";
            UnityEngine.Profiling.Profiler.enabled = false;
        }

        /// <summary>
        /// Does nothing unless at least one native sampling flag was set by InitRecord.
        /// </summary>
        void StartCuBox(bool resource , bool basic , bool memory, bool wwise, bool stack)
        {
            if (!isStartCubox())
                return;
            
            UboxNativeInterface.Start(m_RecordPath, resource , basic , memory, wwise, stack);
        }

        /// <summary>
        /// Unity calls this once before the component's first Update, and it is forwarded to the
        /// native side.
        /// </summary>
        public void Start()
        {
            UboxNativeInterface.OnStart();
        }

        void OnLevelWasLoaded(int level)
        {
            UboxNativeInterface.OnLevelWasLoaded(level);
        }

        void StopCuBox()
        {
            if (!isStartCubox())
                return;

            UboxNativeInterface.Stop();
        }

        /// <summary>
        /// Only Android collects network stats. Elsewhere the flag is cleared, so StopNetWork and
        /// DataVerification skip it.
        /// </summary>
        void StartNetWork()
        {

            if (!m_startNetWork)
                return;

            if (Application.platform == RuntimePlatform.Android)
            {
                androidPerf = new AndroidPerf();
                androidPerf.Init(m_RecordPath);
            }
            else
            {
                m_startNetWork = false;
                return;
            }

            NetworkDetail.SetOutputPath(m_RecordPath);
            NetworkDetail.SetState(true);
        }

        void StopNetWork()
        {

            if (!m_startNetWork)
                return;

            if (androidPerf != null && Application.platform == RuntimePlatform.Android)
            {
                androidPerf.Uninit();
                androidPerf = null;
            }
            NetworkDetail.SetState(false);
        }

        void StartResource()
        {

            if (!m_startResource)
                return;

            U3DResAnalyzer.Instance.StartRecord(m_RecordPath);
        }

        void StopResource()
        {
            if (!m_startResource)
                return;

            U3DResAnalyzer.Instance.StopRecord();
        }

        /// <summary>
        /// The RGB24 texture matches the screen size at start and is read into only on iOS. Android
        /// captures through the activity instead.
        /// </summary>
        void StartCapture()
        {


            if (!m_startCapture)
                return;

            if (Application.platform == RuntimePlatform.Android)
            {
                jo.Call("StartMediaProject");
            }

            m_CaptureTexture2D = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            m_CaptureRect.x = 0;
            m_CaptureRect.y = 0;
            m_CaptureRect.width = Screen.width;
            m_CaptureRect.height = Screen.height;
            m_CaptureExitThread = false;

            StartCoroutine(CaptureEnumerator());
        }

        WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();

        /// <summary>
        /// Waiting for end of frame lets ReadPixels read a finished frame. A screenshot named after
        /// the frame index, e.g. 30.jpg or 60.jpg, is taken whenever the index is a multiple of 30.
        /// Errors are swallowed so one failed shot does not end the loop.
        /// </summary>
        public IEnumerator CaptureEnumerator()
        {

            while (!m_CaptureExitThread)
            {
                yield return _waitForEndOfFrame;


                if (m_CurrentFrameIndex % 30 == 0)
                {
                    try
                    {
                        if (Application.platform == RuntimePlatform.Android)
                        {
                            jo.Call("DoScreenShotByThread", Path.Combine(m_RecordPath, m_CurrentFrameIndex + ".jpg"));
                        }
                        else if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            m_CaptureTexture2D.ReadPixels(new UnityEngine.Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
                            byte[] btBuff = m_CaptureTexture2D.EncodeToJPG();
                            System.IO.File.WriteAllBytes(m_RecordPath + "/" + m_CurrentFrameIndex + ".jpg", btBuff);
                        }
                    }
                    catch {

                    }

                }
            }

        }

        void StopCapture()
        {

            if (!m_startCapture)
                return;

            // The coroutine sees this flag after its next end-of-frame wait and exits.
            m_CaptureExitThread = true;
            Destroy(m_CaptureTexture2D);

            if (Application.platform == RuntimePlatform.Android)
            {
                jo.Call("StopMediaProject");
            }

        }

        public void AddEventMsg(string messages)
        {
            if (m_events == null)
            {
                m_events = new List<string>();
            }
            m_events.Add(string.Format("{0}@@{1}", GetCurrentFrame(), messages));

        }

        /// <summary>
        /// Writes event.info only when at least one event was added, with a "values" header line
        /// before the entries.
        /// </summary>
        void StopEvent()
        {
            if (m_events == null)
                return;

            if (m_events.Count <= 0)
                return;
            using (StreamWriter sw = new StreamWriter(m_RecordPath + "/event.info"))
            {
                sw.WriteLine("values");
                foreach (string msg in m_events)
                {
                    sw.WriteLine(msg);
                }
            }
            m_events = null;
        }
        /// <summary>
        /// Written to _base.info as sdk_version.
        /// </summary>
        public string GetVersion()
        {
            return "2.4";
        }

        public string GetLastCommitMessage()
        {
            return "报错处理，支持粒子系统等数据提取";
        }

        string m_SceneNameList = "";
        int m_CurrentSceneIndex = -2;

		
		string m_CollectMessage = string.Empty;
        string m_Version = "";
        string m_GameID = "";
		string m_UserId = "";
        string m_Tag = "";
        /// <summary>
        /// Static, so the paths survive the object being destroyed and are shared with the next
        /// instance.
        /// </summary>
        private static string m_RecordRootPath = "";
        private static string m_RecordPath = "";
		private static string m_lastSceneName = "";

        /// <summary>
        /// Static collector flags. InitRecord sets them, and StopRecord resets only the first four
        /// listed after m_StartRecord.
        /// </summary>
        private static bool m_StartRecord = false;
        private static bool m_startProfiler = false;
        private static bool m_startResource = false;
        private static bool m_startNetWork = false;
        private static bool m_startCapture = false;
        private static bool m_startCuboxResource = false;
        private static bool m_startCuboxBasic = false;
        private static bool m_startCuboxMemory = false;
        private static bool m_startCuboxWwise = false;
        private static bool m_startCuboxStack = false;			

        /// <summary>
        /// Update polls this to detect when an upload has finished, then releases it.
        /// </summary>
        public static HttpClientStat m_UploadStat = null;

        private bool m_StartUploadFile = false;
        private bool m_StartUploadSingleReport = false;
        private bool m_SrcDataCheck = false;       
        int m_StartFrameCount = 0;

        private bool m_CaptureExitThread = false;
        private static string m_DataID = "";

        private Rect m_CaptureRect;
        private Texture2D m_CaptureTexture2D;


        /// <summary>
        /// Frames written to the current profiler log file; switching to a new file happens at 280.
        /// </summary>
        static int m_RecordedFrameCount = 0;


        /// <summary>
        /// Frames counted by LateUpdate since InitRecord. Screenshots, events and native updates
        /// are keyed on it.
        /// </summary>
        static int m_CurrentFrameIndex = 0;

        AndroidJavaClass jc = null;
        AndroidJavaObject jo = null;
        private AndroidPerf androidPerf;
        List<string> m_events;

        /// <summary>
        /// Number of the next profiler log file. 1 means the next recorded frame reopens P1.
        /// </summary>
        private static int m_logIndex = 1;

        HttpClientProgress m_HttpClientProgress = null;
        private static uBox m_Inst = null;

        bool m_compress = false;
    }

}
