/*
 * Starts a native sampling library on Android and forwards game lifecycle events to it once it is
 * running. Start validates and normalises the two paths, then packs them with the mode into a
 * CuboxConfigs. The first call hands that object to a worker thread, which runs Init and then
 * invokes the stored delegate, so the private Start overload runs on that worker thread. Later
 * calls skip straight to that overload. The s_is_inited flag is shared by every method and gates
 * each forwarding hook, so hooks called before initialisation do nothing.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Braririx.test.autotest
{
public class CuboxConfigs
{
    public int mode;
    public string mono_so_path;
    public string report_output_path;
    public System.Object callback;
}

public class UboxNativeAndroid
{
    /// <summary>
    /// Native entry point taking the whole configuration as one comma-separated KEY=VALUE string
    /// built by Init.
    /// </summary>
    [DllImport("uboxnative")]
        private static extern int start_entry_block
            (
            string config
            );

    /// <summary>
    /// Ignores the caller's mode and always passes PERFORMANCE_CUBOX_ALL, producing e.g.
    /// "MODE=3968,MONOSOPATH=/a/,SNAPSHOT_PATH=/b/". Paths already end in "/" because Start appends
    /// it. Any exception from the native call, such as the library failing to load, is logged and
    /// leaves s_is_inited false.
    /// </summary>
    private static bool Init(string mono_so_path, string report_output_path)
    {
         int mode = PERFORMANCE_CUBOX_ALL;
         string config = "MODE=" + mode + ",MONOSOPATH=" + mono_so_path + ",SNAPSHOT_PATH=" + report_output_path;
         try
         {
            start_entry_block(config);
            s_is_inited = true;
         }
         catch(Exception e)
         {
           Debug.LogError(e.Message);
           return false;
         }
         return true;
    }

    public static int PERFORMANCE_CUBOX_HOOK = 0x00000080;
    public static int PERFORMANCE_CUBOX_BASIC = 0x00000100;
    public static int PERFORMANCE_CUBOX_MEMORY = 0x00000200;
    public static int PERFORMANCE_CUBOX_WWISE = 0x00000400;
    public static int PERFORMANCE_CUBOX_STACK = 0x00000800;

    /// <summary>
    /// 0x80 | 0x100 | 0x200 | 0x400 | 0x800 = 0xF80, which is 3968 in the config string.
    /// </summary>
    public static int PERFORMANCE_CUBOX_ALL = PERFORMANCE_CUBOX_HOOK | PERFORMANCE_CUBOX_BASIC | PERFORMANCE_CUBOX_MEMORY | PERFORMANCE_CUBOX_WWISE | PERFORMANCE_CUBOX_STACK;

    public delegate void CallBackDelegate(int mode, string message);

    /// <summary>
    /// Volatile because the init worker thread writes it and the frame hooks read it from other
    /// threads.
    /// </summary>
    private static volatile bool s_is_inited = false;

    public static void Start(int mode, string mono_so_path, string report_output_path)
    {
        UnityEngine.Object UnityEngineObject = new UnityEngine.Object ();
        UnityEngineObject.ToString ();
        // Empty or null paths throw before any thread starts, so a failed call leaves no state
        // behind.
        if(mono_so_path == null || mono_so_path.Length == 0) throw new System.Exception ("mono_so_path(arg0) is empty!");
        if(report_output_path == null || report_output_path.Length == 0) throw new System.Exception ("report_output_path(arg1) is empty!");
        if (!mono_so_path.EndsWith("/")) mono_so_path = mono_so_path + "/";
        if (!report_output_path.EndsWith("/"))  report_output_path = report_output_path + "/";

         int tid = Thread.CurrentThread.ManagedThreadId;
         Debug.Log ("[" + tid + "] " + "Call Start() on main thread");
         CallBackDelegate cb = new CallBackDelegate (Callback);
         CuboxConfigs cf = new CuboxConfigs();
         cf.mode = mode;
         cf.mono_so_path = mono_so_path;
         cf.report_output_path = report_output_path;
         cf.callback = cb;
         // The first call initialises on a worker thread. Once the flag is set, later calls start
         // sampling directly with the new mode and report path.
         if (!s_is_inited)
         {
            Debug.Log("start thread to init");
            Thread init_thread = new Thread(init_thread_run);
            init_thread.Start(cf);
         }
         else
         {
           Debug.Log("call start()");
           Start(mode, report_output_path);
         }
    }

        /// <summary>
        /// The delegate is invoked even when Init returned false. In that case the private Start
        /// only logs an error, because s_is_inited is still false.
        /// </summary>
        public static void init_thread_run(System.Object o)
    {
        int tid = Thread.CurrentThread.ManagedThreadId;
        Debug.Log("[" + tid + "] " + "Call Init() on worker thread, o=" + o);
        CuboxConfigs cf = o as CuboxConfigs;
        Init (cf.mono_so_path, cf.report_output_path);
        (cf.callback as CallBackDelegate)(cf.mode, cf.report_output_path);
    }

    /// <summary>
    /// Runs on the init worker thread, not the caller's thread, because init_thread_run invokes it
    /// there.
    /// </summary>
    private static void Callback(int mode, string report_output_path)
    {
        int tid = Thread.CurrentThread.ManagedThreadId;
        Debug.Log ("[" + tid + "] " + "Call Start() on main Thread");
        Start (mode, report_output_path);
    }

    /// <summary>
    /// Each hook is a no-op until Init has succeeded.
    /// </summary>
    public static void OnStart()
    {
        if (s_is_inited)
        {
            Braririx.test.autotest.UboxNativeAndroidInternal.OnStart();
        }
        return;
    }

    public static void OnUpdate(int frameIndex)
    {
        if (s_is_inited)
        {
            Braririx.test.autotest.UboxNativeAndroidInternal.OnUpdate(frameIndex);
        }
        return;
    }

    public static void OnFrameEnd(int frameIndex)
    {
        if (s_is_inited)
        {
            Braririx.test.autotest.UboxNativeAndroidInternal.OnFrameEnd(frameIndex);
        }
        return;
    }

    public static void OnLevelWasLoaded(int level, string levelName)
    {
        if (s_is_inited)
        {
           Braririx.test.autotest.UboxNativeAndroidInternal.OnLevelWasLoaded(level, levelName);
        }
        return;
    }

    /// <summary>
    /// Overload resolution with (int, string) picks this private method from both the public Start
    /// and Callback.
    /// </summary>
    private static void Start(int mode, string report_output_path)
    {
        if (s_is_inited)
        {
          Braririx.test.autotest.UboxNativeAndroidInternal.Start(mode, report_output_path);
        }
        else
        {
          UnityEngine.Debug.LogError("Can't Start, Call Init() first!!!");
        }
        return;
    }

    /// <summary>
    /// Logs an error instead of forwarding when native init never succeeded.
    /// </summary>
    public static void Stop()
    {
        if (s_is_inited)
        {
            Braririx.test.autotest.UboxNativeAndroidInternal.Stop();
        }
        else
        {
            UnityEngine.Debug.LogError("Can't Stop, Call Init() first!!!");
        }
        return;
    }
}


}
