/*
 * Base for tutorial hints that show either a mouse or a controller animation. ShowAnimation stops
 * any running hint, hides both, and starts the subclass coroutine for the chosen input. The
 * parameterless form asks GameManager.IsControllerInUse which input to use.
 */
using System.Collections;
using UnityEngine;

public class TutorialAnimations : MonoBehaviour
{
    protected Coroutine animationCoroutine;
    [SerializeField] protected GameObject mouseAnimation;
    [SerializeField] protected GameObject controllerAnimation;


    /// <summary>
    /// Both colours are white, so lerping between them only changes alpha.
    /// </summary>
    protected Color fullColor = new Color(1, 1, 1, 1);
    protected Color noColor = new Color(1, 1, 1, 0);

    public virtual void ShowAnimation()
    {
        if (animationCoroutine != null)
            StopCoroutine(animationCoroutine);

        mouseAnimation.gameObject.SetActive(false);
        controllerAnimation.gameObject.SetActive(false);
        // Unity cannot start a coroutine on an inactive object, so in that case the call ends with
        // both hints hidden.
        if (!gameObject.activeInHierarchy) return;

        if (VeldeFen.GolfClubWasteland.GameManager.IsControllerInUse)
            animationCoroutine = StartCoroutine(AnimateController());
        else
            animationCoroutine = StartCoroutine(AnimateMouse());
    }

    public void ShowAnimation(bool isController)
    {
        if (animationCoroutine != null)
            StopCoroutine(animationCoroutine);

        mouseAnimation.gameObject.SetActive(false);
        controllerAnimation.gameObject.SetActive(false);
        if (!gameObject.activeInHierarchy) return;

        if (isController)
            animationCoroutine = StartCoroutine(AnimateController());
        else
            animationCoroutine = StartCoroutine(AnimateMouse());
    }

    protected virtual IEnumerator AnimateMouse()
    {
        yield break;
    }

    protected virtual IEnumerator AnimateController()
    {
        yield break;
    }

    /// <summary>
    /// Disabling the object also stops its coroutines, so both hints are hidden here as well.
    /// </summary>
    private void OnDisable()
    {
        controllerAnimation.gameObject.SetActive(false);
        mouseAnimation.gameObject.SetActive(false);
    }
}
