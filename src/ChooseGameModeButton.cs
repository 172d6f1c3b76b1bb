/*
 * Tints extra graphics white or gray by interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseGameModeButton : Button
{
    [SerializeField] private Graphic[] tintedGraphics;

    public void SetInticColor()
    {
        foreach (var graphic in tintedGraphics)
        {
            // Tints update only when this runs, not when interactable changes.
            graphic.color = interactable ? Color.white : Color.gray;
        }
    }
}
