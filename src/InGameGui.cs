/*
 * Runs the game's persistent UI: the first instance to start registers itself as the static
 * singleton, survives scene loads and destroys later copies. Each scene load stops any pending
 * level start, tints the menu background, finds the scene's camera controller and input source,
 * and starts the level one frame later. Opening and closing the menu drive a camera transition
 * whose progress fades the background and slides the full-screen level scroll. The isInTransition
 * flag, IsInMenu and the panel navigation stack are shared by the menu, Cancel and Select paths,
 * so transitions must finish before another menu change is accepted. Strike counts fed through
 * UpdateScore decide when skipping a level is offered.
 */
using UnityEngine;
using UnityEngine.UI;
using com.veldefen.input;
using VeldeFen.Debug;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Commons;
using VeldeFen;
using VeldeFen.GolfClubWasteland;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using VeldeFen.GolfClubWasteland.GUI.UIElements;
using JetBrains.Annotations;
using UnityEngine.Events;

/// <summary>
/// UI
/// </summary>
public class InGameGui : FadePanel, IMenuInput {
    /// <summary>
    /// Name of the animation file which plays when the play clicks with the second
    /// ball on the select level scroll
    /// </summary>
    private const string splashAnimationName = "CirpcleSplash 1";
    /// <summary>
    /// Animation clip played by PlaySplashReverseDouble, which also hides the shoot indicator
    /// before playing it.
    /// </summary>
    private const string splashReverseDoubleAnimationName = "CirpcleSplash 1-REVERSE_DOUBLE";
    /// <summary>
    /// Number of strikes above par at which skipping is offered; with a par of 3 the skip label and
    /// button appear from the 8th strike on.
    /// </summary>
    private const int showSkipStrikeLimit = 5;

    // Save the position of the ball when pressed the the second time, to show the splash animation, the
    // ball would be left behind otherwise becaus the level scrolling has started by this time
    private Vector3 currentPosition;

    /// <summary>
    /// Its interactable flag is the inverse of isInTransition and is set only through
    /// SetInTransition.
    /// </summary>
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Most important buttons to scroll together
    /// </summary>
    [SerializeField]
    public RectTransform[] buttonLisctForScrolls;

    /// <summary>
    /// Indexed by integer casts of ColorConsts.MenuColor in OnSceneLoaded and SetUpStorySplash, and
    /// by indices 0 to 3 in ChangeBackgroundColor, so it needs at least four entries.
    /// </summary>
    [SerializeField]
    private Color[] menuColors;

    /// <summary>
    /// Background of menu
    /// </summary>
    [SerializeField]
    private Image menuBackground;

    /// <summary>
    /// Side overlay shown while the menu is open; after the menu camera move it takes the
    /// background colour and fades in, and it is hidden again on level load and menu close.
    /// </summary>
    [SerializeField]
    private Image overlayLeft;

    [SerializeField]
    private Image overlayRight;

    /// <summary>
    /// Called when UI is selected, after it is selected it will invoke and press the button
    /// </summary>
    public static event Action OnUISelect;

    /// <summary>
    /// Called when <see cref="MouseMoved"/> changed
    /// </summary>
    public static event Action<bool> OnMouseMovedChanged;

    /// <summary>
    /// Raised with true when the menu or artbook opens and with false when a level starts or the
    /// menu closes; Pause forces true while the menu background is still active.
    /// </summary>
    public static event Action<bool> MenuSwitch;
    /// <summary>
    /// Set by the first Start and cleared in OnDestroy by that same object; any later copy destroys
    /// itself in Start.
    /// </summary>
    public static InGameGui instance;

    // The identificator of the shoot direction indicator which is the little arrow shown around the
    // ball when its ready to shoot and the shooting direction left, right or center is not forward
    [SerializeField] private ShootIndicatorNew shootIndicator;

    // The game object which contains the logic of the circle splash animation
    [SerializeField] private Animation circleSplash;
    /// <summary>
    /// Panels that Cancel closes before it closes the menu itself.
    /// </summary>
    [SerializeField] private SettingsPanel settingsPanel;
    [SerializeField] private ProfilePanel profilePanel;
    [SerializeField] private ArtbookPanel artbookPanel;

    // The cached transform of the circle splash animation to not fetch it every frame
    private RectTransform circleSpashRect;

    /// <summary>
    /// Found again on every scene load, InputManager first and EndSceneController as the fallback;
    /// CloseMenu and HideIngameMenuButtons use it to re-enable HUD input.
    /// </summary>
    private InputInterface inputManager;

    /// <summary>
    /// Handle of the StartLevelWhenLoaded coroutine, stopped on the next scene load so a level
    /// start queued for the previous scene cannot fire.
    /// </summary>
    private Coroutine waitForLoad;
    [SerializeField] private StorySplashScreen storySplashScreen;
    [SerializeField]
    private IngameButtons menuButtons;
    [SerializeField]
    private VeldeFen.GolfClubWasteland.GUI.UIElements.QuickMenuButtons quickMenuButtons;
    /// <summary>
    /// The two level scrolls swap through SwitchScrolls, with at most one kept active once a switch
    /// completes.
    /// </summary>
    [SerializeField] private FullScreenLevelScroll fullScreenScroll;
    [SerializeField] private SelectLevelScroll selectLevelScroll;
    [SerializeField]
    private WikiPanel wikiPanel;

    /// <summary>
    /// Null in the Menu scene and looked up in every other scene; ShowMenu, ShowMenuInstant,
    /// CloseMenu and CloseMenuInstant drive their camera transitions through it.
    /// </summary>
    private CameraController camController;

    /// <summary>
    /// Running scroll-switch coroutine, stopped before a new switch starts so two scale animations
    /// never fight over the scrolls.
    /// </summary>
    private Coroutine switchScrollCoroutine;

    /// <summary>
    /// Full-screen black layer whose alpha FadeToBlack and FadeOutFromBlack animate.
    /// </summary>
    [SerializeField] private CanvasGroup blacoutImage;
    [SerializeField] private Button resetLevelbutton;
    [SerializeField] private Button cameraButton;
    [SerializeField] private Canvas canvas;

    [SerializeField] private EngGameCreditsText endGameCredits;
    [SerializeField] private LevelSelectZoomButton zoomButton;
    [SerializeField] private BuyFullGameButton buyFullGameButton;
    [SerializeField] private ChooseGameModePanel chooseGameModePanel;
    [SerializeField] private ScoreText scoreText;
    [SerializeField] private LevelEndScreen levelEndScreen;
    [SerializeField] private ResetPanel resetPanel;
    [SerializeField] private ExitPanel exitPanel;
    /// <summary>
    /// Confirmation panel that Cancel closes while the menu is open.
    /// </summary>
    [SerializeField]
    private ConfirmationMenuSkipSwitch confdConfirmationMenuSkipSwitch;
    [SerializeField] private IngameScoreText ingameScoreText;
    [SerializeField] private BallNotification ballNotification;
    /// <summary>
    /// Confirmation panel used by SwitchToStory and SkipLevelClicked to ask before acting.
    /// </summary>
    [SerializeField]
    public ConfirmationMenuSkipSwitch confirmationMenuSkipSwitch;

