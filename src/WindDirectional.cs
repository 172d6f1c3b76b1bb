/*
 * Turns a trigger area into a wind zone that pushes the ball along this object's z rotation. Start
 * and SetForce derive the wind vector from that angle and windForce. The vector is added to the
 * ball's ConstantForce2D on enter and removed on exit. Switch toggles the collider, the particle
 * emission and, unless skipSound is set, the steam sound. That sound also pauses through the menu
 * event subscribed in Start.
 */
using UnityEngine;

using FMOD.Studio;
using FMODUnity;
using VeldeFen;
using Debug = VeldeFen.Debug;

public class WindDirectional : MonoBehaviour
{
	public float windForce;

	private Vector2 windVector;

	private new Collider2D collider;
	private new ParticleSystem particles;

	bool isEnabled = true;

	private const string BLOW_STEAM = "event:/Props/Vents_Steam";

	private FMOD.Studio.EventInstance instance;

	[SerializeField]
	private bool skipSound;

	// Start is called before the first frame update
	void Start()
	{
		// At 90 degrees and force 10, the vector is about (0, 10), which points straight up in
		// world space.
		float x = Mathf.Cos(Mathf.Deg2Rad * this.transform.eulerAngles.z) * windForce;
		float y = Mathf.Sin(Mathf.Deg2Rad * this.transform.eulerAngles.z) * windForce;

		VeldeFen.Debug.Log.D($"ANGLES {this.transform.eulerAngles} x {x} y {y}");

		this.windVector = new Vector2(x, y);
		this.collider = GetComponent<Collider2D>();
		this.particles = GetComponentInChildren<ParticleSystem>();
		InGameGui.MenuSwitch += MenuSwitch;
	}

	private void MenuSwitch(bool paused)
	{
		this.instance.setPaused(paused);
	}

	private void OnDestroy() 
	{
		StopSound();
		InGameGui.MenuSwitch -= MenuSwitch;
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (col.tag.Equals("Ball"))
		{
			VeldeFen.Debug.Log.D($"col Enter2d{col.tag}");
			var force2D = col.GetComponent<ConstantForce2D>();
			force2D.enabled = true;
			// Exit subtracts windVector as it stands then, so enter and exit cancel out only if
			// windVector has not changed in between.
			force2D.force = force2D.force + windVector;
		}
		VeldeFen.Debug.Log.D($"On TRIGGER ENTER {col.tag}");
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		if (col.tag.Equals("Ball"))
		{
			VeldeFen.Debug.Log.D($"col Exit2d {col.tag}");
			var force2D = col.GetComponent<ConstantForce2D>();
			force2D.force = force2D.force - windVector;
			force2D.enabled = false;
		}
		VeldeFen.Debug.Log.D($"ON TRIGGER EXIT {col.tag}");
	}

	public void SetForce(float force)
	{
		windForce = force;
		float x = Mathf.Cos(Mathf.Deg2Rad * this.transform.eulerAngles.z) * windForce;
		float y = Mathf.Sin(Mathf.Deg2Rad * this.transform.eulerAngles.z) * windForce;

		VeldeFen.Debug.Log.D($"ANGLES {this.transform.eulerAngles} x {x} y {y}");

		this.windVector = new Vector2(x, y);
	}

	private bool SetEnable(bool enabled)
	{
		if (!this.skipSound)
		{
			if (enabled)
				this.PlaySound();
			else
				this.StopSound();
		}

		var emission = particles.emission;
		emission.enabled = enabled;
		collider.enabled = enabled;

		// Returns the new state, and Switch passes it on so callers learn whether the zone is now
		// on.
		return this.isEnabled = enabled;
	}

	private void StopSound()
	{
		instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}

	public bool Switch()
	{
		return this.SetEnable(!this.isEnabled);
	}

	private void PlaySound()
	{
		this.instance = RuntimeManager.CreateInstance(BLOW_STEAM);
		this.instance.set3DAttributes(this.transform.To3DAttributes());
		this.instance.start();
		this.instance.release();
	}
}
