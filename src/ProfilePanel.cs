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
        exitButt.interactable = false;
    }

    public void Close()
    {
        Close(null);
    }

    private void Awake()
    {
        threshold = Screen.dpi * 0.15f;
    }

    private void Start()
    {
        horizontalScroll.SetElements(settingsElements);
        horizontalScroll.SetButtons();
    }

    public void ClickedIndex(int id)
    {
        if (id < 0)
            return;
        if (id > settingsElements.Count - 1)
        {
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
