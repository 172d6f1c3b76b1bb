/*
 * Swaps this object's Image sprite to match the current gamepad. A DualShock gamepad gets
 * versionPS4, an XInput controller gets versionXbox, and any other device, or no gamepad, gets
 * versionDefault. The sprite refreshes on enable, on Start and whenever GuideController reports a
 * device change; the handler is unsubscribed on destroy.
 */
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.XInput;


/**
 * Used to display different images based on platform i.e PlayStation, Xbox, Switch
 */
[RequireComponent(typeof(Image))]
public class PlatformDependentImage : MonoBehaviour
{
    
    [SerializeField] Image image;
    
    
    public Sprite versionXbox;
    public Sprite versionPS4;
    public Sprite versionPS4JA;
    public Sprite versionSwitch;
    public Sprite versionDefault;
   
    
    void Start()
    {
        image = GetComponent<Image>();
        GuideController.onDeviceChanged += this.UpdateImageBasedOnDevice;
        RefreshImage();
        return;
    }

    void OnEnable()
    {
        RefreshImage();
    }

    private void RefreshImage()
    {
        // OnEnable runs before Start, so on the first enable image may still be unset and this
        // returns early; Start then fetches the Image and refreshes.
        if (image == null)
        {
            return;
        }

        // Set to the default first so the image keeps it when no gamepad is connected.
        image.sprite = versionDefault;

        var gamepad = Gamepad.current;

        if (null == gamepad)
        {
            return;
        }

        
        if (gamepad is DualShockGamepad)
        {
            this.image.sprite = this.versionPS4;
        }
        else if (gamepad is XInputController)
        {
            this.image.sprite = this.versionXbox;
        }
        else
        {
            this.image.sprite = this.versionDefault;
        }
    }

    private void UpdateImageBasedOnDevice(InputDevice device, InputDeviceChange change)
    {
        RefreshImage();
    }

    void OnDestroy()
    {
        GameManager.OnInputDeviceChange -= ShouldShow;
        GuideController.onDeviceChanged -= this.UpdateImageBasedOnDevice;
    }

    void ShouldShow(bool isController)
    {
    }
}
