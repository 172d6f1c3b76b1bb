/*
 * Vertical touch scroller for lists of ScrollListElement. Elements are stacked top down inside
 * content, and content grows by each element's height. HandleTouch drags content on y and records
 * recent touches in a ring buffer. On release it either flings content with the averaged velocity
 * and then fixes overscroll, or snaps straight back into range. Only one snap or fling coroutine
 * runs at a time, because each one starts by stopping the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using Commons;
using UnityEngine;

public class VerticalScroll : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;
        [SerializeField] private RectTransform content;
        private List<ScrollListElement> elements;
        private Vector2 initialPosition;
        private Vector2 dragStartPos;
        private bool scrolled;
        private Coroutine snapCoroutine;
        /// <summary>
        /// Size of the ring buffer that the release velocity is averaged over.
        /// </summary>
        private readonly int numberOfAverageTOuches = 10;
        /// <summary>
        /// Only created on TouchPhase.Began, so a Began touch must arrive before Moved or Ended
        /// ones.
        /// </summary>
        private Touch[] touches;
        private int touchIndex;
        /// <summary>
        /// Never assigned here, so it stays at 0 and any movement starts the drag.
        /// </summary>
        private float threshold;

        /// <summary>
        /// Sets content width to the viewport and height to 0, then places each element at minus
        /// the height so far. For example, heights 100 and 50 give positions 0 and -100 and a
        /// content height of 150.
        /// </summary>
        public void SetElements(List<ScrollListElement> elements)
        {
            this.elements = elements;
            content.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0f);
            for (int i = 0; i < elements.Count; i++)
            {
                ScrollListElement el = elements[i];
                el.transform.SetParent(content, false);
                el.transform.localPosition = Vector3.zero;
                el.transform.localScale = Vector3.one;
                el.SetPosition(new Vector2(0f, -content.sizeDelta.y));
                content.sizeDelta += new Vector2(0f, el.GetSize().y);

            }
        }

        public void AddElements(ScrollListElement element)
        {
            // Creates the list and resets content height on the first call, so later calls keep
            // appending below the earlier rows.
            if (elements == null)
            {
                 elements = new List<ScrollListElement>();
                content.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0f);
            }
            elements.Add(element);
            
                element.transform.SetParent(content, false);
                element.transform.localPosition = Vector3.zero;
                element.transform.localScale = Vector3.one;
                element.SetPosition(new Vector2(0f, -content.sizeDelta.y));
                content.sizeDelta += new Vector2(0f, element.GetSize().y);

            

        }

        public void HandleTouch(Touch touch)
        {
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    initialPosition = touch.position;
                    dragStartPos = content.anchoredPosition;
                    scrolled = false;
                    // Stops a running fling or snap so the finger takes over the content.
                    if (snapCoroutine != null)
                        StopCoroutine(snapCoroutine);
                    ClearTouches();
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    {
                        if ((touch.position - initialPosition).magnitude > threshold)
                        {
                            scrolled = true;
                        }

                        if (scrolled)
                        {
                            Vector2 moved = touch.position - initialPosition;
                            // The pixel offset is divided by the canvas scale. For example, a 200
                            // px drag at scale 2 moves content by 100 units. Only y is kept.
                            Vector2 newMove = dragStartPos + moved / CanvasScalerScript.scaleFactor;
                            content.anchoredPosition = newMove.y * Vector2.up;
                        }
                        RecordTouch(touch);
                        break;
                    }
                case TouchPhase.Ended:
                    Vector2 velocity = GetTouchesVelocity() / CanvasScalerScript.scaleFactor;
                    // Releases faster than 300 units per second fling the content. Slower releases
                    // only correct overscroll.
                    if (Mathf.Abs(velocity.y) > 300f)
                    {
                        SwipeWithVelocity(velocity);
                    }
                    else
                    {
                        FixRegularOverscroll();
                    }
                    break;
                case TouchPhase.Canceled:
                    // Cancel only logs, so content stays wherever the drag left it.
                    VeldeFen.Debug.Log.D("CANCELED");

                    break;

            }
        }

        private IEnumerator _scrollWithVelocity(float cameraVelocity, float moveTime, System.Action finished = null)
        {
            var startTime = Time.unscaledTime;

            //Scroll view while time not passed.
            float t;
            // The velocity decays linearly to zero over moveTime. The total distance is about half
            // of velocity times moveTime, so 600 over 1 s moves about 300 units.
            while ((t = (Time.unscaledTime - startTime) / moveTime) <= 1)
            {
                //Evaluate how much to have moved.
                var currentMoveChangeAlpha = AnimationCurve.Linear(0, 0, 1, 1).Evaluate(t);
                var currentMove = cameraVelocity * (1 - currentMoveChangeAlpha) * Time.unscaledDeltaTime;
                content.anchoredPosition += currentMove * Vector2.up;
                // Ends the fling early once content is a full viewport past the top or beyond its
                // own height. finished still runs, so the overscroll fix snaps it back.
                if(content.anchoredPosition.y < -rectTransform.sizeDelta.y || content.anchoredPosition.y > content.sizeDelta.y)
                {
                    break;
                }
                yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
            }
            if (finished != null)
                finished();
        }

        private void SnapToFirst()
        {
            if (snapCoroutine != null)
                StopCoroutine(snapCoroutine);
            snapCoroutine = StartCoroutine(_snapToELement(0));
        }

        private void SnapToLast()
        {
            if (snapCoroutine != null)
                StopCoroutine(snapCoroutine);
            // The bottom limit is content height minus viewport height, never below 0. For
            // example, content 1000 and viewport 400 give a target of 600.
            float offset = Mathf.Max(0f, content.sizeDelta.y - rectTransform.sizeDelta.y);
            snapCoroutine = StartCoroutine(_snapToELement(0, 0.7f, null, offset));
        }

        public IEnumerator _snapToELement(int index, float animationTime = 0.7f, System.Action callback = null, float offset = 0f)
        {
            // Indexes past the end are clamped to the last element. An empty list leaves index -1
            // and the lookup below fails.
            if (index > elements.Count - 1)
                index = elements.Count - 1;
            Vector2 newPos = new Vector2(0f, -elements[index].GetPosition().y + offset);
            Vector2 startPos = content.anchoredPosition;
            float startTime = Time.unscaledTime;
            float t = 0f;
            while (t <= 1f)
            {
                content.anchoredPosition = Vector2.Lerp(startPos, newPos, t);
                yield return null;
                t = (Time.unscaledTime - startTime) / animationTime;
            }

            // Sets the exact target, because the last loop step can stop short of t = 1.
            content.anchoredPosition = newPos;

            if (callback != null)
                callback();
        }

        private void SwipeWithVelocity(Vector2 velocity)
        {
            if (snapCoroutine != null)
                StopCoroutine(snapCoroutine);
            snapCoroutine = StartCoroutine(_scrollWithVelocity(velocity.y, 1f, FixRegularOverscroll));
        }

        private void FixRegularOverscroll()
        {
            float pos = content.anchoredPosition.y;
            // Below 0 means content was pulled past the top.
            if (pos < 0)
            {
                SnapToFirst();
            }
            else if (pos > content.sizeDelta.y - rectTransform.sizeDelta.y)
            {
                SnapToLast();
            }
        }

        private Vector2 GetTouchesVelocity()
        {
            Vector2 velocity = Vector2.zero;
            float time = 0f;

            // Slots not yet filled hold a default Touch with zero deltas, so they add nothing. The
            // result is total distance divided by total time.
            foreach (Touch t in touches)
            {
                velocity += t.deltaPosition;
                time += t.deltaTime;
            }
            //For some reason the deltaTime is 0 on some devices
            //So we ignore this case
            if (time == 0)
                return Vector2.zero;

            return velocity / time;
        }


        private void RecordTouch(Touch touch)
        {
            // Overwrites the oldest entry once the buffer wraps, so only the last 10 touches
            // count.
            touches[touchIndex++] = touch;

            if (touchIndex == touches.Length)
            {
                touchIndex = 0;
            }
        }

        private void ClearTouches()
        {
            touches = new Touch[numberOfAverageTOuches];
            touchIndex = 0;
        }
}
