/*
 * Shows the game's levels as a horizontal carousel of entries that snap into place. It keeps one
 * start/reset button, a position label and the arrow buttons in step with whichever entry is
 * nearest the middle. SetUp builds entries from level 0 up to the first level with a zero score,
 * or up to the last level when every level has a score, and in demo builds it stops at the demo
 * limit. Refresh, AddElement and SetLevel grow that list later without rebuilding it. The arrow
 * buttons call back in here for single steps, held scrolling and release, and every scroll path
 * hides the start/reset button until ActivateButton shows it again and UpdateNavigation rewires
 * controller navigation.
 */
using System;
using System.Collections.Generic;
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FullScreenLevelScroll : SwipeScrollHorizontal
{
    [SerializeField] FullScreenLevelScrollElement levelPrefab = null;

    [SerializeField] Text positionText = null;

    [SerializeField] HorziontalScrollIndicator dots = null;

    [SerializeField] ScrollButton leftScrollButton = null;

    [SerializeField] ScrollButton rightScrollButton = null;

    [SerializeField] Button skipLevelButton = null;

    [SerializeField] Button startResetLevelButton = null;

    [SerializeField] RectTransform startResetButtonGroup;

    [SerializeField] Text startRestText = null;

    [SerializeField] Image startResetImage = null;

    [SerializeField] Sprite startImage = null;

    [SerializeField] Sprite resetImage = null;

    [SerializeField] IngameButtons ingameButtons;

    [SerializeField] UIPanelNavigation uiPanelNavigation;

    /// <summary>
    /// Speed that a one-step snap gives to velocity, with the sign picking the direction.
    /// </summary>
    const float MIN_VELOCITY = 10000f;
    
    const float MAX_VELOCITY = 50000f;
    
    const float SCROLL_ACCELERATION = 1000f;

    /// <summary>
    /// Shared by snaps and held scrolls: a snap resets it to plus or minus MIN_VELOCITY, and each
    /// held-scroll call nudges it by the frame time before it is passed to SwipeWithVelocity.
    /// </summary>
    Vector2 velocity;

    /// <summary>
    /// Size given to every entry; its width matches the 1200 that SetUp gives the scroll rect.
    /// </summary>
    private Vector3 elementSize = new Vector3(1200, 1080, 0);

    /// <summary>
    /// Entries in level order, so index i holds level i; null until SetUp, Refresh or SetLevel
    /// creates it, and RefreshLevels and EnableAllButtons expect it to exist.
    /// </summary>
    List<FullScreenLevelScrollElement> listLevels = null;

    void Start()
    {
        // A tap snaps one entry, holding scrolls, and releasing snaps to the nearest entry and
        // brings the start/reset button back.
        leftScrollButton.snapToNext = SnapToLeft;
        rightScrollButton.snapToNext = SnapToRight;
        leftScrollButton.scrollToNext = ScrollToLeft;
        rightScrollButton.scrollToNext = ScrollToRight;
        leftScrollButton.stopScrollToNext = StopScrollToNext;
        rightScrollButton.stopScrollToNext = StopScrollToNext;

        LocalizationManager.instance.onLanguageChange += ReloadText;

        // Rebuilds the group's layout at once so its size matches its current content.
        LayoutRebuilder.ForceRebuildLayoutImmediate(startResetButtonGroup);
    }

    void OnDestroy()
    {
        // Unsubscribes so the language event no longer calls into this destroyed object.
        LocalizationManager.instance.onLanguageChange -= ReloadText;
    }

    public void StartLevel()
    {
        // Attached by ActivateButton when the centred entry is not the level already loaded.
        InGameGui.instance.OnLevelSelect(CalculateNearestToMiddle());
    }

    public void ResetLevel()
    {
        InGameGui.instance.ReloadLevel();
    }


    private void ActivateButton()
    {
        int centralLevel = CalculateNearestToMiddle();
        // Clamps into the level range so the label and navigation use a real index; with 12
        // levels, -1 becomes 0 and 12 becomes 11.
        centralLevel = Math.Min(Mathf.Max(0, centralLevel), GameManager.Levels.Count - 1);
        int currentLevelSelected = GameManager.instance.GetCurrentLevelIndex();
        if (centralLevel == currentLevelSelected)
        {
            startRestText.text = LocalizationManager.instance.GetLocalizedValue("resetLevel_label");
            startResetImage.sprite = resetImage;
            // Clearing before adding keeps runtime listeners from piling up, since this runs after
            // every snap.
            startResetLevelButton.onClick.RemoveAllListeners();
            startResetLevelButton.onClick.AddListener(ResetLevel);
        }
        else
        {
            startResetImage.sprite = startImage;
            startRestText.text = LocalizationManager.instance.GetLocalizedValue("playLevel_label");
            startResetLevelButton.onClick.RemoveAllListeners();
            startResetLevelButton.onClick.AddListener(StartLevel);
        }

        startResetLevelButton.gameObject.SetActive(true);
        // UpdateNavigation below also hides the button in iron mode.
        startResetLevelButton.interactable = !GamePrefManager.IsIronModeSelected();
        // One-based position, e.g. centred index 2 of 10 levels reads as a bold 3 followed by /
        // 10.
        positionText.text = "<b>" + (centralLevel + 1) + "</b> / " + GameManager.Levels.Count;
        UpdateNavigation(centralLevel);
    }

    private void DisableButton()
    {
        startResetLevelButton.gameObject.SetActive(false);
    }

    void StopScrollToNext()
    {
        SnapToNearest();
        ActivateButton();
    }

    /// <summary>
    /// Passes ActivateButton to SnapLeft; when SnapLeft returns true the button is hidden and
    /// velocity is set rightward. The label is updated right away from the current nearest entry.
    /// </summary>
    public void SnapToLeft()
    {
        // Resets each entry's level to its index and reloads its text before the view moves.
        RefreshLevels();
        if (SnapLeft(ActivateButton))
        {
            DisableButton();
            velocity = Vector2.right * MIN_VELOCITY;
        }
        
        int centralLevel = CalculateNearestToMiddle();
        positionText.text = "<b>" + (centralLevel + 1) + "</b> / " + GameManager.Levels.Count;
    }
    public void SnapToRight()
    {
        RefreshLevels();
        if (SnapRight(ActivateButton))
        {
            DisableButton();
            velocity = -Vector2.right * MIN_VELOCITY;
        }
        int centralLevel = CalculateNearestToMiddle();
        positionText.text = "<b>" + (centralLevel + 1) + "</b> / " + GameManager.Levels.Count;
    }

    void ScrollToLeft()
    {
        RefreshLevels();
        DisableButton();
         // Uses unscaled time, so held scrolling still builds speed while the game's time scale is
         // zero.
         velocity += Vector2.right * Time.unscaledDeltaTime;
         SwipeWithVelocity(velocity);
    }

    void ScrollToRight()
    {
        RefreshLevels();
        DisableButton();
        velocity -= Vector2.right * Time.unscaledDeltaTime;
        SwipeWithVelocity(velocity);
    }

    protected override bool IsFullscreenAndSnap() => true;

    /// <summary>
    /// Rebuilds the carousel from scratch and jumps to the given level without animation; the
    /// callback goes to each entry and is fired with its level when that entry is clicked.
    /// </summary>
    public void SetUp(int level, Action<int> callback)
    {
        buttonRects = InGameGui.instance.buttonLisctForScrolls;
        listLevels = new List<FullScreenLevelScrollElement>();

        ClearElements();
        rectTransform.sizeDelta = new Vector2(1200, Screen.height);
        // Defaults to the last index; the loop below lowers it to the first level with a zero
        // score, e.g. with scores 5, 3, 0, 0 it becomes 2 and levels 0 to 2 are shown.
        int minLevelIndex = GameManager.instance.GetSceneListItems().Count - 1;
        for (int i = 0; i < GameManager.instance.GetSceneListItems().Count; i++)
        {
            if (GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) == 0)
            {
                minLevelIndex = i;
                break;
            }

            if (i == GameManager.instance.GetSceneListItems().Count - 1)
            {
                minLevelIndex = i;
            }
            
        }
        // Inclusive bound, so the first level with no score still gets an entry.
        for (var i = 0; i <= minLevelIndex; i++)
        {
            if (i >= Utils.NUM_OF_DEMO_LEVELS && Utils.IsDemoBuild())
                break;
            var listElement = Instantiate(levelPrefab);
            listElement.SetSize(elementSize);
            AddElements(listElement);
            listLevels.Add(listElement);
            listElement.gameObject.SetActive(true);
            listElement.SetUp(i, callback);
        }

        // In a demo build, a request past the demo range lands on the last demo entry.
        if (level >= Utils.NUM_OF_DEMO_LEVELS && Utils.IsDemoBuild())
        {
            SnapToElementInstant(Utils.NUM_OF_DEMO_LEVELS - 1);
            return;
        }
        SnapToElementInstant(level);
    }

    /// <summary>
    /// Appends one entry. Callers pass listLevels.Count so that index and level stay equal. In demo
    /// builds, levels past the demo range are ignored, so Refresh and SetLevel clamp their target
    /// first, otherwise their while loops could not grow the list.
    /// </summary>
    public void AddElement(int level, Action<int> callback)
    {
        if (level >= Utils.NUM_OF_DEMO_LEVELS && Utils.IsDemoBuild())
            return;
        var listElement = Instantiate(levelPrefab);
        listElement.SetSize(elementSize);
        AddElements(listElement);
        listLevels.Add(listElement);
        listElement.gameObject.SetActive(true);
        listElement.SetUp(level, callback);
    }

    /// <summary>
    /// Adds entries for newly unlocked levels without touching existing ones or moving the view; it
    /// returns at once when there are no levels.
    /// </summary>
    public void Refresh(Action<int> callback)
    {
        int total = GameManager.instance.GetSceneListItems().Count;
        if (total <= 0)
            return;

        int minLevel = total - 1;
        for (int i = 0; i < total; i++)
        {
            if (GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) == 0)
            {
                minLevel = i;
                break;
            }

            if (i == GameManager.instance.GetSceneListItems().Count - 1)
            {
                minLevel = i;
            }
            
        }
        
        // Creates the list when this runs before SetUp, clearing any elements the base scroll
        // already holds.
        if (listLevels == null)
        {
            listLevels = new List<FullScreenLevelScrollElement>();
            ClearElements();
        }
        if (minLevel >= Utils.NUM_OF_DEMO_LEVELS && Utils.IsDemoBuild())
            minLevel = Utils.NUM_OF_DEMO_LEVELS - 1;
        // E.g. with 3 entries and minLevel 4, levels 3 and 4 are added.
        while (minLevel >= listLevels.Count)
        {
            AddElement(listLevels.Count, callback);
        }
    }

    public void RefreshLevels()
    {
        for (int i = 0; i < listLevels.Count; i++)
        {
            listLevels[i].ReloadText(i);
        }
    }
        
    /// <summary>
    /// Makes sure entries reach the level, jumps there without animation and refreshes the button
    /// state. By default the centred entry's button is turned off after all the others were turned
    /// on.
    /// </summary>
    public void SetLevel(int level, Action<int> callback, bool disableButton = true)
    {
        if (listLevels == null)
        {
            listLevels = new List<FullScreenLevelScrollElement>();
            ClearElements();
        }
        if (level >= Utils.NUM_OF_DEMO_LEVELS && Utils.IsDemoBuild())
            level = Utils.NUM_OF_DEMO_LEVELS - 1;
        while (level >= listLevels.Count)
        {
            AddElement(listLevels.Count, callback);
        }

        EnableAllButtons();
        SnapToElementInstant(level);
        if (disableButton)
            listLevels[level].EnableButton(false);
        ActivateButton();
    }

    public void SetPos(float pos)
    {
        // Moves the whole scroll vertically by a fraction of its own height, e.g. pos 0.5 with
        // height 1080 gives y 540.
        rectTransform.anchoredPosition = new Vector2(0, rectTransform.sizeDelta.y * pos);
    }

    public void EnableAllButtons()
    {
        listLevels.ForEach(o => { o.EnableButton(true); });
    }

    void Update()
    {
    }

    private void UpdateNavigation(int currentLevelSelected)
    {
        if (GamePrefManager.IsIronModeSelected())
        {
            leftScrollButton.gameObject.SetActive(false);
            rightScrollButton.gameObject.SetActive(false);
            startResetLevelButton.gameObject.SetActive(false);
            skipLevelButton.gameObject.SetActive(false);
            return;
        }
        
        // If an arrow is about to hide while it has focus, focus moves to start/reset first so the
        // controller keeps a selection.
        if(currentLevelSelected<=0 && EventSystem.current.currentSelectedGameObject == leftScrollButton.GetButton().gameObject)
        {
            uiPanelNavigation.ForceFocus(startResetLevelButton.gameObject);
        }

        if (currentLevelSelected >= listLevels.Count-1 && EventSystem.current.currentSelectedGameObject == rightScrollButton.GetButton().gameObject)
        {
            uiPanelNavigation.ForceFocus(startResetLevelButton.gameObject);
        }
            
        // An arrow shows only if an entry exists on that side; with 5 entries, index 4 hides the
        // right arrow.
        leftScrollButton.gameObject.SetActive(currentLevelSelected>0);
        rightScrollButton.gameObject.SetActive(currentLevelSelected<listLevels.Count-1);
        
        if(leftScrollButton.gameObject.activeInHierarchy)
        {

            // The side menu's right move goes to the left arrow when it is visible, otherwise to
            // start/reset.
            ingameButtons.SetRightNavigation(leftScrollButton.GetButton());
            
            var navigation = startResetLevelButton.navigation;
            navigation.selectOnLeft = leftScrollButton.GetButton();
            startResetLevelButton.navigation = navigation;
            
        }
        else
        {
            ingameButtons.SetRightNavigation(startResetLevelButton);
                
            var navigation = startResetLevelButton.navigation;
            // Copies the hidden arrow's own left target so that navigation passes over it.
            navigation.selectOnLeft = leftScrollButton.GetButton().navigation.selectOnLeft;
            startResetLevelButton.navigation = navigation;
        }
        
        
        // The skip button appears only at the last entry, and only when InGameGui allows it;
        // start/reset's right move then goes to skip instead of the arrow.
        if (InGameGui.instance.ShouldShowSkipButton() && !rightScrollButton.gameObject.activeInHierarchy)
        {
            skipLevelButton.gameObject.SetActive(true);
            var navigation = startResetLevelButton.navigation;
            navigation.selectOnRight = skipLevelButton;
            startResetLevelButton.navigation = navigation;
        }
        else
        {
            skipLevelButton.gameObject.SetActive(false);
            var navigation = startResetLevelButton.navigation;
            navigation.selectOnRight = rightScrollButton.GetButton();
            startResetLevelButton.navigation = navigation;
        }
    }

    void ReloadText()
    {
        int centralLevel = CalculateNearestToMiddle();

        int currentLevelSelected = GameManager.instance.GetCurrentLevelIndex();
        if (centralLevel == currentLevelSelected)
        {
            startRestText.text = LocalizationManager.instance.GetLocalizedValue("resetLevel_label");
        }
        else
        {
            startRestText.text = LocalizationManager.instance.GetLocalizedValue("playLevel_label");
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(startResetButtonGroup);
    }
}
