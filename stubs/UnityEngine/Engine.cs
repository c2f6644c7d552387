// Stand-in for the Unity engine: time, application, device, screen, console, GUI, scenes and the profiler.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Time
    {
        internal static int s_FrameCount = 0;
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        // Game time goes on by a fixed 1/30 s a frame, as with Time.captureFramerate = 30.
        internal static double gameTime
        {
            get { return s_FrameCount / 30.0; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                // Unity reports the platform actually running; this stub reads the UNITY_PLATFORM
                // variable, defaults to Android, and throws ArgumentException for an unknown name.
                string setting = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                return string.IsNullOrEmpty(setting) ? RuntimePlatform.Android : (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), setting);
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(setting) ? Path.Combine(Environment.CurrentDirectory, "PersistentData") : setting;
            }
        }

        public static string unityVersion
        {
            get { return "2018.4.36f1"; }
        }

        public static string identifier
        {
            get { return "com.example.game"; }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "uBox stand-in device"; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int systemMemorySize
        {
            get
            {
                foreach (string line in File.ReadAllLines("/proc/meminfo"))
                {
                    string[] fields = line.Split(new char[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields[0] == "MemTotal")
                        return (int)(long.Parse(fields[1]) / 1024);
                }
                return 0;
            }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 here, where Unity gives the current screen resolution.
        /// </summary>
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red
        {
            get { return new Color(1f, 0f, 0f, 1f); }
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    // No renderer: a label is printed to the console when its text changes.
    public static class GUI
    {
        static string s_LastText = null;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (text == s_LastText)
                return;
            s_LastText = text;
            Console.WriteLine(text);
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly List<string> s_Loaded = new List<string> { "Main" };
        static Scene s_Active = new Scene { name = "Main", buildIndex = 0 };

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            // Unity finishes loading in the next frame and unloads the old scene's objects. Here
            // the switch is immediate, OnLevelWasLoaded goes at once to every live behaviour, and
            // the build index is the order of first load, with Main as 0, not the build settings.
            if (!s_Loaded.Contains(sceneName))
                s_Loaded.Add(sceneName);
            s_Active = new Scene { name = sceneName, buildIndex = s_Loaded.IndexOf(sceneName) };
            Player.Send((MonoBehaviour[])Object.FindObjectsOfType(typeof(MonoBehaviour)), "OnLevelWasLoaded", s_Active.buildIndex);
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled;
        public static bool enableBinaryLog;
        public static string logFile = "";
        static float s_LastFrameTime = 0f;

        public static bool supported
        {
            get { return true; }
        }

        public static int GetRuntimeMemorySize(Object o)
        {
            return (int)o.RuntimeMemorySize();
        }

        // Unity's binary log: a record (frame number, frame time) a frame, appended to "<logFile>.raw".
        internal static void WriteFrame()
        {
            float now = Time.realtimeSinceStartup;
            float frameTime = now - s_LastFrameTime;
            s_LastFrameTime = now;
            if (!enabled || !enableBinaryLog || string.IsNullOrEmpty(logFile))
                return;
            using (BinaryWriter writer = new BinaryWriter(new FileStream(logFile + ".raw", FileMode.Append)))
            {
                writer.Write(Time.frameCount);
                writer.Write(frameTime);
            }
        }
    }
}
