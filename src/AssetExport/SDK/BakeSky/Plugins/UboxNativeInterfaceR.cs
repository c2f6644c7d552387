/*
 * Bridges the game to native profiling code. UboxNativeAndroidInternal wraps InternalCall entry
 * points, each run only while s_is_inited is set. UboxNativeInterface builds a bit mask from the
 * caller's flags and, only when running on Android, forwards start, stop, per-frame and level-load
 * events to UboxNativeAndroid. On other platforms each public method does nothing, and
 * OnLevelWasLoaded still reads the active scene name first.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Braririx.test.autotest
{

	class UboxNativeAndroidInternal
	{
		/// <summary>
		/// Starts true and is not changed in the shown code, so every wrapper below forwards its
		/// call.
		/// </summary>
		static bool s_is_inited = true;
		/// <summary>
		/// InternalCall means the body is supplied by the runtime host rather than in C#, so
		/// calling it fails unless the host has registered it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		
		private extern static void INTERNAL_OnStart();
		[MethodImpl(MethodImplOptions.InternalCall)]
		
		private extern static void INTERNAL_OnUpdate(int frameIndex);
		[MethodImpl(MethodImplOptions.InternalCall)]
		
		private extern static void INTERNAL_OnLevelWasLoaded(int level, string levelName);
		[MethodImpl(MethodImplOptions.InternalCall)]
		
		private extern static void INTERNAL_OnFrameEnd(int frameIndex);
		[MethodImpl(MethodImplOptions.InternalCall)]
		
		private extern static void INTERNAL_StartMiniPref(int mode, string report_output_path);
		[MethodImpl(MethodImplOptions.InternalCall)]
		
		private extern static void INTERNAL_StopMiniPref();
		public static void OnStart()
		{
			if (s_is_inited)
			{
				INTERNAL_OnStart();
			}
		}
		public static void OnUpdate(int frameIndex)
		{
			if (s_is_inited)
			{
				INTERNAL_OnUpdate(frameIndex);
			}
		}
		public static void OnFrameEnd(int frameIndex)
		{
			if (s_is_inited)
			{
				INTERNAL_OnFrameEnd(frameIndex);
			}
		}
		public static void OnLevelWasLoaded(int level, string levelName)
		{
			if (s_is_inited)
			{
				INTERNAL_OnLevelWasLoaded(level, levelName);
			}
		}
		public static void Start(int mode, string report_output_path)
		{
			if (s_is_inited)
			{
				INTERNAL_StartMiniPref(mode, report_output_path);
			}
		}
		public static void Stop()
		{
			if (s_is_inited)
			{

				INTERNAL_StopMiniPref();
			}
		}
	}

	public class UboxNativeInterface
	{
		public static void Start(string report_output_path, bool resource, bool basic, bool memory, bool wwise, bool stack)
		{
			// The library path is built from the application identifier, which on Android is the
			// package name.
			string lib_path = string.Format("/data/data/{0}/lib/", GetAppPackageName());
			// Each enabled flag ORs in one constant, so resource plus memory gives
			// PERFORMANCE_CUBOX_HOOK | PERFORMANCE_CUBOX_MEMORY.
			int mode = 0;
			if(resource)
				mode |= UboxNativeAndroid.PERFORMANCE_CUBOX_HOOK;
			if (basic)
				mode |= UboxNativeAndroid.PERFORMANCE_CUBOX_BASIC;
			if (memory)
				mode |= UboxNativeAndroid.PERFORMANCE_CUBOX_MEMORY;
			if (wwise)
				mode |= UboxNativeAndroid.PERFORMANCE_CUBOX_WWISE;
			if (stack)
				mode |= UboxNativeAndroid.PERFORMANCE_CUBOX_STACK;
			// With no flag set, nothing is started on any platform.
			if (mode == 0)
				return;
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					// A trailing slash is added to the report path before it is passed on.
					UboxNativeAndroid.Start(mode, lib_path, report_output_path+"/");
					break;
				default:
					break;
			}
		}

		public static void Stop()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					UboxNativeAndroid.Stop();
					break;
				default:
					break;
			}
		}

		public static void OnStart()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					UboxNativeAndroid.OnStart();
					break;
				default:
					break;
			}
		}

		public static void OnUpdate(int frameIndex)
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					UboxNativeAndroid.OnUpdate(frameIndex);
					// Each frame index goes to OnUpdate and then to OnFrameEnd in that order.
					UboxNativeAndroid.OnFrameEnd(frameIndex);
					break;
				default:
					break;
			}
		}

		public static void OnLevelWasLoaded(int level)
		{
			string levelName = GetCurrentLevelName();
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					UboxNativeAndroid.OnLevelWasLoaded(level, levelName);
					break;
				default:
					break;
			}
		}

		private static string GetCurrentLevelName()
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		}

		private static string GetAppPackageName()
		{
			return Application.identifier;
		}
	}
}
