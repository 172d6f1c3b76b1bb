/*
 * Gives animated buttons a base whose transitions finish at once by running the callback, so
 * subclasses override only the ones they animate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class AnimatedButtons : MonoBehaviour
{
    public virtual Button GetButton()
    {
        // Returns null unless a subclass overrides it.
        return null;
    }

    public virtual void AnimateToActive(Action callback = null)
    {
        callback?.Invoke();
    }

    public virtual void AnimateToInactive(Action callback = null)
    {
        callback?.Invoke();
    }

    public virtual void AnimateShow(Action callback = null)
    {
        callback?.Invoke();
    }

    public virtual void AnimateHide(Action callback = null)
    {
        callback?.Invoke();
    }
}