    /// <summary>
    /// Last score passed to UpdateScore, reused when the language changes and by the skip checks.
    /// </summary>
    private int currentStrikes = 0;

    /// <summary>
    /// Callback stored by ShowLevelEndScreen and run by LoadNextScene.
    /// </summary>
    private Action onNextLevel;

    /// <summary>
    /// Set true on every scene load and toggled by EnablePause and DisablePause.
    /// </summary>
    public bool IsPauseAvailable { get; private set; }
    public bool IsInMenu { get; private set; }

    /// <summary>
    /// Guard that makes SwitchScrolls ignore calls while a switch is animating; the switch
    /// coroutines, ShowMenu and both close methods clear it.
    /// </summary>
    private bool switchingScrolls = false;

    public bool MouseMoved { get; private set; }

    [SerializeField]
    private GuideController guide;
    [SerializeField] private Text loadingText;
    [SerializeField] private GameObject reloadLevel;

    /// <summary>
    /// True while the artbook preloads and during menu camera transitions; ShowMenu, CloseMenu,
    /// their instant variants and Cancel return early while it is set.
    /// </summary>
    private bool isInTransition;
    private bool hasPreloadedArtbook;

    /// <summary>
    /// Set by ReloadLevel and Resetlevel.
    /// </summary>
    public bool wasResetLevel = false;

    /// <summary>
    /// Keeps the skip notification to one showing per scene load; OnSceneLoaded clears it.
    /// </summary>
    public bool wasShownSkip { get; private set; }

    public bool IsEndScreenVisible => this.levelEndScreen.gameObject.activeInHierarchy;

    public QuickMenuButtons QuickMenuButtons => this.quickMenuButtons;

    /// <summary>
    /// Stack of open navigable panels with the focused one last; opening a menu clears it.
    /// </summary>
    private List<UIPanelNavigation> uiNavigationStack = new List<UIPanelNavigation>();

    /// <summary>
    /// Only the registered instance unsubscribes, because copies destroyed in Start never
    /// subscribed.
    /// </summary>
    private void OnDestroy() {
        if (this != instance)
        {
            return;
        }
        SceneManager.sceneLoaded -= OnSceneLoaded;

        if (CloudSyncManager.instance != null) {
            CloudSyncManager.instance.onCouldSyncedChange -= RefreshUIOnSync;
        }
        LocalizationManager.instance.onLanguageChange -= ReloadText;

        instance = null;
    }

    /// <summary>
    /// Singleton setup: the first instance subscribes to scene loads, cloud sync and language
    /// changes, then starts the artbook preload; a later copy destroys itself and returns before
    /// any setup below.
    /// </summary>
    private void Start() {
        if (instance == null) {
            instance = this;
            SceneManager.sceneLoaded += OnSceneLoaded;
            if (CloudSyncManager.instance != null) {
                CloudSyncManager.instance.onCouldSyncedChange += RefreshUIOnSync;
            }
            // The splash stays hidden until PlaySplash or PlaySplashReverseDouble activates it;
            // its RectTransform is cached for the per-frame repositioning in Update.
            circleSplash.gameObject.SetActive(false);
            circleSpashRect = circleSplash.GetComponent<RectTransform>();
           
            LocalizationManager.instance.onLanguageChange += ReloadText;
            // The handler is registered before the language is forced, so ReloadText also runs for
            // that first change if the manager raises the event.
            LocalizationManager.instance.ForceSystemLanguage();

            BeginPreloadArtbook();

        } else if (instance != this) {
            Destroy(gameObject);
            return;
        }

        // Keeps the UI alive across scene loads so its state and subscriptions persist.
        DontDestroyOnLoad(gameObject);

        // Demo builds start with the buy button hidden; SetUpStorySplash shows it later.
        if (Utils.IsDemoBuild()) {
            buyFullGameButton.gameObject.SetActive(false);
        }

        // Taps on the small scroll go through OnScrollElementSelected into SwitchScrolls.
        selectLevelScroll.SetUp(OnScrollElementSelected);
    }

    /// <summary>
    /// Runs only once: until the preload callback fires, the UI counts as in transition, which
    /// blocks menu changes, and shared asset loading is marked unfinished.
    /// </summary>
    public void BeginPreloadArtbook() {
        if (!this.hasPreloadedArtbook) {
            GameManager.endLoadSharedAssets = false;
            this.isInTransition = true;

            this.artbookPanel?.Preload(() => {
                this.isInTransition = false;
                this.hasPreloadedArtbook = true;

                GameManager.endLoadSharedAssets = true;

                Log.D($"[TIME => ] {Time.realtimeSinceStartup.ToString()}  [belbelia InGameGui] Setting the ThreadPriority to normal!");
                // Background loading priority goes back to Normal once the artbook preload is
                // done.
                Application.backgroundLoadingPriority = ThreadPriority.Normal;
            });
        }
    }

    /// <summary>
    /// Sends the score with the current level's par to both score displays, stores it for later
    /// redraws, then checks whether the skip label should appear.
    /// </summary>
    public void UpdateScore(int score) {
        ingameScoreText?.UpdateScore(score, GameManager.instance.GetCurrentLevel().Pair);
        scoreText?.UpdateScore(score, GameManager.instance.GetCurrentLevel().Pair, LocalizationManager.instance.GetLocalizedValue(GameManager.instance.GetCurrentLevel().FileName), GameManager.instance.GetCurrentLevelIndex());
        currentStrikes = score;
        ShouldShowSkipLabel(currentStrikes, GameManager.instance.GetCurrentLevel().Pair);
    }

    /// <summary>
    /// Language-change handler that redraws both score displays with the stored strike count so the
    /// localized level name updates.
    /// </summary>
    private void ReloadText() {
        ingameScoreText?.UpdateScore(currentStrikes, GameManager.instance.GetCurrentLevel().Pair);
        scoreText?.UpdateScore(currentStrikes, GameManager.instance.GetCurrentLevel().Pair, LocalizationManager.instance.GetLocalizedValue(GameManager.instance.GetCurrentLevel().FileName), GameManager.instance.GetCurrentLevelIndex());
    }

    /// <summary>
    /// Converts the world position to screen pixels and divides by the canvas scale factor to get
    /// canvas units; a screen point of (800, 600) with a scale factor of 2 becomes (400, 300).
    /// </summary>
    public void PlaySplash(Vector3 position) {
        // Stored so Update can keep the splash on this spot while the camera moves.
        currentPosition = position;
        circleSplash.gameObject.SetActive(true);
        Vector2 pos = Camera.main.WorldToScreenPoint(position);
        circleSpashRect.anchoredPosition = pos / CanvasScalerScript.scaleFactor;
        circleSplash.Play(splashAnimationName);
    }

