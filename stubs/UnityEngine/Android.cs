// Stand-in for the Unity engine's Android bridge: JNI calls and the game's activity, answered from this machine.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    [StructLayout(LayoutKind.Explicit)]
    public struct jvalue
    {
        [FieldOffset(0)] public int i;
        [FieldOffset(0)] public long j;
        [FieldOffset(0)] public IntPtr l;
    }

    // Classes and static methods answered; any other answers IntPtr.Zero. A handle is its index + 1.
    public static class AndroidJNI
    {
        static readonly string[] s_Classes = { "android/os/Process", "android/net/TrafficStats" };
        static readonly string[] s_Methods = { "myPid", "myUid", "getTotalRxBytes", "getTotalTxBytes", "getUidRxBytes", "getUidTxBytes" };

        [DllImport("libc")]
        static extern int getuid();

        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static IntPtr FindClass(string name)
        {
            return new IntPtr(Array.IndexOf(s_Classes, name) + 1);
        }

        public static IntPtr NewGlobalRef(IntPtr obj)
        {
            // This stub returns the same pointer, where JNI creates a new global reference;
            // DeleteGlobalRef accordingly does nothing.
            return obj;
        }

        public static void DeleteGlobalRef(IntPtr obj)
        {
        }

        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig)
        {
            int method = Array.IndexOf(s_Methods, name);
            // The signature is ignored here, unlike JNI, which matches name and signature; class
            // handle 1 yields only the first two names, handle 2 the rest.
            if (method < 0 || (clazz.ToInt32() == 1) != (method < 2))
                return IntPtr.Zero;
            return new IntPtr(method + 1);
        }

        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
        {
            return IntPtr.Zero;
        }

        public static IntPtr NewObject(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }

        public static int CallStaticIntMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            return (int)CallStaticLongMethod(clazz, methodID, args);
        }

        public static long CallStaticLongMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            switch (s_Methods[methodID.ToInt32() - 1])
            {
                case "myPid":
                    return Process.GetCurrentProcess().Id;
                case "myUid":
                    return getuid();
                case "getTotalRxBytes":
                case "getUidRxBytes":
                    return TrafficBytes(0);
                default:
                    return TrafficBytes(8);
            }
        }

        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
        }

        public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return 0;
        }

        // Bytes received (field 0) or sent (field 8), summed over the interfaces in /proc/net/dev;
        // Linux keeps no counters per uid, so the uid's figures are the same.
        static long TrafficBytes(int field)
        {
            long total = 0;
            string[] lines = File.ReadAllLines("/proc/net/dev");
            for (int i = 2; i < lines.Length; i++)
            {
                string[] fields = lines[i].Substring(lines[i].IndexOf(':') + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                total += long.Parse(fields[field]);
            }
            return total;
        }
    }

    // The game's activity on the stand-in device; its screen is blank, as there is no renderer.
    public class AndroidJavaObject
    {
        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject();
        }

        public void Call(string methodName, params object[] args)
        {
            // Any other void method is ignored here, where Unity throws for a method the Java
            // object lacks.
            if (methodName == "DoScreenShotByThread")
                File.WriteAllBytes((string)args[0], Texture2D.EncodeToJPG(Screen.width, Screen.height, new Color32[Screen.width * Screen.height]));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "getImei")
                return (T)(object)"860000000000001";
            throw new InvalidOperationException("No Java method " + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
