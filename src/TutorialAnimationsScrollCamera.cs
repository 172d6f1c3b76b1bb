/*
 * Shows the mouse or controller scroll hint as a static image. Each coroutine only activates it
 * and then ends.
 */
using System.Collections;
using UnityEngine;

public class TutorialAnimationsScrollCamera : TutorialAnimations
{
    protected override IEnumerator AnimateMouse()
    {
        mouseAnimation.gameObject.SetActive(true);
        yield return null;
    }

    protected override IEnumerator AnimateController()
    {
        controllerAnimation.gameObject.SetActive(true);
        yield return null;
    }
}