    public void PlaySplashReverseDouble(Vector3 position) {
        currentPosition = position;
        circleSplash.gameObject.SetActive(true);
        DisableShootIndicator();
        Vector2 pos = Camera.main.WorldToScreenPoint(position);
        circleSpashRect.anchoredPosition = pos / CanvasScalerScript.scaleFactor;
        circleSplash.Play(splashReverseDoubleAnimationName);
    }

    /// <summary>
    /// While a splash plays, its position is recomputed each frame because the camera may move
    /// during the animation. A mouse counts as moving when its squared frame delta exceeds 0.01, a
    /// delta longer than 0.1 pixels, and the change event fires only when that state flips.
    /// </summary>
    private void Update() {
        // While the animation of the circle when the level gets started is playing
        if (circleSplash.isPlaying) {
            Vector2 pos = Camera.main.WorldToScreenPoint(currentPosition);
            circleSpashRect.anchoredPosition = pos / CanvasScalerScript.scaleFactor;
        }

        if (Mouse.current != null) {
            bool mouseMove = Mouse.current.delta.ReadValue().sqrMagnitude > 0.01f;

            if (mouseMove != MouseMoved) {
                MouseMoveChange(mouseMove);
            }
        }
    }

    private void MouseMoveChange(bool mouseMove) {
        this.MouseMoved = mouseMove;
        OnMouseMovedChanged?.Invoke(MouseMoved);
    }

