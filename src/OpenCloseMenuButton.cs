/*
 * An animated button that hands out its serialized Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenCloseMenuButton : AnimatedButtons
{
    [SerializeField] private Button button;

    public override Button GetButton()
    {
        return button;
    }
}
