using UnityEngine;

public class InputManager : MonoBehaviour, InputInterface
{
    public void EnableInput()
    {
    }

    public void EnableShotInput(bool enable)
    {
    }

    public void InputEnabledHUD(bool enabled)
    {
    }
}
