/*
 * Declares the video capture client contract. Capability, state and availability queries answer
 * through callbacks paired with a ResponseStatus. One overlay state listener can be registered,
 * and it is removed without naming it.
 */
using System;

namespace GooglePlayGames.BasicApi.Video
{
	public interface CaptureOverlayStateListener
	{
		void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState);
	}

	public interface IVideoClient
	{
		void GetCaptureCapabilities(Action<ResponseStatus, VideoCapabilities> callback);
		void ShowCaptureOverlay();
		void GetCaptureState(Action<ResponseStatus, VideoCaptureState> callback);
		void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback);
		/// <summary>
		/// This is the only member that returns its answer directly instead of through a callback.
		/// </summary>
		bool IsCaptureSupported();
		void RegisterCaptureOverlayStateChangedListener(CaptureOverlayStateListener listener);
		void UnregisterCaptureOverlayStateChangedListener();
	}
}
