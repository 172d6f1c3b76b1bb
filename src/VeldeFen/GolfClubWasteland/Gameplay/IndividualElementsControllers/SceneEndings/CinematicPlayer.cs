/*
 * Plays an end-of-scene timeline once both the camera and the character have moved into place,
 * then reports back through the callback given to Play. Play starts both moves at once and
 * disables pausing. Each arrival sets its flag and calls PlayIfReady. When both flags are set,
 * PlayIfReady swaps the live character for its cinematic double, starts the director, and silences
 * the radio and one emitter. When the director stops, the callback runs and the radio restarts.
 * The director's time and state are exposed so the subtitle player can follow the timeline.
 */
using System;
using VeldeFen.GolfClubWasteland.Gameplay.Zucko;
using VeldeFen.Subtitles;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace VeldeFen.GolfClubWasteland.Gameplay.IndividualElementsControllers.SceneEndings
{
	public class CinematicPlayer : MonoBehaviour, IPlayerSubtitle
	{
		[SerializeField]
		private ZuckoController zuckoController;
		[SerializeField]
		private CameraController cameraController;
		[SerializeField]
		private PlayableDirector playableDirector;
		[SerializeField]
		private Transform cinematicZucko;
		[SerializeField]
		private Transform cameraPosition;
		[SerializeField]
		private StudioEventEmitter soundToTurnOff;
		[SerializeField]
		private SubtitlePlayer subtitlePlayer;

		private Action onFinished;
		
		// Cinematic participants.
		private bool isCameraReady;
		private bool isPlayerReady;
		public float PlayingTime => (float) playableDirector.time;
		public bool IsPlaying => playableDirector.state == PlayState.Playing;
		
		private void Start()
		{
			cinematicZucko.gameObject.SetActive(false);
			PrepareSubtitles();
		}

		private void OnDestroy()
		{
			ButtonForSubtitles.OnSubtitleSwitch -= UpdateSubtitle;
			LocalizationManager.instance.onLanguageChange -= UpdateSubtitle;
		}

		private void PrepareSubtitles()
		{
			subtitlePlayer.Initialize(this);
			UpdateSubtitle();
			// Subtitles stay hidden until Play shows them according to the saved setting.
			subtitlePlayer.SetEnabled(false);
			ButtonForSubtitles.OnSubtitleSwitch += UpdateSubtitle;
			LocalizationManager.instance.onLanguageChange += UpdateSubtitle;
		}

		private void UpdateSubtitle()
		{
			// When subtitles are off, the current subtitle source is left unchanged.
			if (GamePrefManager.AreSubtitlesOn())
				StartCoroutine(LocalizationManager.instance.GetCutsceneSubtitleFile(textAsset => subtitlePlayer.SetSubtitleSource(textAsset)));
		}

		public void Play(Action onFinished)
		{
			// This is subscribed here and removed in TimelineFinished, so each Play call receives
			// a single stop notification.
			playableDirector.stopped += TimelineFinished;
			this.onFinished = onFinished; 
			cameraController.GoToCenterCinematicView(cameraPosition.position, cameraPosition.position.z, 2.0f, CameraArrived);
			zuckoController.MoveZuckoTo(cinematicZucko.position, ZuckoArrived, null, false);
			InGameGui.instance.DisablePause();
			subtitlePlayer.SetEnabled(GamePrefManager.AreSubtitlesOn());
			subtitlePlayer.SetSize(GamePrefManager.GetSubtitleSize());
		}

		private void ZuckoArrived()
		{
			isPlayerReady = true;
			PlayIfReady();
		}

		private void CameraArrived()
		{
			isCameraReady = true;
			PlayIfReady();
		}

		private void PlayIfReady()
		{
			if (isPlayerReady && isCameraReady)
			{
				cinematicZucko.gameObject.SetActive(true);
				zuckoController.gameObject.SetActive(false);
				playableDirector.Play();
				Radio.instance.StopWithInterference();
				soundToTurnOff.Stop();
			}
		}

		private void TimelineFinished(PlayableDirector playableDirector)
		{
			playableDirector.stopped -= TimelineFinished;
			onFinished?.Invoke();
			Radio.instance.StartWithInterference();
		}
	}
}
