/*
 * Controls a squirrel's Spine animations, horizontal running and FMOD sounds. RunTo starts the run
 * loop, stores a destination and turns the squirrel toward it. FixedUpdate then moves it along its
 * facing each physics step until it reaches or passes the destination's x, and Stop returns it to
 * idle unless isSkipStopAnimation is set. Most sounds share one dynamic event instance whose
 * parameter selects the squirrel's state. That instance is paused with the menu and stopped on
 * destroy.
 */
using VeldeFen.GolfClubWasteland.Audio;
using Commons;
using FMOD.Studio;
using FMODUnity;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace VeldeFen.GolfClubWasteland.Gameplay
{
	[SelectionBase]
	public class Squirrel : MonoBehaviour
	{
		private const string SQUIRREL_EAT_BALL = "event:/Animals/Squirrel_Eats_Ball";
		private const string SQUIRREL_EVENT = "event:/Animals/Squirrels_Dynamic";
		private const string PARAM = "Squirrel Dynamic";

		#region FIELDS

		[SerializeField] private SkeletonAnimation skeletonAnimation;

		
		[SerializeField, SpineAnimation] private string idleLoop;
		[SerializeField, SpineAnimation] private string pickUp;
		[SerializeField, SpineAnimation] private string runLoop;

		[SerializeField, SpineAnimation] private string goInHole;
	
#pragma warning disable 0649
		[SerializeField, Space] private float speed;
#pragma warning restore 0649
		private AnimationState spineAnimationState;
		private Vector3 destination;
		public bool IsRunning { get; private set; }
		public bool isSkipStopAnimation { get; set; }

		private EventInstance instance;


		#endregion

		#region UNITY METHODS

		private void Reset()
		{
			// Unity calls Reset in the editor when the component is added or reset, which gives a
			// default speed of 4 units per second.
			speed = 4;
		}
		
		private void Start()
		{
			spineAnimationState = skeletonAnimation.AnimationState;
			isSkipStopAnimation = false;
			StartIdle();
			InGameGui.MenuSwitch += MenuSwitch;
		}

		private void MenuSwitch(bool paused)
		{
			instance.setPaused(paused);
		}

		private void OnDestroy()
		{
			InGameGui.MenuSwitch -= MenuSwitch;
			instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}

		#endregion		

		#region PUBLIC METHODS

		public void StartIdle()
		{
			spineAnimationState.SetAnimation(0, idleLoop, true);
		}

		public void PlayGoInHole()
		{
			spineAnimationState.SetAnimation(0, goInHole, false);
		}


		public void RunTo(Vector3 position)
		{
			TrackEntry runEntry = spineAnimationState.SetAnimation(0, runLoop, true);
			runEntry.TimeScale = 3;
			
			destination = position;
			// The sign of localScale.x is what FixedUpdate uses as the direction of travel, so
			// this facing steers the run.
			SetOrientation(destination.x > transform.position.x);
			IsRunning = true;
		}
		
		public void UpdateDestination(Vector3 position)
		{
			destination = position;
			SetOrientation(destination.x > transform.position.x);
		}

		public void Stop()
		{
			IsRunning = false;
			
			if(isSkipStopAnimation)
				return;
			
			StartIdle();
		}

		public void PickUp()
		{
			spineAnimationState.SetAnimation(0, pickUp, false);
			// With delay 0, idle is queued to follow as soon as the pick-up animation finishes.
			spineAnimationState.AddAnimation(0, idleLoop, true, 0);

			IsRunning = false;
		}

		#endregion

		#region PRIVATE METHODS

		private void SetOrientation(bool forward)
		{
			transform.localScale = forward ? CommonConstants.HORIZONTAL_FORWARD_ORIENTATION : CommonConstants.HORIZONTAL_BACKWARD_ORIENTATION;
		}

		#endregion

		private void FixedUpdate()
		{
			if(!IsRunning)
				return;

			float currentSign = Mathf.Sign(transform.localScale.x);

			// For example, speed 4 with a 0.02 s step moves 0.08 units per step, toward negative x
			// when the scale is flipped.
			transform.position += transform.right * (currentSign * (speed * Time.fixedDeltaTime));

			// The check is reached-or-passed rather than equality because a step can overshoot the
			// target.
			if (currentSign > 0 && transform.position.x >= destination.x || currentSign < 0 && transform.position.x <= destination.x)
			{
				Stop();
			}					
		}

		public void StopSound()
		{
			instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
		
		public void PlayRunAudio()
		{
			SetParamOrPlay((int)Squirrel_State.Squeak);
		}

		public void PlayTease()
		{
			SetParamOrPlay((int)Squirrel_State.Tease_Goose);
		}

		public void PlayAngryRunAudio()
		{
			SetParamOrPlay((int)Squirrel_State.Stop_n_Squeek);
		}

		public void PlayLaugh()
		{
			// Laugh always stops whatever is playing and starts a fresh instance.
			StopSound();
			PlaySoundEvent((int)Squirrel_State.Laugh);
		}

		private void SetParamOrPlay(int value)
		{
			// While an instance is still playing, only its parameter changes, so the event moves
			// to the new state without restarting.
			if(IsPlaying(instance))
				instance.setParameterByName(PARAM, value);
			else
				PlaySoundEvent(value);
		}

		private void PlaySoundEvent(int value)
		{
			 instance = RuntimeManager.CreateInstance(SQUIRREL_EVENT);
			
			RuntimeManager.AttachInstanceToGameObject(instance, transform);
			
			instance.setParameterByName(PARAM, value);
			
			instance.start();

			// Releasing right after start lets FMOD free the instance once it stops. The kept
			// handle still reaches it until then for parameter changes, pausing and stopping.
			instance.release();
		}
		
		private static bool IsPlaying(EventInstance instance)
		{
			instance.getPlaybackState(out PLAYBACK_STATE state);
			
			return state != PLAYBACK_STATE.STOPPED;
		}

		public void PlayEatBallSound()
		{
			// This is a separate one-shot, so it never replaces the shared instance.
			FMOD.Studio.EventInstance squirrelEatBall = RuntimeManager.CreateInstance(SQUIRREL_EAT_BALL);
			RuntimeManager.AttachInstanceToGameObject(squirrelEatBall, transform);
			squirrelEatBall.start();
			squirrelEatBall.release();
		}
	}
}