    /// <summary>
    /// Scene-load handler: the Menu scene gets the first menu colour and no camera controller; any
    /// other scene is treated as a level, closes the menu state, finds its controllers and queues
    /// the level start.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        if(waitForLoad != null) {
            StopCoroutine(waitForLoad);
        }

        if (scene.name.Equals("Menu")) {
            camController = null;
            StartCoroutine(ChangeBackgroundColor(menuColors[0]));
        }
        else {
            AnayliticManager.ReportLevelStart(GameManager.instance.GetCurrentLevel().Title);
            IsInMenu = false;
            overlayLeft.gameObject.SetActive(false);
            overlayRight.gameObject.SetActive(false);
            camController = FindObjectOfType<CameraController>();
            SceneController sceneController = FindObjectOfType<SceneController>();
            if (sceneController != null) {                
                waitForLoad = StartCoroutine(StartLevelWhenLoaded(sceneController));
                // A scene colour of bluish is replaced by light before the cast to an index into
                // menuColors.
                int colorIndex = (int)(sceneController.menuColor == ColorConsts.MenuColor.bluish ? ColorConsts.MenuColor.light : sceneController.menuColor);
                StartCoroutine(ChangeBackgroundColor(menuColors[colorIndex]));
            }
            else {
                // Scenes without a SceneController fall back to the first menu colour.
                StartCoroutine(ChangeBackgroundColor(menuColors[0]));
            }
        }

        // Input source used later to re-enable HUD input; end scenes supply it through
        // EndSceneController.
        inputManager = FindObjectOfType<InputManager>();
        if(inputManager == null) {
            inputManager = FindObjectOfType<EndSceneController>();
        }
        // Every scene load re-enables pause and lets the skip label show again.
        IsPauseAvailable = true;
        this.wasShownSkip = false;
    }

    /// <summary>
    /// Waits one frame, announces that the menu is off, then starts the level: camera progress
    /// fades the menu background, the finish callback hides background and splash, and completion
    /// shows the quick menu and checks whether the guide should start.
    /// </summary>
    private IEnumerator StartLevelWhenLoaded(SceneController sceneController) {
        yield return null;
        MenuSwitch?.Invoke(false);
        sceneController.StartLevel(OnCameraMenu, OnCameraMenuFinis, () => {
            CameraPanFinished();
            CheckGuide();
        });
    }

    /// <summary>
    /// Stores the next-level callback for LoadNextScene and hides the running score and guide under
    /// the end screen.
    /// </summary>
    public void ShowLevelEndScreen(Action onNextLevelSelected) {
        this.onNextLevel = onNextLevelSelected;
        this.HideIngameScore();
        this.levelEndScreen.Show();
        if (guide.gameObject.activeInHierarchy) {
            guide.HideGuide();
        }
    }

    /// <summary>
    /// Loads the next level through the game manager directly; LoadNextScene instead runs the
    /// callback stored by ShowLevelEndScreen.
    /// </summary>
    public void LoadNextLevel() {
        HideIngameScore();
        GameManager.instance.LoadNext();
        menuButtons.CloseButtonsAll();
    }

    public void LoadNextScene() {
        HideIngameScore();
        this.levelEndScreen.Hide();
        this.onNextLevel?.Invoke();
    }

    public void DisableShootIndicator() {
        shootIndicator.DisableShootIndicator();
    }
    /// <summary>
    /// Sets the ShootIndicator to the specified parameters
    /// </summary>
    /// <param name="postion">World postion of the circle</param>
    /// <param name="fillPerc">Fill percentage of the Circle</param>
    /// <param name="fillAngle">Fill angle of the Circle</param>
    public void SetShootIndicator(Vector2 postion, float fillPerc, float fillAngle) {
        this.shootIndicator.SetShootIndicator(postion, fillPerc, fillAngle);
        this.shootIndicator.gameObject.SetActive(fillPerc > 0);
    }

    /// <summary>
    /// Shows the story splash over the menu background. In the menu it slides in from -1 to 0 and
    /// prepares the full-screen scroll, either for the given level on first show or for the last
    /// list entry; outside the menu it is parked at position 1.
    /// </summary>
    public void SetUpStorySplash(bool inMenu, int level, Action callback = null, ColorConsts.MenuColor startColor = ColorConsts.MenuColor.light, bool firsttime = true) {
        // Demo builds show the buy button except on the first run on the device.
        if (Utils.IsDemoBuild() && !GamePrefManager.FirstTimeOnDeviceDemo()) {
            this.buyFullGameButton.Show();
        }
        if (this.guide.gameObject.activeInHierarchy) {
            guide.HideGuide();
        }
        this.menuBackground.gameObject.SetActive(true);
        this.storySplashScreen.gameObject.SetActive(true);
        if (inMenu) {
            menuBackground.color = menuColors[(int)startColor];
            this.storySplashScreen.SetUp(level, true);
            storySplashScreen.SetPos(-1f);
            StartCoroutine(FirstShow(callback));

            if (firsttime) {
                this.fullScreenScroll.SetUp(level, OnLevelSelect);
            }
            else {
                // When not first shown, the scroll is placed on the last scene list item instead
                // of the given level.
                this.fullScreenScroll.SetLevel(GameManager.instance.GetSceneListItems().Count - 1, OnLevelSelect, false);
            }

            this.fullScreenScroll.RefreshLevels();
        }
        else {
            this.storySplashScreen.SetUp(level, true);
            storySplashScreen.SetPos(1f);
        }
        this.menuButtons.CloseButtonsAll();

        scoreText.Hide();
    }

    /// <summary>
    /// Activates the splash without its button and parks it at position 1; callers such as
    /// OnLevelSelect then move it.
    /// </summary>
    public void SetUpStorySplashWithoutButton(bool inMenu, int level, Action callback = null) {
        this.menuBackground.gameObject.SetActive(true);
        this.storySplashScreen.gameObject.SetActive(true);

        storySplashScreen.SetUp(level, false);
        storySplashScreen.SetPos(1f);
    }

    /// <summary>
    /// Shared level-start path for menu picks, reloads, resets and skips: hides the scrolls and
    /// menu buttons, centres the splash, fades the overlays out over 0.3 seconds, then loads the
    /// level.
    /// </summary>
    public void OnLevelSelect(int level) {
        Log.D("LEVEL SELECTED " + level.ToString());
        this.fullScreenScroll.gameObject.SetActive(false);
        this.menuButtons.gameObject.SetActive(false);

        this.SetUpStorySplashWithoutButton(false, level);
        storySplashScreen.SetPos(0f);
        overlayLeft.CrossFadeAlpha(0f, 0.3f, true);
        overlayRight.CrossFadeAlpha(0f, 0.3f, true);

        scoreText.Hide();

        this.fullScreenScroll.Refresh(OnLevelSelect);

        GameManager.instance.LoadLevel(level);
    }

    /// <summary>
    /// Like OnLevelSelect, but shows the splash in menu mode with the callback and does not load a
    /// level.
    /// </summary>
    public void OnLevelSelectReset(int level, Action callback = null) {
        Log.D("LEVEL SELECTED " + level.ToString());
        this.fullScreenScroll.gameObject.SetActive(false);
        this.menuButtons.gameObject.SetActive(false);

        this.SetUpStorySplash(true, level, callback);
        storySplashScreen.SetPos(0f);
        overlayLeft.CrossFadeAlpha(0f, 0.3f, true);
        overlayRight.CrossFadeAlpha(0f, 0.3f, true);

        scoreText.Hide();
    }

    /// <summary>
    /// An index of -1 makes SwitchScrolls use whichever element is nearest the middle.
    /// </summary>
    public void SwitchScrolls() {
        SwitchScrolls(-1);
    }

    public void RefreshUIOnSync() {
        this.selectLevelScroll.Refresh();
        this.fullScreenScroll.Refresh(OnLevelSelect);
    }

    /// <summary>
    /// Toggles between the small select scroll and the full-screen scroll; a switch already
    /// animating is ignored until its coroutine clears switchingScrolls.
    /// </summary>
    public void SwitchScrolls(int i) {
        if (this.switchingScrolls) return;

        if (this.selectLevelScroll.gameObject.activeInHierarchy) {
            if (switchScrollCoroutine != null) {
                StopCoroutine(switchScrollCoroutine);
            }
            if (i == -1) {
                // The nearest element is recomputed after the snap so the full-screen scroll opens
                // on the element the snap landed on.
                selectLevelScroll.SnapToElement(selectLevelScroll.CalculateNearestToMiddle(), () => {
                    switchScrollCoroutine = StartCoroutine(SwitchToFullScreenLevelScroll(selectLevelScroll.CalculateNearestToMiddle()));
                }, playSound: true);
            }
            else {
                // The last argument is true only when the picked index is the current level.
                this.fullScreenScroll.SetLevel(i, OnLevelSelect, i == GameManager.instance.GetCurrentLevelIndex());
                this.fullScreenScroll.RefreshLevels();
                selectLevelScroll.SnapToElement(i, () => {
                    switchScrollCoroutine = StartCoroutine(SwitchToFullScreenLevelScroll(i));
                }, playSound: true);
            }

            // Set right after the snap starts, so taps during the snap are ignored as well.
            switchingScrolls = true;
        }
        else if (this.fullScreenScroll.gameObject.activeInHierarchy) {
            if (switchScrollCoroutine != null) {
                StopCoroutine(switchScrollCoroutine);
            }
            switchScrollCoroutine = StartCoroutine(SwitchToLevelScroll());
            switchingScrolls = true;
        }
    }

    public void MoveSplashScreen(float pos) {
        storySplashScreen.SetPos(pos);
    }

    private void OnScrollElementSelected(int level) {
        VeldeFen.Debug.Log.D("LEVEL SELECTED " + level.ToString());
        SwitchScrolls(level);
    }

    /// <summary>
    /// Slides the splash from -1 to 0 over 0.8 seconds of unscaled time, so it also runs while the
    /// game is paused; after 0.4 seconds it sits at -0.5. It then snaps to exactly 0 and runs the
    /// callback.
    /// </summary>
    private IEnumerator FirstShow(Action callback) {
        float t = 0;
        float startTime = Time.unscaledTime;
        while (t < 1f) {
            storySplashScreen.SetPos(Mathf.Lerp(-1, 0, t));
            yield return null;
            t = (Time.unscaledTime - startTime) / .8f;
        }
        storySplashScreen.SetPos(0f);
        callback?.Invoke();
    }

    /// <summary>
    /// Sets only the alpha of the menu background, clamped to 0 to 1; menu transitions pass 1 - s,
    /// so progress 0.25 gives alpha 0.75.
    /// </summary>
    public void OnCameraMenu(float f) {
        this.menuBackground.color = new Color(menuBackground.color.r, menuBackground.color.g, menuBackground.color.b, Mathf.Clamp01(f));
    }

    public void OnCameraMenuFinis() {
        this.menuBackground.gameObject.SetActive(false);
        this.storySplashScreen.gameObject.SetActive(false);
    }

    public void CameraPanFinished() {
        quickMenuButtons.Show();

    }

    public void CameraPanFinishedGuide() {
 
    }
    
    public void CheckGuide() {
        Log.D("CHECK GUIDE");
        if (guide.ShouldLoadGuide()) {
            guide.ShowGuide();
        }
    }

    public void InitializeGuide() {
        guide.InitializeGuide();
    }

    /// <summary>
    /// Picks the menu button colour from the target background: colour 0 gives 3, colour 1 gives 0,
    /// colour 2 gives 1 and anything else gives 0. Then the background blends to the target over
    /// 0.8 seconds of unscaled time and ends exactly on it.
    /// </summary>
    private IEnumerator ChangeBackgroundColor(Color c) {
        Color buttonColor;

        if(c == menuColors[0]) {
            buttonColor = menuColors[3];
        }
        else if (c == menuColors[1]) {
            buttonColor = menuColors[0];
        }
        else if( c == menuColors[2]) {
            buttonColor = menuColors[1];
        }
        else {
            buttonColor = menuColors[0];
        }

        this.menuButtons.SetButtonBackgroundColor(buttonColor);

        float animationTime = 0.8f;
        Color startColor = menuBackground.color; 
        float startTime = Time.unscaledTime;
        float t = (Time.unscaledTime - startTime) / animationTime;
        while (t < 1f) {
            menuBackground.color = Color.Lerp(startColor, c, t);
            yield return null;
            t = (Time.unscaledTime - startTime) / animationTime;

        }
        menuBackground.color = c;

    }

    /// <summary>
    /// Opens the menu with the instant camera switch. Unlike ShowMenu it reports the screen visit,
    /// refreshes the level list and leaves the quick menu visible. It does nothing while the mode
    /// chooser, story splash or end screen is visible, the menu is already open or a transition
    /// runs.
    /// </summary>
    public void ShowMenuInstant() {
        if (this.chooseGameModePanel.gameObject.activeInHierarchy) {
            return;
        }

        if (this.IsInMenu) {
            return;
        }

        if (this.isInTransition) {
            return;
        }

        if (this.storySplashScreen.gameObject.activeInHierarchy) {
            return;
        }

        if (this.levelEndScreen.gameObject.activeInHierarchy) {
            return;
        }
        // Panels open before the menu are forgotten, so navigation input starts fresh.
        this.uiNavigationStack.Clear();

        MenuSwitch?.Invoke(true);

        if (guide.gameObject.activeInHierarchy) {
            guide.HideGuide();
        }

        HideIngameScore();

        // Unlocks the small scroll and clears the switch guard in case a switch was interrupted.
        selectLevelScroll.unlockScroll();
        switchingScrolls = false;
        
        IsInMenu = true;

        AnayliticManager.ReportScreenVisit("menu_panel");

        fullScreenScroll.gameObject.SetActive(true);

        fullScreenScroll.transform.localScale = Vector3.one;

        menuBackground.gameObject.SetActive(true);

        fullScreenScroll.SetLevel(GameManager.instance.GetCurrentLevelIndex(), OnLevelSelect, true);
        fullScreenScroll.RefreshLevels();

        // Blocks Cancel and further menu changes until the camera callback below clears the flag.
        this.SetInTransition(true);
        camController.MenuSwitchCameraInstant(
            s => {
                OnCameraMenu(1 - s);
                fullScreenScroll.SetPos(s);
            },
            () => {
                this.SetInTransition(false);
                menuButtons.ShowButtons(ShouldShowSwitchToStoryButton());
                overlayLeft.gameObject.SetActive(true);
                overlayRight.gameObject.SetActive(true);
                // Overlays take the background colour, drop to zero alpha at once, then fade to
                // full over 0.5 seconds.
                overlayLeft.color = overlayRight.color = menuBackground.color;
                overlayLeft.CrossFadeAlpha(0f, 0f, true);
                overlayRight.CrossFadeAlpha(0f, 0f, true);

                overlayLeft.CrossFadeAlpha(1f, 0.5f, true);
                overlayRight.CrossFadeAlpha(1f, 0.5f, true);

                // The score stays hidden on the last level in the list; with 10 levels it shows
                // for indices 0 to 8.
                if (GameManager.instance.GetCurrentLevelIndex() < GameManager.Levels.Count - 1) {
                    scoreText.ShowScore();
                }
            }, true);
    }

    /// <summary>
    /// Animated counterpart of ShowMenuInstant with the same guards; it also hides the quick menu
    /// while the camera moves.
    /// </summary>
    public void ShowMenu() {
        if (this.chooseGameModePanel.gameObject.activeInHierarchy) {
            return;
        }

        if (this.IsInMenu) {
            return;
        }

        if (this.isInTransition) {
            return;
        }

        if (this.storySplashScreen.gameObject.activeInHierarchy) {
            return;
        }

        if (this.levelEndScreen.gameObject.activeInHierarchy) {
            return;
        }
        this.uiNavigationStack.Clear();

        MenuSwitch?.Invoke(true);

        if(guide.gameObject.activeInHierarchy) {
            guide.HideGuide();
        }

        HideIngameScore();

        selectLevelScroll.unlockScroll();
        switchingScrolls = false;
        
        IsInMenu = true;

        fullScreenScroll.gameObject.SetActive(true);

        fullScreenScroll.transform.localScale = Vector3.one;
        menuBackground.gameObject.SetActive(true);

        fullScreenScroll.SetLevel(GameManager.instance.GetCurrentLevelIndex(), OnLevelSelect, true);

        this.SetInTransition(true);
        this.quickMenuButtons.Hide();

        camController.MenuSwitchCamera(
            s => {
                OnCameraMenu(1 - s);
                fullScreenScroll.SetPos(s);
            },
            () => {
                this.SetInTransition(false);
                menuButtons.ShowButtons(ShouldShowSwitchToStoryButton());
                overlayLeft.gameObject.SetActive(true);
                overlayRight.gameObject.SetActive(true);
                overlayLeft.color = overlayRight.color = menuBackground.color;
                overlayLeft.CrossFadeAlpha(0f, 0f, true);
                overlayRight.CrossFadeAlpha(0f, 0f, true);

                overlayLeft.CrossFadeAlpha(1f, 0.5f, true);
                overlayRight.CrossFadeAlpha(1f, 0.5f, true);

                if (GameManager.instance.GetCurrentLevelIndex() < GameManager.Levels.Count - 1) {
                    scoreText.ShowScore();
                }
            });
    }

    /// <summary>
    /// Static and reads the singleton. An unpause request becomes a pause while the menu background
    /// is active, so gameplay stays paused behind the menu.
    /// </summary>
    public static void Pause(bool active) {
        Log.D("Menu Switch => " + active.ToString());
        if (!active && instance.menuBackground.gameObject.activeInHierarchy) {
            active = true;
        }
        MenuSwitch?.Invoke(active);
    }

    /// <summary>
    /// Closes the menu at once: the instant camera switch gets an empty completion, so background,
    /// overlays, scroll and score are hidden right after the call.
    /// </summary>
    public void CloseMenuInstant() {
        if (IsInMenu == false) {
            return;
        }

        if (this.isInTransition) {
            return;
        }

        selectLevelScroll.unlockScroll();
        switchingScrolls = false;

        menuButtons.CloseButtonsAll();

        switchToFullScreenInstant();

        overlayLeft.color = overlayRight.color = menuBackground.color;
        overlayLeft.CrossFadeAlpha(0f, 0f, true);
        overlayRight.CrossFadeAlpha(0f, 0f, true);

        camController.MenuSwitchCameraInstant(
                s => {
                    OnCameraMenu(1 - s);
                    fullScreenScroll.SetPos(s);
                },
                () => {
                }, false);
        this.SetInTransition(false);

        MenuSwitch?.Invoke(false);
        
        fullScreenScroll.gameObject.SetActive(false);
        menuBackground.gameObject.SetActive(false);
        scoreText.Hide();
        overlayLeft.gameObject.SetActive(false);
        overlayRight.gameObject.SetActive(false);
        IsInMenu = false;

    }

    /// <summary>
    /// Animated close: hides the score and small scroll, fades the overlays out over 0.5 seconds,
    /// and when the camera finishes restores HUD input, the quick menu, the guide and the running
    /// score.
    /// </summary>
    public void CloseMenu() {
        if (IsInMenu == false) {
            return;
        }

        if (this.isInTransition) {
            return;
        }

        // Only the bottom entry of the navigation stack, the first panel opened, is deactivated.
        if(this.uiNavigationStack.Count > 0) {
            this.uiNavigationStack[0].gameObject.SetActive(false);
        }


        scoreText.Hide();
        selectLevelScroll.unlockScroll();
        switchingScrolls = false;

        menuButtons.CloseButtonsAll();

        switchToFullScreenInstant();

        overlayLeft.color = overlayRight.color = menuBackground.color;
        overlayLeft.CrossFadeAlpha(0f, 0.5f, true);
        overlayRight.CrossFadeAlpha(0f, 0.5f, true);

        this.SetInTransition(true);
        camController.MenuSwitchCamera(
            s => {
                OnCameraMenu(1 - s);
                fullScreenScroll.SetPos(s);
            },
            () => {
                this.SetInTransition(false);
                MenuSwitch?.Invoke(false);
                quickMenuButtons.Show();

                inputManager.InputEnabledHUD(true);
                fullScreenScroll.gameObject.SetActive(false);
                menuBackground.gameObject.SetActive(false);
                overlayLeft.gameObject.SetActive(false);
                overlayRight.gameObject.SetActive(false);
                if (guide.ShouldLoadGuide()) {
                    guide.ResumeGuide();
                }
                this.ShowIngameScore();
            });
        // IsInMenu clears right away, but isInTransition keeps the menu from reopening until the
        // camera finishes.
        IsInMenu = false;

    }

    /// <summary>
    /// Invoked by the <see cref="InputManager"/> when ever the "Confirm" gets pressed
    /// </summary>
    public void Confirm() {
        // Confirm input reaches the story splash only while it is visible and not showing the
        // end-of-demo state.
        if (storySplashScreen.gameObject.activeInHierarchy && !this.storySplashScreen.isEndDemo) {
            storySplashScreen.Confirm();
        }
    }

    /// <summary>
    /// Closes one thing per press, checking panels in a fixed priority. In the menu, when no panel
    /// is open, the menu itself closes. Wiki, settings, profile and artbook closes block further
    /// input until their close callback runs.
    /// </summary>
    public void Cancel() {
        Log.D("Cancel pressed");

        if (this.isInTransition) {
            return;
        }

        if (IsInMenu) {
            if (wikiPanel.gameObject.activeInHierarchy) {
                this.SetInTransition(true);
                this.wikiPanel.Close(() => this.SetInTransition(false));
                return;
            }

            if(this.settingsPanel.gameObject.activeInHierarchy) {
                this.SetInTransition(true);
                this.settingsPanel.Close(() => this.SetInTransition(false));
                return;
            }

            if (this.profilePanel.gameObject.activeInHierarchy) {
                this.SetInTransition(true);
                this.profilePanel.Close(() => this.SetInTransition(false));
                return;
            }

            if (this.resetPanel.gameObject.activeInHierarchy) {
                this.resetPanel.Close();
                return;
            }

            if (this.exitPanel.gameObject.activeInHierarchy) {
                this.exitPanel.Close();
                return;
            }

            if(this.confdConfirmationMenuSkipSwitch.gameObject.activeInHierarchy) {
                this.confdConfirmationMenuSkipSwitch.Close();
                return;
            }

            if (this.artbookPanel.gameObject.activeInHierarchy) {
                this.SetInTransition(true);
                this.artbookPanel.Close(() => this.SetInTransition(false));
                return;
            }

            CloseMenu();
        } else {
            if (this.wikiPanel.gameObject.activeInHierarchy) {
                this.SetInTransition(true);
                this.wikiPanel.Close(() => this.SetInTransition(false));
                return;
            }

            if (this.settingsPanel.gameObject.activeInHierarchy) {
                this.SetInTransition(true);
                this.settingsPanel.Close(() => this.SetInTransition(false));
                return;
            }

            if (this.artbookPanel.gameObject.activeInHierarchy) {
                this.SetInTransition(true);
                this.artbookPanel.Close(() => this.SetInTransition(false));
                return;
            }

            if (this.resetPanel.gameObject.activeInHierarchy) {
                this.resetPanel.Close();
                return;
            }

            if (this.exitPanel.gameObject.activeInHierarchy) {
                this.exitPanel.Close();
                return;
            }
        }
    }

    /// <summary>
    /// At most one of the wiki, artbook or splash gets the direction, in that priority. The top
    /// stack panel always gets controller input as well, and OnUISelect fires only when no
    /// controller is in use.
    /// </summary>
    public void Select(Vector2 direction) {
        if (wikiPanel.gameObject.activeInHierarchy) {
            wikiPanel.Select(direction);
        }
        else if(artbookPanel.gameObject.activeInHierarchy) {
            this.artbookPanel.Select(direction);
        }
        
        else if(storySplashScreen.gameObject.activeInHierarchy) {
            storySplashScreen.Select(direction);
        }

        if(this.uiNavigationStack.Count > 0) {
            this.uiNavigationStack[this.uiNavigationStack.Count - 1].ControllerInput();
        }

        if (!GameManager.IsControllerInUse)
        {
            OnUISelect?.Invoke();
        }


    }

    public void SelectCancel()
    {
        if (wikiPanel.gameObject.activeInHierarchy)
        {
            wikiPanel.SelectCancel();
        }
    }

    public void SecondarySelect(int direction) {
        Log.D("SecondarySelect " + direction.ToString());

        if (settingsPanel.gameObject.activeInHierarchy) {
            settingsPanel.SecondarySelect(direction);
        }
    }

    /// <summary>
    /// Zooms out of the full-screen scroll: the small scroll snaps to the same element, the full
    /// scroll shrinks from 1 to 0 in 0.5 seconds, then the small scroll shrinks from 10 to 1 in 0.8
    /// seconds.
    /// </summary>
    private IEnumerator SwitchToLevelScroll() {
        zoomButton.AnimateToInactive(null);
        this.selectLevelScroll.SnapToElementInstant(this.fullScreenScroll.CalculateNearestToMiddle());
        this.selectLevelScroll.transform.localScale = Vector3.zero;

        float duration = 0.5f;
        yield return StartCoroutine(lerpScale(fullScreenScroll.transform, 1f, 0f, duration));
        fullScreenScroll.gameObject.SetActive(false);
        selectLevelScroll.gameObject.SetActive(true);
        this.selectLevelScroll.Refresh();
        selectLevelScroll.FadeIn();
        duration = 0.8f;
        yield return StartCoroutine(lerpScale(selectLevelScroll.transform, 10f, 1f, duration));

        VeldeFen.Debug.Log.D("SET TO FALSE");
        switchingScrolls = false;
    }

    /// <summary>
    /// Fades the small scroll out and deactivates it only after the fade completes.
    /// </summary>
    public void switchToFullScreenInstant() {
        if(selectLevelScroll.gameObject.activeInHierarchy) {
            selectLevelScroll.FadeOut(() => {
                selectLevelScroll.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Reverse of SwitchToLevelScroll: the small scroll grows from 1 to 10 in 0.8 seconds while
    /// fading, then the full-screen scroll grows from 0 to 1 in 0.5 seconds.
    /// </summary>
    private IEnumerator SwitchToFullScreenLevelScroll(int index) {
        selectLevelScroll.FadeOut(null);
        fullScreenScroll.SnapToElementInstant(index);
        zoomButton.AnimateToActive(null);
        fullScreenScroll.transform.localScale = Vector3.zero;

        float duration = 0.8f;
        yield return StartCoroutine(lerpScale(selectLevelScroll.transform, 1f, 10f, duration));
        selectLevelScroll.gameObject.SetActive(false);
        fullScreenScroll.gameObject.SetActive(true);


        duration = 0.5f;
        yield return StartCoroutine(lerpScale(fullScreenScroll.transform, 0f, 1f, duration));
        
        VeldeFen.Debug.Log.D("SET TO FALSE");
        selectLevelScroll.unlockScroll();
        switchingScrolls = false;
    }

    /// <summary>
    /// Scales uniformly over the given seconds of unscaled time; the last frame in the loop can
    /// overshoot 1, so the scale is set exactly to the end value afterwards.
    /// </summary>
    private static IEnumerator lerpScale(Transform transform, float startScale, float endScale, float time) {
        float startTime = Time.unscaledTime;

        float t = 0f;
        transform.localScale = Vector3.one * startScale;
        while (t <= 1f) {
            transform.localScale = Vector3.one * Mathf.Lerp(startScale, endScale, t);
            yield return null;
            t = (Time.unscaledTime - startTime) / time;
        }
        transform.localScale = Vector3.one * endScale;
    }

    public void SetOpenMenuButtonActive(bool active) {
    }

    public void EnablePause() {
        IsPauseAvailable = true;
    }

    public void DisablePause() {
        IsPauseAvailable = false;
    }

    /// <summary>
    /// Marked as used implicitly; opens the animated menu through ShowMenu.
    /// </summary>
    [UsedImplicitly]
    public void ShowIngameMenuButtons() {
        this.ShowMenu();
    }

    /// <summary>
    /// Re-enables HUD input, closes the quick menu buttons and, in demo builds, hides the buy
    /// button.
    /// </summary>
    [UsedImplicitly]
    public void HideIngameMenuButtons() {
        if (Utils.IsDemoBuild()) {
            this.buyFullGameButton.Hide();
        }
        inputManager.InputEnabledHUD(true);
        this.quickMenuButtons.CloseButtons();
    }

    public void HideQuickMenu() {
        this.quickMenuButtons.Hide();
    }

    /// <summary>
    /// Scrolls are disabled so drags don't move levels behind the wiki.
    /// </summary>
    public void ShowWiki() {
        DisableScrolls();
        this.wikiPanel.ShowWIki(GameManager.instance.GetCurrentLevelIndex());
        wikiPanel.FadeInContent(null);
    }

    /// <summary>
    /// Reloads the current level through OnLevelSelect and hides the end screen.
    /// </summary>
    public void ReloadLevel() {
        wasResetLevel = true;
        OnLevelSelect(GameManager.instance.GetCurrentLevelIndex());
        levelEndScreen.Hide();
    }

    public void ReloadLevelInteract(bool isInteract) {
        reloadLevel.SetActive(isInteract);
    }

    /// <summary>
    /// On the last playable level of a demo build, the reset panel is shown instead of reloading.
    /// </summary>
    public void Resetlevel() {
        wasResetLevel = true;
        quickMenuButtons.Hide();

        if (Utils.IsDemoBuild() && GameManager.instance.IsLastPlayableLevel()) {
            resetPanel.ShowResetPanel();
        }
        else {
            OnLevelSelect(GameManager.instance.GetCurrentLevelIndex());
        }
        levelEndScreen.Hide();
        if (Utils.IsDemoBuild()) {
            this.buyFullGameButton.Hide();
        }
    }

    /// <summary>
    /// The camera button stays disabled until the screenshot coroutine re-enables it, which blocks
    /// overlapping captures.
    /// </summary>
    public void TakeScreenshot() {
        cameraButton.interactable = false;
        StartCoroutine(_takeScreenshot());
    }

    /// <summary>
    /// Waits a frame and hides the canvas, then waits for the end of frame so the captured image
    /// has no UI. It reads the screen as RGB24, writes a PNG to the temporary cache under a fixed
    /// name, overwriting the last shot, restores the canvas and then shares the file.
    /// </summary>
    private IEnumerator _takeScreenshot() {
        yield return null;

        canvas.enabled = false;

        yield return CommonConstants.WAIT_FOR_END_OF_FRAME;

        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        string filePath = Path.Combine(Application.temporaryCachePath, "golfclubwasteland.png");
        File.WriteAllBytes(filePath, screenTexture.EncodeToPNG());

        // To avoid memory leaks
        Destroy(screenTexture);

        canvas.enabled = true;

        yield return new WaitForSeconds(1f);

        VeldeFen.Debug.Log.D("ScreenshotTaken! Saved at: " + filePath);

        new NativeShare().AddFile(filePath).Share();

        AnayliticManager.ReportSocialShare(GameManager.instance.GetCurrentLevel().Title);

        cameraButton.interactable = true;

    }

    /// <summary>
    /// Must be run as a coroutine by the caller; raises the black layer's alpha from 0 to 1 over
    /// the given seconds of unscaled time and ends at exactly 1.
    /// </summary>
    public IEnumerator FadeToBlack(float time) {
        blacoutImage.gameObject.SetActive(true);
        float startTime = Time.unscaledTime;
        float t = 0;
        while (t < 1f) {
            blacoutImage.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
            t = (Time.unscaledTime - startTime) / time;
        }
        blacoutImage.alpha = 1f;
    }

    /// <summary>
    /// Reverse fade from 1 to 0, then deactivates the black layer.
    /// </summary>
    public IEnumerator FadeOutFromBlack(float time) {
        float startTime = Time.unscaledTime;
        float t = 0;
        while (t < 1f) {
            blacoutImage.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
            t = (Time.unscaledTime - startTime) / time;
        }
        blacoutImage.alpha = 0;
        this.blacoutImage.gameObject.SetActive(false);
    }

    public void ShowEndGameScroll(float time, bool firstTimeFinish) {
        endGameCredits.StartEndGameLines(time, firstTimeFinish);
    }

    public void ShowEndGameCredits(float time) {
        endGameCredits.SetUpScrollCredits(time);
    }

    /// <summary>
    /// Shows the menu background in the first menu colour without running the colour animation.
    /// </summary>
    public void SetBackgroundIngameAnimation() {
        this.menuBackground.color = this.menuColors[0];
        this.menuBackground.gameObject.SetActive(true);
    }

    public void ShowArtbookPanel() {
        this.ShowArtbookPanel(null);
    }

    /// <summary>
    /// Announces the menu state before opening, so gameplay pauses behind the artbook.
    /// </summary>
    public void ShowArtbookPanel(Action closeAction = null) {
        MenuSwitch?.Invoke(true);

        this.DisableScrolls();
        this.artbookPanel.Show(closeAction);
        this.artbookPanel.FadeInContent(null);
    }

    public void ShowArtbookInstant() {
        this.DisableScrolls();
        this.artbookPanel.ShowInstant();
    }

    public void ShowSettinsPanel() {
        DisableScrolls();
        this.settingsPanel.ShowSettingsPanel();
        settingsPanel.FadeInContent(null);
    }

    public void ShowProfilePanel() {
        DisableScrolls();
        this.profilePanel.ShowSettingsPanel();
        profilePanel.FadeInContent(null);
    }

    /// <summary>
    /// Switches off both scroll components while a panel covers them; EnableFullScreenScroll turns
    /// both back on.
    /// </summary>
    public void DisableScrolls() {
        this.fullScreenScroll.enabled = false;
        this.selectLevelScroll.enabled = false;
    }

    public void EnableFullScreenScroll() {
        this.fullScreenScroll.enabled = true;
        this.selectLevelScroll.enabled = true;
    }

    /// <summary>
    /// Pauses focus on the current top panel before pushing the new one, so only the newest panel
    /// takes input.
    /// </summary>
    public void OnNewPanelOpend(UIPanelNavigation uiPanelNavigation) {
        if(this.uiNavigationStack.Count > 0) {
            this.uiNavigationStack[this.uiNavigationStack.Count - 1].PausedFocus();
        }
        this.uiNavigationStack.Add(uiPanelNavigation);
    }

    /// <summary>
    /// Removes the panel wherever it sits in the stack and refocuses the new top, if any.
    /// </summary>
    public void OnPanelClosed(UIPanelNavigation uiPanelNavigation) {
        this.uiNavigationStack.Remove(uiPanelNavigation);
        
        if(this.uiNavigationStack.Count > 0) {
            this.uiNavigationStack[this.uiNavigationStack.Count - 1].OnReFocus();
        }
    }

    /// <summary>
    /// Not available with smart balls; records a score of -100 for the current level, then starts
    /// the next index.
    /// </summary>
    public void SkipLevel()
    {
        if (GamePrefManager.AreSmartBallsSelected())
        {
            return;
        }
        GameManager.instance.TryToWriteScore(-100, true);
        int level = GameManager.instance.GetCurrentLevelIndex();
        OnLevelSelect(level + 1);
    }

    public void SwitchBackToStory()
    {
        GamePrefManager.SetSmartBalls(false);
        CloseMenu();
    }

    /// <summary>
    /// True only without smart balls, at par plus 5 strikes or more, when the level has no stored
    /// score and is not the last; with a par of 4 that means 9 strikes.
    /// </summary>
    public bool ShouldShowSkipButton() {
        if (!GamePrefManager.AreSmartBallsSelected() && this.currentStrikes >= (GameManager.instance.GetCurrentLevel().Pair + showSkipStrikeLimit) && GameManager.instance.GetLevelScore(GameManager.instance.GetCurrentLevel().FileName) == 0 && GameManager.instance.GetCurrentLevelIndex() < GameManager.Levels.Count - 1) {
                return true;
        }
        return false;
    }

    /// <summary>
    /// Offered only with smart balls and not in iron mode.
    /// </summary>
    public bool ShouldShowSwitchToStoryButton() {
        return GamePrefManager.AreSmartBallsSelected() && !GamePrefManager.IsIronModeSelected();
    }

    /// <summary>
    /// Shows the skip-available notification once, under the same strike and stored-score rules as
    /// ShouldShowSkipButton but without the last-level check.
    /// </summary>
    private void ShouldShowSkipLabel(int strikes, int par) {
        if(!GamePrefManager.AreSmartBallsSelected() && this.wasShownSkip == false) {
            if(strikes >= par + showSkipStrikeLimit && GameManager.instance.GetLevelScore(GameManager.instance.GetCurrentLevel().FileName) == 0) {
                this.ShowNotification(LocalizationManager.instance.GetLocalizedValue("skipAvailableLabel"));
                this.wasShownSkip = true;
            }
        }
    }

    /// <summary>
    /// Shows the running score only with smart balls. Non-demo builds leave out the last level,
    /// while demo builds allow every index; with 12 levels that is 0 to 10 or 0 to 11.
    /// </summary>
    public void ShowIngameScore()
    {
        if (GamePrefManager.AreSmartBallsSelected())
        {
            if ((GameManager.instance.GetCurrentLevelIndex() < GameManager.Levels.Count - 1 && !Utils.IsDemoBuild()) ||
                GameManager.instance.GetCurrentLevelIndex() < GameManager.Levels.Count && Utils.IsDemoBuild())
            {
                this.ingameScoreText.ShowScore();
            }
        }
    }

    public void HideIngameScore()
    {
        this.ingameScoreText.Hide();
    }

    /// <summary>
    /// The default duration is the notification's own turn-off timer.
    /// </summary>
    public void ShowNotification(string message, float duration = BallNotification.TURN_OFF_TIMER) {
        this.ballNotification?.Show(message, duration);
    }

    /// <summary>
    /// Asks for confirmation before leaving smart-ball mode through SwitchBackToStory.
    /// </summary>
    public void SwitchToStory() {
        this.confirmationMenuSkipSwitch.ShowConfirmationPanel(() => InGameGui.instance.SwitchBackToStory(), LocalizationManager.instance.GetLocalizedValue("swithcToStoryConfirmation"));
    }

    public void SkipLevelClicked() {
        this.confirmationMenuSkipSwitch.ShowConfirmationPanel(() => InGameGui.instance.SkipLevel(), LocalizationManager.instance.GetLocalizedValue("skipLevelConfirmation"));
    }

    public void ShowLoadingLevelLabel(bool show) {
        this.loadingText.gameObject.SetActive(show);
    }

    /// <summary>
    /// Blocks the dragging behavior of the scrolls, sets <see cref="CanvasGroup.interactable"/> false and blocks the panels from closing and switching to other panels in an inspected time
    /// </summary>
    /// <param name="inTransition">the bool to block it or unblock</param>
    private void SetInTransition(bool inTransition) {
        this.isInTransition = inTransition;
        this.canvasGroup.interactable = !inTransition;
    }

}
