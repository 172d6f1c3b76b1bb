/*
 * Shows or hides its own game object on request.
 */
using UnityEngine;

public class BuyFullGameButton : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
