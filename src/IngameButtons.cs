/*
 * Drives the in-game side menu: a single open button when collapsed, or an animated column of
 * buttons when expanded. The buttons array is used by position: 1 is hidden by
 * HideSwitchToStoryButton, 5 is shown only once the whole game is finished, 7 only when
 * switchToArtbook is set, and 9 is the one held as storyAddButton. ShowButtons places buttons
 * through ShowSwitchToStoryButton or HideSwitchToStoryButton, then rewires up and down navigation
 * so the controller skips hidden buttons. SetRightNavigation lets the level carousel point every
 * button at its own controls.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = UnityEngine.Object;

public class IngameButtons : MonoBehaviour
{
    [SerializeField] TweenFadeButtons[] buttons = null;

    [SerializeField] OpenCloseMenuButton openButton = null;

    [SerializeField] BuyFullGameButton buyFullGameButton = null;

    [SerializeField] SocialUtil wishlistButton;

    [SerializeField] List<Image> buttonBackgrounds;

    [SerializeField] AnimatedButtons radioIndicator;

    [SerializeField] Button exitButton;

    [SerializeField] AssetReference backButtonSprite;

    [SerializeField] Image backButtonImage;

    [SerializeField] Text backButtonText;

    /// <summary>
    /// Collapsed state: the open button animates in, every column button is turned off, and a demo
    /// build hides its purchase button.
    /// </summary>
    public void ShowOnlyOpen()
    {
        gameObject.SetActive(true);
        openButton.gameObject.SetActive(true);
        openButton.AnimateShow();

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(false);
        }

        if (Utils.IsDemoBuild() && buyFullGameButton != null)
        {
            buyFullGameButton.Hide();
        }
    }

    public void ShowButtons(bool showStory)
    {
        bool hasCompletedGame = GamePrefManager.HasFinishedWholeGame();
        bool switchToArtbook = false;
        switchToArtbook = switchToArtbook && hasCompletedGame;

        gameObject.SetActive(true);
        // The GameObject name is appended so that separate panels report separate screens.
        AnayliticManager.ReportScreenVisit("show_buttons_panel" + name);
        if (openButton.gameObject.activeInHierarchy)
        {
            openButton.AnimateHide(() => { openButton.gameObject.SetActive(false); });
        }

        if (Utils.IsDemoBuild() && buyFullGameButton != null)
        {
            buyFullGameButton.Show();
        }

        if (showStory)
        {
            ShowSwitchToStoryButton(hasCompletedGame);
        }
        else
        {
            HideSwitchToStoryButton(hasCompletedGame);
        }

        // When button 5 is present, buttons 4 and 6 link through it; otherwise they link to each
        // other directly.
        if (hasCompletedGame)
        {
            var navigation = buttons[4].GetButton().navigation;
            navigation.selectOnDown = buttons[5].GetButton();
            buttons[4].GetButton().navigation = navigation;
            navigation = buttons[6].GetButton().navigation;
            navigation.selectOnUp = buttons[5].GetButton();
            buttons[6].GetButton().navigation = navigation;
        }
        else
        {
            var navigation = buttons[4].GetButton().navigation;
            navigation.selectOnDown = buttons[6].GetButton();
            buttons[4].GetButton().navigation = navigation;
            navigation = buttons[6].GetButton().navigation;
            navigation.selectOnUp = buttons[4].GetButton();
            buttons[6].GetButton().navigation = navigation;
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            if (!hasCompletedGame && i == 5)
                continue;
            if (!showStory && i == 1)
                continue;
            if (i == 7)
            {
                if (!switchToArtbook)
                    continue;
            }
            // Operator precedence groups this as (demo and not Steam) or (not demo), so the
            // wishlist button can show only in a Steam demo build.
            if (Utils.IsDemoBuild() && AchievementManager.instance.platformTarget != SocialPlatformTarget.Steam || !Utils.IsDemoBuild())
                if (buttons[i].gameObject == wishlistButton.gameObject)
                {
                    buttons[i].gameObject.SetActive(false);
                    continue;
                }

            buttons[i].AnimateShow();
        }

        if (switchToArtbook == false)
        {
            buttons[7].gameObject.SetActive(false);
            // Outside a demo, button 9 is shown with nothing below it, and SetExitButtonNavigable
            // links the lowest active button down to it; a demo chains 6, then 9, then 8.
            if (!Utils.IsDemoBuild())
            {
                var storyAddButton = buttons[9];
                storyAddButton.gameObject.SetActive(true);

                var navigation = storyAddButton.GetButton().navigation;
                navigation.selectOnUp = buttons[6].GetButton();
                navigation.selectOnDown = null;
                storyAddButton.GetButton().navigation = navigation;
                SetExitButtonNavigable();
            }
            else
            {
                var navigation = buttons[6].GetButton().navigation;
                navigation.selectOnDown = buttons[9].GetButton();
                buttons[6].GetButton().navigation = navigation;
                navigation = buttons[9].GetButton().navigation;
                navigation.selectOnUp = buttons[6].GetButton();
                navigation.selectOnDown = buttons[8].GetButton();
                buttons[9].GetButton().navigation = navigation;
                navigation = buttons[8].GetButton().navigation;
                navigation.selectOnUp = buttons[9].GetButton();
                buttons[8].GetButton().navigation = navigation;
            }
        }
        else
        {
            buttons[9].gameObject.SetActive(false);
        }

        // Clearing the selection first makes the next select count as a fresh selection even if
        // button 0 was already selected.
        EventSystem.current?.SetSelectedGameObject(null);
        buttons[0].GetComponent<Button>().Select();
        EventSystem.current?.SetSelectedGameObject(buttons[0]?.gameObject);
        radioIndicator.AnimateShow();
    }

    public void EnableArtbookButton()
    {
        // Only records completion; the next ShowButtons reads it and includes button 5.
        GamePrefManager.FinishedWholeGame();
    }

    /// <summary>
    /// Links 0, 1 and 2 and stacks the buttons 100 apart from 300, or from 350 when 5 is shown. A
    /// skipped index keeps its slot, so without 5 the buttons 0 to 4 sit at 300 down to -100, and 5
    /// and 6 both sit at -200.
    /// </summary>
    private void ShowSwitchToStoryButton(bool showArtbook)
    {
        var navigation = buttons[0].GetButton().navigation;
        navigation.selectOnDown = buttons[1].GetButton();
        buttons[0].GetButton().navigation = navigation;
        navigation = buttons[2].GetButton().navigation;
        navigation.selectOnUp = buttons[1].GetButton();
        buttons[2].GetButton().navigation = navigation;
        float initPos = 300f;
        if (showArtbook)
            initPos += 50;
        int index = 0;
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].activePos = new Vector2(buttons[0].activePos.x, initPos - index * 100);
            buttons[i].tween.rectTransform.anchoredPosition = buttons[i].activePos;
            if (!showArtbook && i == 5)
                continue;

            index++;
        }
        
        // Raises button 9 by 200 above the slot the loop just gave it.
        buttons[9].activePos = new Vector2(buttons[9].activePos.x, buttons[9].activePos.y + 200);
    }

    /// <summary>
    /// Same layout starting at 250, with button 1 also skipped, so buttons 1 and 2 share the slot
    /// at 150.
    /// </summary>
    private void HideSwitchToStoryButton(bool showArtbook)
    {
        var navigation = buttons[0].GetButton().navigation;
        navigation.selectOnDown = buttons[2].GetButton();
        buttons[0].GetButton().navigation = navigation;
        navigation = buttons[2].GetButton().navigation;
        navigation.selectOnUp = buttons[0].GetButton();
        buttons[2].GetButton().navigation = navigation;
        buttons[1].gameObject.SetActive(false);
        float initPos = 250f;
        if (showArtbook)
            initPos += 50;
        int index = 0;
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].activePos = new Vector2(buttons[0].activePos.x, initPos - index * 100);
            buttons[i].tween.rectTransform.anchoredPosition = buttons[i].activePos;
            if (i == 1 || (!showArtbook && i == 5))
                continue;

            index++;
        }
        
        buttons[9].activePos = new Vector2(buttons[9].activePos.x, buttons[9].activePos.y + 200);
    }

    public void SetButtonBackgroundColor(Color color)
    {
        buttonBackgrounds.ForEach(p => { p.color = color; });
    }

    public void CloseButtons()
    {
        // The last button's hide callback keeps the panel active, whereas CloseButtonsAll turns it
        // off.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (i < buttons.Length - 1)
            {
                buttons[i].AnimateHide();
            }
            else
            {
                buttons[i].AnimateHide(() => { gameObject.SetActive(true); });
            }
        }
    }

    public void CloseButtonsAll()
    {
        if (openButton.gameObject.activeInHierarchy)
        {
            openButton.AnimateHide(() => { openButton.gameObject.SetActive(false); });
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            if (i < buttons.Length - 1)
            {
                buttons[i].AnimateHide();
            }
            else
            {
                buttons[i].AnimateHide(() => { gameObject.SetActive(false); });
            }
        }

        radioIndicator.AnimateHide();
    }

    public void SetRightNavigation(Selectable selectable)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            // Skips entries that have no button.
            if (buttons[i].GetButton() == null)
                continue;

            var navigation = buttons[i].GetButton().navigation;
            navigation.selectOnRight = selectable;
            buttons[i].GetButton().navigation = navigation;
        }
    }

    /// <summary>
    /// Loads the back sprite asynchronously; any exception is only logged.
    /// </summary>
    void ConvertExitButtonInBackButton()
    {
        try
        {
            Addressables.LoadAssetAsync<Sprite>(backButtonSprite).Completed += LoadedSprite;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    void LoadedSprite(AsyncOperationHandle<Sprite> handle)
    {
        try
        {
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                backButtonImage.sprite = handle.Result;
                // Multiplying by -1 mirrors the image relative to its current scale.
                backButtonImage.transform.localScale = new Vector3(
                    backButtonImage.transform.localScale.x * -1f,
                    1f,
                    1f);
                backButtonText.text = LocalizationManager.instance.GetLocalizedValue("exitGameLabel");
                // Replacing the event object drops every existing listener, including those set in
                // the inspector, so only BackToMainMenu remains.
                exitButton.onClick = new Button.ButtonClickedEvent();
                exitButton.onClick.AddListener(() => { BackToMainMenu(); });
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public void BackToMainMenu()
    {
        MainMenu.IS_START_UP = true;
        DontDestroyCanvas.ResetingGame();
    }

    /// <summary>
    /// Searches upward from the second-to-last button and links the first active one down to button
    /// 9; with 10 buttons and 8 and 7 inactive, button 6 gets the link.
    /// </summary>
    private void SetExitButtonNavigable()
    {
        for (int i = buttons.Length - 2; i >= 0; i--)
        {
            if (buttons[i].gameObject.activeInHierarchy)
            {
                var navigation = buttons[i].GetButton().navigation;
                navigation.selectOnDown = buttons[9].GetButton();
                buttons[i].GetButton().navigation = navigation;
                break;
            }
        }
    }
}
