/*
 * Animates an extendable arm that pulls its bottom part up when the zuckoTransform object comes
 * within 3 units, then extends again once it is more than 3 units away. Collapse and Expand
 * restart one MoveSmooth coroutine, which eases the bottom object's local position and the sprite
 * size, and they swap the collider offset at once. FixedUpdate only re-expands hands it collapsed
 * itself (evasing); a hand collapsed from outside through Collapse stays collapsed until Expand or
 * Toggle is called.
 */
using System.Collections;
using UnityEngine;

public class CarryingBarrelHand : MonoBehaviour
{
    [SerializeField] private BoxCollider2D boxCollider2;
    [SerializeField] private SpriteRenderer baseSR;
    [SerializeField] private GameObject bottom;
    [SerializeField] private Transform rootPosition;
    [SerializeField] private Transform topPosition;
    [SerializeField] private Transform bottomPosition;
    [SerializeField] private Transform zuckoTransform;

    readonly private AnimationCurve smoothAnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    private bool expanded;
    private bool evasing;


    private Vector2 collapsedSize;
    private Vector2 expandedSize;

    private Vector2 colliderOffsetExpanded;
    private Vector2 colliderOffsetCollapsed;
    Coroutine coroutine;

    private void Start()
    {
        expanded = true;
        evasing = false;

        // Ratio of the bottom's to the top's height above the root, which is used to shrink the
        // sprite. Example: root at y 0, top at 1, bottom at 2 gives 2, so a sprite 4 units tall
        // collapses to 2. Top must not sit at the root height.
        float scaleXY = (bottomPosition.localPosition.y - rootPosition.localPosition.y) / (topPosition.localPosition.y - rootPosition.localPosition.y);
        collapsedSize = new Vector2(baseSR.size.x, baseSR.size.y / scaleXY);
        expandedSize = baseSR.size;

        colliderOffsetExpanded = boxCollider2.offset;
        // The collapsed collider is shifted up by the world-space height between top and bottom.
        colliderOffsetCollapsed = boxCollider2.offset + (topPosition.position.y - bottomPosition.position.y) * Vector2.up;
    }

    private void FixedUpdate()
    {
        if (expanded || evasing)
        {
            if (evasing)
            {
                if ((zuckoTransform.position - transform.position).magnitude > 3)
                {
                    Expand();
                    evasing = false;
                }
            }
            else
            {
                if ((zuckoTransform.position - transform.position).magnitude < 3)
                {
                    Collapse();
                    evasing = true;
                }
            }
        }
    }

    public void Collapse(float time = 0.2f)
    {
        // Only one resize may run at a time; otherwise two coroutines would fight over position
        // and size.
        if (coroutine != null)
        {
            this.StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(MoveSmooth(topPosition.localPosition, collapsedSize, time));
        boxCollider2.offset = colliderOffsetCollapsed;
        expanded = false;
        evasing = false;
    }

    public void Expand(float time = 0.4f)
    {
        if (coroutine != null)
        {
            this.StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(MoveSmooth(bottomPosition.localPosition, expandedSize, time));
        boxCollider2.offset = colliderOffsetExpanded;
        expanded = true;
    }

    internal void Toggle()
    {
        if (expanded)
        {
            Collapse();
        }
        else
        {
            Expand();
        }
    }

    IEnumerator MoveSmooth(Vector3 newPosition, Vector2 newSize, float moveTime)
    {
        float startTime = Time.time;
        Vector3 startPosition = bottom.transform.localPosition;
        Vector3 deltaPosition = newPosition - startPosition;
        Vector2 startSize = baseSR.size;
        Vector2 delatSize = newSize - startSize;
        float timeRatio;

        // With moveTime 0 the first ratio is 0/0, which is NaN and fails the test, so the loop is
        // skipped and the final values are set right away.
        while ((timeRatio = (Time.time - startTime) / moveTime) <= 1f)
        {
            float progress = smoothAnimationCurve.Evaluate(timeRatio);
            bottom.transform.localPosition = startPosition + deltaPosition * progress;
            baseSR.size = startSize + delatSize * progress;
            yield return null;
        }
        // Once the ratio passes 1, the loop exits and the exact targets are set, so any overshoot
        // from the last frame is removed.
        bottom.transform.localPosition = newPosition;
        baseSR.size = newSize;
    }
}
