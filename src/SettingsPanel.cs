/*
 * A paged settings panel with a horizontal scroll and a page indicator. ClickedIndex focuses the
 * chosen page's first element, snaps the scroll to it and marks the indicator; SecondarySelect
 * moves one page relative to the current one. Opening restores focus to the last selected page.
 * Close saves the preferences and fades the panel out if it is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : FadePanel
{
    [SerializeField]
    private SettingsScrollIndicator indicator;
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

    [SerializeField] private GridLayoutGroup optionsGridLayout;
    [SerializeField] private Button windowsModeButton;

    public void ShowSettingsPanel()
    {
        this.gameObject.SetActive(true);
        enabled = true;
        AnayliticManager.ReportScreenVisit("settings_panel");
    }

    private void OnEnable()
    {
        exitButt.interactable = true;
        // Clamps a stored index that is past the last page before using it to pick the focus
        // target.
        if(selectedID > settingsElements.Count - 1)
        {
            selectedID = settingsElements.Count - 1;
        }
        uiPanelNavigation.ForceFocus(settingsElements[selectedID].firstToFocus);
    }

    public void Close(System.Action onFinish)
    {
        enabled = false;
        InGameGui.instance.EnableFullScreenScroll();
        GamePrefManager.SaveGame();
        // Fading needs an active object. When the panel is already inactive, onFinish is never
        // called.
        if(gameObject.activeInHierarchy)
        {
            FadeOutContent(() =>
            {
                this.gameObject.SetActive(false);
                onFinish?.Invoke();
            });
        }
        exitButt.interactable = false;
    }

    public void Close()
    {
        Close(null);
    }

    private void Awake()
    {
        // 0.15 inch in pixels, as in the profile panel.
        threshold = Screen.dpi * 0.15f;
    }

    /// <summary>
    /// Hides the window-mode button and sets the grid's constraint count to 2 for the options that
    /// remain.
    /// </summary>
    private void RemoveWindowsModeFromOptions()
    {
        windowsModeButton.gameObject.SetActive(false);
        optionsGridLayout.constraintCount = 2;
    }

    private void Start()
    {
        horizontalScroll.SetElements(settingsElements);
        horizontalScroll.SetButtons();

        indicator.SetSelected(0);
    }

    public void ClickedIndex(int id)
    {
        if (id < 0)
            return;
        // Out-of-range indices are ignored, so paging past either end does nothing.
        if (id > settingsElements.Count - 1)
            return;
        uiPanelNavigation.ForceFocus(settingsElements[id].firstToFocus);
        selectedID = id;
        horizontalScroll.SnapToElement(id, () =>
        {
            horizontalScroll.unlockScroll();
        }, true);
        indicator.SetSelected(id);
    }

    /// <summary>
    /// For example, a direction of -1 on page 0 asks for -1, which ClickedIndex ignores.
    /// </summary>
    public void SecondarySelect(int direction)
    {
        ClickedIndex(selectedID + direction);
    }

    enum State
    {
        IDLE,
        HORIZONTAL,
        VERTICAL
    }
}
