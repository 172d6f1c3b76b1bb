/*
 * Shows its GameObject only while the current input type matches the flag: only with a controller
 * when the flag is set, otherwise only without one. It subscribes in Start and unsubscribes in
 * OnDestroy, so it keeps reacting while hidden.
 */
using UnityEngine;

public class ShowHideWhenInputChange : MonoBehaviour
{
    [SerializeField]
    private bool showWhenControllerIsConnected;

    void Start()
    {
        VeldeFen.GolfClubWasteland.GameManager.OnInputDeviceChange += ShouldShow;
        ShouldShow(VeldeFen.GolfClubWasteland.GameManager.IsControllerInUse);
    }

    void OnDestroy()
    {
        VeldeFen.GolfClubWasteland.GameManager.OnInputDeviceChange -= ShouldShow;
    }

    private void ShouldShow(bool isController)
    {
        // True exactly when the flag equals isController.
        if ((showWhenControllerIsConnected && isController) || (!showWhenControllerIsConnected && !isController))
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
