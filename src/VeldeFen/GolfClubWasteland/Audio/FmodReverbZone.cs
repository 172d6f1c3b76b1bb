/*
 * Drives the FMOD global parameter "Global Reverb" between 0 and 1, either instantly or over half
 * a second along a shared smoothing curve. The reverbOn field records the intended state. Opening
 * the pause menu fades the parameter to 0 without changing that field, and closing the menu fades
 * it back to 1 only if the field is set. Each switch first stops running coroutines, so only one
 * fade writes the parameter at a time. Disabling the component forces the parameter to 0.
 */
using System.Collections;
using Commons;
using FMODUnity;
using UnityEngine;

namespace VeldeFen.GolfClubWasteland.Audio
{
	public class FmodReverbZone : MonoBehaviour
	{
		private const string GLOBAL_REVERB_PARAM = "Global Reverb";

		[SerializeField] private bool turnOnEnable;


		private bool reverbOn;
		public bool IsOn => reverbOn;

		private void OnEnable()
		{
			if(turnOnEnable)
				SwitchInstant(true);
			
			InGameGui.MenuSwitch += MenuSwitch;
		}

		private void MenuSwitch(bool paused)
		{
			StopAllCoroutines();
			
			if(paused)
				StartCoroutine(ChangeParamValue(false));
			else if(reverbOn)
				StartCoroutine(ChangeParamValue(true));
		}

		public void SwitchInstant(bool enabledReverb)
		{
			StopAllCoroutines();
			
			FMOD.Studio.System studioSystem = RuntimeManager.StudioSystem;
			
			studioSystem.setParameterByName(GLOBAL_REVERB_PARAM, enabledReverb ? 1 : 0);

			reverbOn = enabledReverb;
		}

		public void SwitchReverbSlowly()
		{
			StopAllCoroutines();
			
			reverbOn = !reverbOn;
			
			StartCoroutine(ChangeParamValue(reverbOn));
		}

		private static IEnumerator ChangeParamValue(bool on)
		{
			int targetValue = on ? 1 : 0;
			RuntimeManager.StudioSystem.getParameterByName(GLOBAL_REVERB_PARAM, out var start);
			// The fade starts from the parameter's current value. For example, going from 0.3
			// toward 1 gives a diff of 0.7, so at normalized time 0.5 the value is 0.3 plus
			// curve(0.5) times 0.7.
			float diff = targetValue - start;
			float startTime = Time.time;
			float normalizedTime;

			while ((normalizedTime = (Time.time - startTime) / 0.5f) <= 1.0f)
			{
				float result = start + CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(normalizedTime) * diff;
				
				RuntimeManager.StudioSystem.setParameterByName(GLOBAL_REVERB_PARAM, result);

				yield return null;
			}
		}

		private void OnDisable()
		{
			SwitchInstant(false);
			InGameGui.MenuSwitch -= MenuSwitch;
		}
	}
}
