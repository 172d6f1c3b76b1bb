/*
 * Declares input contracts for camera movement and aiming, switching HUD input on or off, and
 * reading a world position.
 */
using UnityEngine;

public interface IExtendedInput
{
	void Zoom(float value);
	void Move(Vector2 value);
	void CenterCamera();
	void AimStart(Vector2 readValue);
	void AimCancel();
	void Aim(Vector2 value);
	void Shot();
}

public interface InputInterface
{
	void InputEnabledHUD(bool enabled);
}

public interface PlayerPositionInterface
{
	Vector3 GetPosition();
}
