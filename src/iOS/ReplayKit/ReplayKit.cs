/*
 * Presents a static screen recording and broadcasting interface that answers without a native
 * layer. Availability checks report true, the URL and last error are empty, and the screen size
 * comes from Unity's Screen. Starting or stopping recording or broadcasting only flips the
 * matching state flag, and starting a broadcast reports success to the callback at once.
 */
using AOT;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Internal;

namespace MW2.iOS.ReplayKit
{
public static class ReplayKit
	{
		public delegate void BroadcastStatusCallback(bool hasStarted, string errorMessage);

		/// <summary>
		/// One-shot slot that is cleared after its single invocation by the native entry point
		/// below.
		/// </summary>
		private static Action<bool, string> broadcastStatusCallback;

		[AOT.MonoPInvokeCallback(typeof(BroadcastStatusCallback))]
		public static void CreateBroadcastStatusCallback(bool hasStarted, string errorMessage)
		{
			if (broadcastStatusCallback != null)
			{
				broadcastStatusCallback(hasStarted, errorMessage);
				broadcastStatusCallback = null;
			}
		}

		public static bool APIAvailable
		{
			get
			{
				return true;
			}
		}

		public static bool broadcastingAPIAvailable
		{
			get
			{
				return true;
			}
		}

		public static bool recordingAvailable
		{
			get
			{
				return true;
			}
		}

		public static string broadcastURL
		{
            get
            {
                return string.Empty;
            }
		}

		public static float screenWidth
		{
			get { return Screen.width; }
		}

		public static float screenHeight
		{
			get { return Screen.height; }
		}

		/// <summary>
		/// Keeps its default of false, because the start methods do not store their enable
		/// arguments.
		/// </summary>
		public static bool cameraEnabled
		{
			get;
			private set;
		}

		public static bool isBroadcasting
		{
			get;
			private set;
		}

		public static bool isRecording
		{
			get;
			private set;
		}

		public static string lastError
		{
			get
			{
                return string.Empty;
			}
		}

		public static bool microphoneEnabled
		{
			get;
			private set;
		}

		public static bool Discard()
		{
			return true;
		}

		public static void HideCameraPreview()
		{
		}

		public static bool Preview()
		{
			return true;
		}

		public static bool ShowCameraPreviewAt(float posX, float posY, float width, float height)
		{
			return true;
		}

		/// <summary>
		/// The DefaultValue attributes only record defaults as metadata, so C# callers still pass
		/// both arguments. The callback runs synchronously before the method returns and must be
		/// non-null.
		/// </summary>
		public static void StartBroadcasting(BroadcastStatusCallback callback, [DefaultValue("false")] bool enableMicrophone, [DefaultValue("false")] bool enableCamera)
		{
			isBroadcasting = true;
			callback(true, string.Empty);
		}

		public static void StartBroadcasting(BroadcastStatusCallback callback)
		{
			isBroadcasting = true;
			callback(true, string.Empty);
		}

		public static void StartBroadcasting(BroadcastStatusCallback callback, bool enableMicrophone)
		{
			isBroadcasting = true;
			callback(true, string.Empty);
		}

		/// <summary>
		/// Every overload ignores the microphone and camera options, sets isRecording and returns
		/// true.
		/// </summary>
		public static bool StartRecording(bool enableMicrophone)
		{
			isRecording = true;
			return true;
		}

		public static bool StartRecording()
		{
			isRecording = true;
			return true;
		}

		public static bool StartRecording([DefaultValue("false")] bool enableMicrophone, [DefaultValue("false")] bool enableCamera)
		{
			isRecording = true;
			return true;
		}

		public static void StopBroadcasting()
		{
			isBroadcasting = false;
		}

		/// <summary>
		/// Returns true whether or not a recording was running.
		/// </summary>
		public static bool StopRecording()
		{
			isRecording = false;
			return true;
		}
	}
}
