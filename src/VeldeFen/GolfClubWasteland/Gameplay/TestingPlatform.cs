/*
 * Runs a platform's one-shot activation as a coroutine the caller starts. It plays a positional
 * FMOD sound and switches the Spine animation to the transition, with the after loop queued behind
 * it. After 1.7 seconds it hides the hazard object, and it finishes once the transition completes.
 * ResetState restores the before loop and the hazard. Its StopAllCoroutines only cancels PlayTest
 * if that coroutine was started on this component.
 */
using System.Collections;
using VeldeFen.GolfClubWasteland.Audio;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;
using AnimationState = Spine.AnimationState;

namespace VeldeFen.GolfClubWasteland.Gameplay
{
	[SelectionBase]
	public class TestingPlatform : MonoBehaviour
	{
		#region FIELDS

		private const string ACTIVATE = "event:/Props/Flame_Thrower_Fires";
		
		/// <summary>
		/// A single cached wait object is reused by every call and every instance.
		/// </summary>
		private static readonly WaitForSeconds _HIDE_DELAY = new WaitForSeconds(1.7f);

		[SerializeField] private GameObject leafHazard;

		[SerializeField, Header("Animations")] private SkeletonAnimation skeletonAnimation;
		[SerializeField, SpineAnimation] private string beforeLoop;
		[SerializeField, SpineAnimation] private string transition;
		[SerializeField, SpineAnimation] private string afterLoop;
		private AnimationState spineAnimationState;

		#endregion

		#region UNITY METHODS

		private void Start()
		{
			spineAnimationState = skeletonAnimation.AnimationState;
			spineAnimationState.SetAnimation(0, beforeLoop, true);
		}

		#endregion

		#region PUBLIC METHODS

		public void ResetState()
		{
			StopAllCoroutines();
			
			spineAnimationState.SetAnimation(0, beforeLoop, true);
			leafHazard.SetActive(true);
		}

		public IEnumerator PlayTest()
		{
			PlaySoundEvent(ACTIVATE);
			
			var transitionEntry = spineAnimationState.SetAnimation(0, transition, false);
			spineAnimationState.AddAnimation(0, afterLoop, true, 0);

			yield return _HIDE_DELAY;
			
			leafHazard.SetActive(false);
			
			// If the transition is already complete by the time the hazard is hidden, this loop
			// exits at once; otherwise it waits frame by frame.
			while (!transitionEntry.IsComplete)
				yield return null;
		}
		
		private void PlaySoundEvent(string eventName)
		{
			var instance = FMODUnity.RuntimeManager.CreateInstance(eventName);
			
			instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
			
			instance.start();
			
			instance.release();
		}

		#endregion
	}
}
