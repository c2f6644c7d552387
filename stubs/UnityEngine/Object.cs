// Stand-in for the Unity engine: objects, components, behaviours, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> s_Live = new List<Object>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static int s_NextID = 0;

        string m_Name = "";
        readonly int m_InstanceID;
        bool m_Destroyed = false;

        public Object()
        {
            lock (s_Live)
            {
                m_InstanceID = ++s_NextID;
                s_Live.Add(this);
            }
        }

        public string name
        {
            // For a component the getter reads the GameObject's name, as Unity does, but the
            // setter here stores a name that is never read, where Unity renames the GameObject.
            get { return this is Component ? ((Component)this).gameObject.name : m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        // Bytes of the object's own data, read by Profiler.GetRuntimeMemorySize.
        internal virtual long RuntimeMemorySize()
        {
            return 32 + 2 * name.Length;
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            lock (s_Live)
            {
                s_PendingDestroy.Add(obj);
            }
        }

        // No scene unloads objects here: loading a scene only switches the active one.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            lock (s_Live)
            {
                // Every live object of the type is returned, assets included; Unity's
                // FindObjectsOfType leaves out assets and inactive objects.
                List<Object> found = s_Live.FindAll(type.IsInstanceOfType);
                Object[] result = (Object[])Array.CreateInstance(type, found.Count);
                found.CopyTo(result);
                return result;
            }
        }

        internal static void DestroyPending()
        {
            lock (s_Live)
            {
                for (int i = 0; i < s_PendingDestroy.Count; i++)
                {
                    Object obj = s_PendingDestroy[i];
                    obj.m_Destroyed = true;
                    if (obj is GameObject)
                        s_PendingDestroy.AddRange(((GameObject)obj).m_Components);
                    if (obj is Component)
                        ((Component)obj).gameObject.m_Components.RemoveAll(IsNull);
                }
                s_PendingDestroy.Clear();
                s_Live.RemoveAll(IsNull);
            }
        }

        static bool IsNull(Object obj)
        {
            return (object)obj == null || obj.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y))
                return IsNull(x) && IsNull(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.m_GameObject = this;
            m_Components.Add(component);
            return component;
        }

        internal override long RuntimeMemorySize()
        {
            return base.RuntimeMemorySize() + 16 * m_Components.Count;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Wait;
        internal double m_ResumeTime;
    }

    public class MonoBehaviour : Component
    {
        readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal bool m_Started = false;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)FindMethod(methodName).Invoke(this, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.m_Routine = routine;
            coroutine.m_MethodName = methodName;
            m_Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            m_Coroutines.RemoveAll(c => c.m_MethodName == methodName);
        }

        void Step(Coroutine coroutine)
        {
            if (!coroutine.m_Routine.MoveNext())
            {
                m_Coroutines.Remove(coroutine);
                return;
            }
            // Only WaitForSeconds and WaitForEndOfFrame are told apart here. Any other value,
            // including a nested coroutine, which Unity waits for, is resumed at the next resume
            // pass after Update. Seconds count game time, so WaitForSeconds(1) resumes 30 frames
            // later.
            coroutine.m_Wait = coroutine.m_Routine.Current;
            WaitForSeconds wait = coroutine.m_Wait as WaitForSeconds;
            if (wait != null)
                coroutine.m_ResumeTime = Time.gameTime + wait.m_Seconds;
        }

        // Resumes the coroutines whose wait is over (within a microsecond of rounding): those after Update, or those waiting on the end of the frame.
        internal void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                if (!m_Coroutines.Contains(coroutine) || (coroutine.m_Wait is WaitForEndOfFrame) != endOfFrame)
                    continue;
                if (coroutine.m_Wait is WaitForSeconds && coroutine.m_ResumeTime > Time.gameTime + 1e-6)
                    continue;
                try
                {
                    Step(coroutine);
                }
                catch (Exception e)
                {
                    m_Coroutines.Remove(coroutine);
                    Debug.LogError(e);
                }
            }
        }

        // Message and coroutine methods are found by name, private ones too.
        MethodInfo FindMethod(string methodName)
        {
            return GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        internal void SendMessage(string methodName, params object[] args)
        {
            MethodInfo method = FindMethod(methodName);
            if (method == null)
                return;
            try
            {
                method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    // Only the stand-in has this: the host calls RunFrame once a frame, in Unity's order.
    public static class Player
    {
        public static void RunFrame()
        {
            Time.s_FrameCount++;
            MonoBehaviour[] behaviours = (MonoBehaviour[])Object.FindObjectsOfType(typeof(MonoBehaviour));
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.m_Started)
                {
                    behaviour.m_Started = true;
                    behaviour.SendMessage("Start");
                }
            }
            Send(behaviours, "Update");
            foreach (MonoBehaviour behaviour in behaviours)
                behaviour.ResumeCoroutines(false);
            Send(behaviours, "LateUpdate");
            Profiling.Profiler.WriteFrame();
            // OnGUI is sent once a frame here; Unity may call it several times a frame, once for
            // each GUI event.
            Send(behaviours, "OnGUI");
            foreach (MonoBehaviour behaviour in behaviours)
                behaviour.ResumeCoroutines(true);
            Object.DestroyPending();
        }

        internal static void Send(MonoBehaviour[] behaviours, string methodName, params object[] args)
        {
            foreach (MonoBehaviour behaviour in behaviours)
                behaviour.SendMessage(methodName, args);
        }
    }
}
