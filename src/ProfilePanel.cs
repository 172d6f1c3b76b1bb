/*
 * A paged settings panel built on a horizontal scroll. Opening it activates and enables it. Close
 * disables Update, restores the full-screen scroll and fades out before deactivating. Update
 * classifies each drag from touch or mouse and forwards vertical ones to the page's own list.
 * ClickedIndex focuses the chosen page's first element and snaps to it, or focuses the exit button
 * for indices past the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePanel : FadePanel
{
    [SerializeField]
    private SettingsHorizontalScroll horizontalScroll;
    [SerializeField]
    private List<ScrollListElement> settingsElements;
    [SerializeField]
    private Button exitButt;
    [SerializeField]
    private UIPanelNavigation uiPanelNavigation;

    private Vector3 previousMousePosition;
    private float threshold;

    private Touch remeberTouchBegan;

    private State currentState;
    private int selectedID;

    private bool isTouchDown;

    private int currentElementIndex;

    public void ShowSettingsPanel()
    {
        this.gameObject.SetActive(true);
        enabled = true;
        AnayliticManager.ReportScreenVisit("settings_panel");
    }

    private void OnEnable()
    {
        exitButt.interactable = true;
    }

    public void Close(System.Action onFinish)
    {
        enabled = false;
        InGameGui.instance.EnableFullScreenScroll();
        FadeOutContent(() =>
        {
            this.gameObject.SetActive(false);
            onFinish?.Invoke();
        });
        // The exit button is disabled straight away while the fade runs; OnEnable re-enables it on
        // the next opening.
        exitButt.interactable = false;
    }

    public void Close()
    {
        Close(null);
    }

    private void Awake()
    {
        // 0.15 inch expressed in pixels, for example 60 px at 400 dpi. Where the DPI is unknown
        // Screen.dpi reports 0, so any movement decides the direction.
        threshold = Screen.dpi * 0.15f;
    }

    private void Start()
    {
        horizontalScroll.SetElements(settingsElements);
        horizontalScroll.SetButtons();
    }

    // Hands a drag that leaves the threshold mostly up or down, from its start to its end, to the vertical list of the page it
    // began on; a drag mostly sideways stays with the horizontal scroll, which reads the pointer itself.
    private void Update()
    {
        // The mouse-up frame still passes through, so an Ended phase is produced and the drag is
        // closed.
        if (Input.touchCount == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            return;
        if (Input.GetMouseButtonDown(0))
            previousMousePosition = Input.mousePosition;
        // Mouse input is turned into a Touch so that both inputs follow one path; its delta is
        // measured from the previous frame's mouse position.
        Touch touch = Input.touchCount > 0 ? Input.GetTouch(0) : new Touch
        {
            position = Input.mousePosition,
            deltaPosition = Input.mousePosition - previousMousePosition,
            deltaTime = Time.unscaledDeltaTime,
            phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : Input.GetMouseButton(0) ? TouchPhase.Moved : TouchPhase.Ended
        };
        previousMousePosition = Input.mousePosition;

        if (touch.phase == TouchPhase.Began)
        {
            isTouchDown = true;
            remeberTouchBegan = touch;
            currentState = State.IDLE;
            // The page nearest the middle when the drag begins is the one that gets vertical
            // drags.
            currentElementIndex = horizontalScroll.CalculateNearestToMiddle();
            return;
        }
        if (!isTouchDown)
            return;
        // The cast yields null for pages that are not scroll elements, which forces HORIZONTAL.
        var page = settingsElements[currentElementIndex] as SettingsHorizontalScrollElement;
        Vector2 moved = touch.position - remeberTouchBegan.position;
        if (currentState == State.IDLE && moved.magnitude > threshold)
        {
            currentState = Mathf.Abs(moved.y) > Mathf.Abs(moved.x) && page != null && page.hasVecticalList ? State.VERTICAL : State.HORIZONTAL;
            // The starting touch is replayed first so the vertical list sees the drag from its
            // origin, not from where the threshold was crossed.
            if (currentState == State.VERTICAL)
                page.PassTouchToVertical(remeberTouchBegan);
        }
        if (currentState == State.VERTICAL)
            page.PassTouchToVertical(touch);
        isTouchDown = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
    }

    public void ClickedIndex(int id)
    {
        if (id < 0)
            return;
        if (id > settingsElements.Count - 1)
        {
            // Count, one past the last page, marks the exit button as selected.
            selectedID = settingsElements.Count;
            uiPanelNavigation.ForceFocus(exitButt.gameObject);
            return;
        }
        uiPanelNavigation.ForceFocus(settingsElements[id].firstToFocus);
        selectedID = id;
        horizontalScroll.SnapToElement(id, () =>
        {
            horizontalScroll.unlockScroll();
        }, true);
    }

    enum State
    {
        IDLE,
        HORIZONTAL,
        VERTICAL
    }
}
