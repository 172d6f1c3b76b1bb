/*
 * A horizontal swipe list that lays ScrollListElement objects end to end inside a content
 * RectTransform and moves that content in response to mouse input passed to HandleTouch. A press
 * that lands on any of buttonRects is ignored until it is released. A press that moves less than
 * threshold counts as a click on the element under the pointer. On release, subclasses choose
 * through IsFullscreenAndSnap between two modes. In paging mode, a slow release snaps to the
 * element nearest the viewport middle and a fast one glides a page. In free mode, the content
 * scrolls with momentum and snaps back after overscroll. Every movement coroutine is stored in
 * snapCoroutine, so starting one stops the one before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Commons;
using UnityEngine;

public abstract class SwipeScrollHorizontal : MonoBehaviour
{
    [SerializeField]
    protected RectTransform rectTransform;
    [SerializeField]
    protected RectTransform content;

    /// <summary>
    /// Lowest speed, in canvas units per second, that SnapWithVelocity glides at, keeping the sign
    /// of the flick.
    /// </summary>
    private readonly int minSnapVelocity = 10000;

    private List<ScrollListElement> elements;

    /// <summary>
    /// Ten recent drag samples kept as a ring buffer; the speed on release is their total delta
    /// divided by their total time. The wrap-around follows the array's length.
    /// </summary>
    readonly int numberOfAverageTOuches = 10;
    Touch[] touches = new Touch[10];

    private Coroutine snapCoroutine;
    /// <summary>
    /// False while _snapToELement is animating. SnapToNearest refuses to start a new snap during
    /// that time.
    /// </summary>
    private bool isSnapToElementDone = true;
    private Vector2 dragStartPos;
    /// <summary>
    /// Set only by SnapToElement and cleared by unlockScroll or by a later SnapToElement called
    /// without blocking. While it is set, every input is dropped after the ignore checks.
    /// </summary>
    private bool scrollBlocked = false;
    protected RectTransform[] buttonRects;

    private Vector2 initialPosition;
    int touchIndex = 0;

    int currentIndex;

    /// <summary>
    /// Drag distance in screen pixels, 0.15 inch worked out from Screen.dpi, past which a press
    /// becomes a scroll instead of a click.
    /// </summary>
    private float threshold;

    /// <summary>
    /// Becomes true once the drag passes threshold and stays true until the next press, so the
    /// content keeps following the pointer even if it comes back near where it started.
    /// </summary>
    private bool scrolled;
    /// <summary>
    /// Cleared on enable, so a gesture cut off by disabling the object does not swallow the next
    /// press.
    /// </summary>
    private bool ignoreCurrentTouch;

    /// <summary>
    /// Set by subclasses to drop all input before any other check, including the ignore-state
    /// handling.
    /// </summary>
    protected bool ForceScrollBlocked = false;

    /// <summary>
    /// Raised when a snap animation finishes, and when a paging glide ends with the content still
    /// in range.
    /// </summary>
    public Action SnapIsDone;
    void Awake()
    {
        threshold = Screen.dpi * 0.15f;
    }

    void OnEnable()
    {
        ignoreCurrentTouch = false;
    }

    /// <summary>
    /// Replaces the list and lays elements out from left to right. Each element's centre is placed
    /// at the running content width plus half the element's width, then the content width grows by
    /// that element's width. Example: widths 400 and 600 give centres at 200 and 700 and a content
    /// width of 1000.
    /// </summary>
    public void SetElements(List<ScrollListElement> elements)
    {
        this.elements = elements;
        // The content width starts again from zero, and its height matches the viewport.
        content.sizeDelta = new Vector2(0, rectTransform.sizeDelta.y);
        for (var i = 0; i < elements.Count; i++)
        {
            var element = elements[i];

            element.transform.SetParent(content, false);
            element.transform.localPosition = Vector3.zero;
            element.transform.localScale = Vector3.one;
            element.SetPosition(new Vector2(content.sizeDelta.x + element.GetSize().x / 2f, 0));
            content.sizeDelta += new Vector2(element.GetSize().x, 0);
        }
    }

    /// <summary>
    /// Appends one element after the current last one, using the same layout rule as SetElements. A
    /// missing or empty list also resets the content width first.
    /// </summary>
    public void AddElements(ScrollListElement element)
    {
        if (elements == null || elements.Count == 0)
        {
            elements = new List<ScrollListElement>();
            content.sizeDelta = new Vector2(0, rectTransform.sizeDelta.y);
        }
        elements.Add(element);

        element.transform.SetParent(content, false);
        element.transform.localPosition = Vector3.zero;
        element.transform.localScale = Vector3.one;
        element.SetPosition(new Vector2(content.sizeDelta.x + element.GetSize().x / 2f, 0));
        content.sizeDelta += new Vector2(element.GetSize().x, 0);
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the children stay under content
    /// until then. The content width is not reset here, but AddElements resets it once the list is
    /// empty.
    /// </summary>
    public void ClearElements()
    {
        foreach (Transform child in content.transform)
        {
            Destroy(child.gameObject);
        }

        elements?.Clear();
    }


    /// <summary>
    /// Checks each element for the smallest absolute distance between its centre and the viewport
    /// middle. On a tie the lower index wins. With no elements it returns 0.
    /// </summary>
    public int CalculateNearestToMiddle()
    {
        var nearestIndex = 0;
        var nearestValue = _caluclateElementDistance(0);
        for (var i = 1; i < elements.Count; i++)
        {
            if (Mathf.Abs(_caluclateElementDistance(i)) < Mathf.Abs(nearestValue))
            {
                nearestValue = _caluclateElementDistance(i);
                nearestIndex = i;
            }
        }

        return nearestIndex;
    }

    public void unlockScroll()
    {
        scrollBlocked = false;
    }


    /// <summary>
    /// Turns the mouse button state into a made-up Touch each frame, so mouse input goes through
    /// HandleTouch. Pressing becomes Began, holding becomes Moved and releasing becomes Ended.
    /// </summary>
    protected void Update()
    {
        if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
        {
            Touch touch = new Touch();
            touch.position = Input.mousePosition;
            touch.deltaTime = Time.unscaledDeltaTime;

            if (Input.GetMouseButtonDown(0))
            {
                touch.phase = TouchPhase.Began;
                // Resetting the previous position when the button goes down keeps the first delta
                // at zero, instead of the jump from where the last gesture ended.
                previousMousePosition = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                touch.phase = TouchPhase.Moved;
            }
            else
            {
                touch.phase = TouchPhase.Ended;
            }

            // Subtracting the two Vector3 positions drops z when the result is assigned to the
            // Vector2 delta.
            touch.deltaPosition = Input.mousePosition - previousMousePosition;

            HandleTouch(touch);
            previousMousePosition = Input.mousePosition;
        }
    }

    Vector3 previousMousePosition;

    public void HandleTouch(Touch touch)
    {
        if (ForceScrollBlocked || elements == null || elements.Count == 0)
            return;

        // While a press is being ignored, only Began gets through, so a new press is tested
        // against the button rects again; Ended clears the flag.
        if (ignoreCurrentTouch)
        {
            if (touch.phase == TouchPhase.Ended)
            {
                ignoreCurrentTouch = false;
                return;
            }
            else if (touch.phase == TouchPhase.Began)
            {
            }
            else
            {
                return;
            }
        }

        // Checked after the ignore logic, so a blocked list still clears a pending ignore when the
        // press ends.
        if (scrollBlocked)
            return;

        switch (touch.phase)
        {
            case TouchPhase.Began:
            {
                if (isOverButton(touch.position))
                {
                    ignoreCurrentTouch = true;
                    return;
                }

                ignoreCurrentTouch = false;

                initialPosition = touch.position;

                // The drag is measured from where the content was when the press started, not
                // frame by frame.
                dragStartPos = content.anchoredPosition;
                scrolled = false;
                // Grabbing the list stops any glide or snap that is running and lets SnapToNearest
                // work again.
                if (snapCoroutine != null)
                {
                    StopCoroutine(snapCoroutine);
                    isSnapToElementDone = true;
                }

                ClearTouches();
            }
                break;
            case TouchPhase.Stationary:
            case TouchPhase.Moved:
            {
                if ((touch.position - initialPosition).magnitude > threshold)
                {
                    scrolled = true;
                }

                // Only the horizontal part of the drag is used, divided by the canvas scale factor
                // to turn screen pixels into canvas units, and y is set to 0. Example: a 240 px
                // drag at scale 1.2 moves the content 200 units.
                if (scrolled)
                    content.anchoredPosition = (dragStartPos +
                                                (touch.position - initialPosition) / CanvasScalerScript.scaleFactor).x *
                                               Vector2.right;
                // Samples are recorded before threshold is passed as well, so the speed on release
                // includes the start of the drag.
                RecordTouch(touch);
            }
                break;
            case TouchPhase.Ended:
            {
                Vector2 velocity = GetTouchesVelocity() / CanvasScalerScript.scaleFactor;
                if (!scrolled)
                {
                    // A release that never scrolled and ended within threshold of the press is a
                    // click. The list settles first, then the element under the pointer is
                    // clicked.
                    if ((touch.position - initialPosition).magnitude < threshold)
                    {
                        if (IsFullscreenAndSnap())
                            SnapToNearest();
                        else
                            FixRegularOverscroll();
                        onClicked(touch.position);
                        return;
                    }
                }

                // In paging mode, below 1000 units/s the list snaps to the nearest element;
                // otherwise it glides a page in the direction of the flick. In free mode, above
                // 575 units/s it glides with slowing momentum; otherwise it only corrects
                // overscroll.
                if (IsFullscreenAndSnap())
                {
                    if (Mathf.Abs(velocity.x) < 1000)
                        SnapToNearest();
                    else
                        SnapWithVelocity(velocity);
                }
                else
                {
                    if (Mathf.Abs(velocity.x) > 575)
                        SwipeWithVelocity(velocity);
                    else
                        FixRegularOverscroll();
                }
            }
                break;
        }
    }

    private bool isOverButton(Vector2 position)
    {
        if (buttonRects == null)
            return false;
        for (var i = 0; i < buttonRects.Length; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(buttonRects[i], position))
                return true;
        }

        return false;
    }

    private void onClicked(Vector2 position)
    {
        // Only the first element whose IsInButton accepts the point is clicked.
        var hittedElement = elements.Find(p => p.IsInButton(position));
        if (hittedElement != null)
        {
            hittedElement.Clicked();
        }
    }

    /// <summary>
    /// Uses the viewport width as the page size. Example: width 1000 and content x −2300 give
    /// traveledDist 2300 and page 2. A positive speed moves the content 300 to x −2000. A negative
    /// speed gives 2300 − 3000 = −700, so it moves 700 to x −3000.
    /// </summary>
    private void SnapWithVelocity(Vector2 velocity)
    {
        Debug.Log("SNAP WITH VELOCITY " + velocity.x);
        float sToDest = 0f;
        var traveledDist = -content.anchoredPosition.x;

        // Casting both values to int truncates toward zero. The clamp keeps the page from going
        // below 0 when the content is dragged far right, past its start.
        var page = (int)traveledDist / (int)rectTransform.sizeDelta.x;
        if (page < 0)
            page = 0;
        if (velocity.x > 0)
        {
            sToDest = (traveledDist) - (page) * (rectTransform.sizeDelta.x);
        }
        else
        {
            sToDest = (traveledDist) - (page + 1) * (rectTransform.sizeDelta.x);
        }


        // Raises the speed to at least minSnapVelocity in size while keeping its sign, so a weak
        // flick still travels the whole distance.
        float veloTmp = velocity.x;
        if (veloTmp > 0 && veloTmp < minSnapVelocity)
        {
            veloTmp = minSnapVelocity;
        }
        else if (veloTmp < 0 && veloTmp > -minSnapVelocity)
        {
            veloTmp = -minSnapVelocity;
        }

        if (snapCoroutine != null)
            StopCoroutine(snapCoroutine);
        snapCoroutine = StartCoroutine(_scrollWithVelocity(veloTmp, 1.0f, Mathf.Abs(sToDest), () =>
        {
            // If the glide left the content out of range, a normal snap corrects it; otherwise the
            // glide itself counts as the finished snap.
            float contentX = content.anchoredPosition.x;
            if (contentX < -elements[elements.Count - 1].GetPosition().x + rectTransform.sizeDelta.x ||
                contentX > 0f)
            {
                SnapToNearest();
            }
            else
                SnapIsDone?.Invoke();
        }));
    }

    /// <summary>
    /// Moves the content at cameraVelocity times a factor that falls as the distance covered
    /// approaches s: 1 at the start (the 1.1 is capped), 0.6 halfway, close to 0.1 at the end.
    /// moveTime is not used.
    /// </summary>
    private IEnumerator _scrollWithVelocity(float cameraVelocity, float moveTime, float s, Action finished = null)
    {
        float traveledS = 0f;
        while (traveledS < s)
        {
            var rate = traveledS / s;
            float t = AnimationCurve.Linear(0f, 0f, 1f, 1f).Evaluate(rate);
            float dx = cameraVelocity * Mathf.Min(1f - t + 0.1f, 1f) * Time.unscaledDeltaTime;
            traveledS += Mathf.Abs(dx);
            content.anchoredPosition += dx * Vector2.right;
            if (traveledS > s)
            {
                // Pulls back the overshoot of the last step, so the content ends exactly s from
                // where it started.
                content.anchoredPosition -= ((traveledS - s) * Mathf.Sign(cameraVelocity) * Vector2.right);
            }

            VeldeFen.Debug.Log.W(content.anchoredPosition.x);
            // Stops early once the content origin is more than half a viewport right of the
            // viewport's left side, or once the last element's centre is left of the viewport
            // middle.
            if (content.anchoredPosition.x > rectTransform.sizeDelta.x / 2f ||
                content.anchoredPosition.x < -elements[elements.Count - 1].GetPosition().x +
                rectTransform.sizeDelta.x / 2f)
            {
                break;
            }

            yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
        }

        // Records where the glide stopped, so later SnapLeft and SnapRight calls start from the
        // right place.
        currentIndex = CalculateNearestToMiddle();
        finished?.Invoke();
    }

    /// <summary>
    /// Glides for 1 s of unscaled time, then checks for overscroll.
    /// </summary>
    protected void SwipeWithVelocity(Vector2 velocity)
    {
        if (snapCoroutine != null)
            StopCoroutine(snapCoroutine);
        snapCoroutine = StartCoroutine(_scrollWithVelocity(velocity.x, 1.0f, FixRegularOverscroll));
    }

    /// <summary>
    /// Snaps only when the last element's centre has gone left of the viewport middle or the
    /// content's start has gone right of it. Inside that range the content stays where the swipe
    /// left it.
    /// </summary>
    private void FixRegularOverscroll()
    {
        float contentX = content.anchoredPosition.x;
        if (contentX < -elements[elements.Count - 1].GetPosition().x + rectTransform.sizeDelta.x / 2f ||
            contentX > rectTransform.sizeDelta.x / 2f)
        {
            SnapToNearest();
        }
    }

    /// <summary>
    /// Moves by cameraVelocity times a factor that falls linearly from 1 to 0 over moveTime, so it
    /// covers about velocity × moveTime / 2. Example: 1000 units/s for 1 s covers about 500 units.
    /// </summary>
    private IEnumerator _scrollWithVelocity(float cameraVelocity, float moveTime, Action finished = null)
    {
        float startTime = Time.unscaledTime;

        var rate = (Time.unscaledTime - startTime) / moveTime;
        while (rate <= 1f)
        {
            float t = AnimationCurve.Linear(0f, 0f, 1f, 1f).Evaluate(rate);
            float dx = (cameraVelocity) * (1f - t) * Time.unscaledDeltaTime;
            content.anchoredPosition += dx * Vector2.right;

            // Stops early when content x is greater than the viewport width, or less than the
            // viewport width minus the last element's position.
            if (content.anchoredPosition.x > rectTransform.sizeDelta.x ||
                content.anchoredPosition.x < -elements[elements.Count - 1].GetPosition().x + rectTransform.sizeDelta.x)
            {
                break;
            }

            yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
            rate = (Time.unscaledTime - startTime) / moveTime;
        }

        finished?.Invoke();
    }

    /// <summary>
    /// Empty slots are default Touches with zero delta and zero time, so they add nothing to the
    /// sums. Example: 5 samples of 20 px over 0.016 s each give 100 / 0.08 = 1250 px/s. Returns
    /// zero when no time was recorded.
    /// </summary>
    Vector2 GetTouchesVelocity()
    {
        Vector2 dist = Vector2.zero;
        float time = 0f;
        foreach (var touch in touches)
        {
            dist += touch.deltaPosition;
            time += touch.deltaTime;
        }

        if (time == 0)
            return Vector2.zero;
        return dist / time;
    }

    void RecordTouch(Touch touch)
    {
        // Once ten samples are stored, each new one overwrites the oldest.
        touches[touchIndex++] = touch;
        if (touchIndex == touches.Length)
            touchIndex = 0;
    }

    void ClearTouches()
    {
        touches = new Touch[numberOfAverageTOuches];
        touchIndex = 0;
    }

    /// <summary>
    /// Unlike ClearElements, this empties the list and resets the content width but leaves the
    /// child objects in place.
    /// </summary>
    protected void ResetElements()
    {
        elements = new List<ScrollListElement>();
        content.sizeDelta = new Vector2(0, rectTransform.sizeDelta.y);
    }


    #region Snap

    /// <summary>
    /// Asked on every release, including clicks, to choose between paging element by element and
    /// free scrolling.
    /// </summary>
    protected abstract bool IsFullscreenAndSnap();

    /// <summary>
    /// Ignored while a snap is animating, so calling it again does not restart the snap. A glide
    /// stored in snapCoroutine is stopped before the new snap starts.
    /// </summary>
    public void SnapToNearest()
    {
        if (!isSnapToElementDone)
        {
            return;
        }

        if (snapCoroutine != null)
        {
            StopCoroutine(snapCoroutine);
            isSnapToElementDone = true;
        }

        currentIndex = CalculateNearestToMiddle();
        snapCoroutine = StartCoroutine(_snapToELement(currentIndex));
    }

    /// <summary>
    /// Unlike SnapToNearest, this interrupts a snap that is already running. blockScroll true locks
    /// input until unlockScroll is called; false also unlocks it.
    /// </summary>
    public void SnapToElement(int index, Action callback = null, bool blockScroll = false)
    {
        scrollBlocked = blockScroll;
        if (snapCoroutine != null)
        {
            StopCoroutine(snapCoroutine);
            isSnapToElementDone = true;
        }

        currentIndex = index;
        snapCoroutine = StartCoroutine(_snapToELement(index, callback: callback));
    }

    public void SnapToElementInstant(int index)
    {
        // Only indices past the end are clamped, to the last element; the jump happens at once,
        // with no animation or SnapIsDone.
        if (index >= elements.Count)
            index = elements.Count - 1;
        currentIndex = index;
        content.anchoredPosition = new Vector2(rectTransform.sizeDelta.x / 2 - elements[index].GetPosition().x, 0);
    }

    /// <summary>
    /// Moves the content over animationTime seconds of unscaled time to the position that puts the
    /// element's centre in the viewport middle. Example: width 1000 and an element at 700 give x =
    /// 500 − 700 = −200.
    /// </summary>
    public IEnumerator _snapToELement(int index, float animationTime = 0.3f, Action callback = null)
    {
        isSnapToElementDone = false;
        Vector2 newPos = new Vector2(rectTransform.sizeDelta.x / 2 - elements[index].GetPosition().x, 0);
        Vector2 startPos = content.anchoredPosition;
        float startTime = Time.unscaledTime;
        var rate = 0f;
        while (rate <= 1)
        {
            content.anchoredPosition = Vector2.Lerp(startPos, newPos, rate);
            yield return null;
            rate = (Time.unscaledTime - startTime) / animationTime;
        }

        content.anchoredPosition = newPos;
        // The callback runs first, then SnapIsDone. The done flag is set back last, so a
        // SnapToNearest call from either of them is ignored.
        callback?.Invoke();
        SnapIsDone?.Invoke();
        isSnapToElementDone = true;
    }

    /// <summary>
    /// Steps from currentIndex even if a snap is still running, using the same 0.3 s animation as
    /// SnapToElement.
    /// </summary>
    public void SnapLeftInstant(Action callback = null)
    {
        if (currentIndex > 0)
            SnapToElement(currentIndex - 1, callback);
    }

    public void SnapRightInstant(Action callback = null)
    {
        if (currentIndex < elements.Count - 1)
            SnapToElement(currentIndex + 1, callback);
    }

    /// <summary>
    /// Moves only when the list rests at currentIndex, meaning the element nearest the middle is
    /// the recorded one. Returns whether a snap was started.
    /// </summary>
    public bool SnapLeft(Action callback = null)
    {
        if (CalculateNearestToMiddle() == currentIndex && currentIndex > 0)
        {
            SnapToElement(currentIndex - 1, callback);
            return true;
        }

        return false;
    }

    public bool SnapRight(Action callback = null)
    {
        if (CalculateNearestToMiddle() == currentIndex && currentIndex < elements.Count - 1)
        {
            SnapToElement(currentIndex + 1, callback);
            return true;
        }

        return false;
    }


    #endregion

    /// <summary>
    /// Signed distance from the element's centre, in viewport coordinates, to the viewport middle;
    /// it is positive when the element is left of the middle. Example: width 1000, content x −200
    /// and an element at 700 give 500 − 500 = 0.
    /// </summary>
    float _caluclateElementDistance(int index)
    {
        if (elements.Count == 0)
            return 0f;
        index = Math.Min(index, elements.Count);
        return rectTransform.sizeDelta.x / 2 - (content.anchoredPosition.x + elements[index].GetPosition().x);
    }
}
