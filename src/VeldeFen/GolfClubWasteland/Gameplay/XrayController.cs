/*
 * Shows separate images that follow the player and the ball while their positions lie inside a box
 * collider, and parks each image at a hide point otherwise. The player is tracked by edges:
 * entering shows its image and starts a positional hum, and leaving hides it and stops the hum.
 * The playerInside flag stops either edge from repeating each frame. The ball image is simply
 * toggled every frame. The hum instance is paused with the menu and stopped on destroy.
 */
using FMODUnity;
using UnityEngine;

namespace VeldeFen.GolfClubWasteland.Gameplay
{
	public class XrayController : MonoBehaviour
	{
		private const string HUM_SOUND = "event:/Props/Going_Through_Xray_Hum";
		
		[SerializeField] private Transform playerTransform;
		[SerializeField] private Transform ballTransform;
		[SerializeField] private Transform playerImage;
		[SerializeField] private Transform ballImage;
		[SerializeField] private Transform hidePosition;
		[SerializeField] private BoxCollider2D colliderToActivate;

		private bool playerInside;
		
		private FMOD.Studio.EventInstance instance;

		private void Start()
		{
			InGameGui.MenuSwitch += MenuSwitch;
			playerImage.gameObject.SetActive(false);
			playerImage.position = hidePosition.position;
			playerInside = false;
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

		private void Update()
		{
			if(colliderToActivate.OverlapPoint(playerTransform.position))
			{
				// This runs every frame while the player is inside, so the image keeps following
				// the player.
				playerImage.position = playerTransform.position;

				if (!playerInside)
				{
					playerImage.gameObject.SetActive(true);
					PlaySoundEvent();
					playerInside = true;
				}
			}
			else if (playerInside)
			{
				playerImage.gameObject.SetActive(false);
				playerImage.position = hidePosition.position;
				playerInside = false;
				StopSound();
			}			

			if(colliderToActivate.OverlapPoint(ballTransform.position))
			{
				ballImage.gameObject.SetActive(true);
				ballImage.position = ballTransform.position;
			}
			else
			{
				ballImage.gameObject.SetActive(false);
				ballImage.position = hidePosition.position;
			}
		}
		
		private void PlaySoundEvent()
		{
			instance = RuntimeManager.CreateInstance(HUM_SOUND);

			instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
			
			instance.start();

			// The instance is released at once, but the kept handle can still pause or stop it
			// until it ends.
			instance.release();
		}

		private void StopSound()
		{
			instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
	}
}
