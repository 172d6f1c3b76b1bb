/*
 * Builds every scene of the game in code instead of loading scene files. StartGame resets the
 * engine and the game assembly's static state, then BuildFirstScene registers a builder per scene
 * name with SceneManager and creates the lasting managers and the menu canvas. Build and Add
 * create an inactive object, add the component and call Wire, which walks its serialized fields
 * and fills each empty reference. A reference gets either a new child from Make or the scene's
 * existing instance of that game class from sceneObjects. Get, Set and Place reach fields by name
 * through FindField. BuildFirstScene, BuildMenu and BuildLevel each clear sceneObjects first and
 * end by handing their roots to Engine.Activate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Belbelia;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using VeldeFen.GolfClubWasteland.SceneSwitching;

namespace Example
{
    // The host's part of the Unity player: builds each scene's objects in code, as a scene file would.
    public static unsafe partial class Scenes
    {
        /// <summary>
        /// DeclaredOnly makes GetField see one class at a time, so FindField and Wire walk the base
        /// types themselves. NonPublic reaches private serialized fields.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Types in the same assembly as GameManager count as game classes. Only their components
        /// are shared through sceneObjects, and only their statics are reset.
        /// </summary>
        private static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
        /// <summary>
        /// Maps each game class to the first component of it wired since the last clear. Make hands
        /// that component out in place of a new one when sharing is allowed.
        /// </summary>
        private static readonly Dictionary<Type, Component> sceneObjects = new Dictionary<Type, Component>();

        /// <summary>
        /// This order is the order of LocalizationManager's languageList.
        /// </summary>
        public static readonly SystemLanguage[] Languages = { SystemLanguage.English, SystemLanguage.German, SystemLanguage.French };

        // Starts the game as a new run of the player (the last run quits first): an empty engine, the game's static state as at load, a mouse and a keyboard, then the first scene.
        public static void StartGame()
        {
            // The previous run quits before the engine is reset.
            Engine.Quit();
            Engine.Reset();
            // Generic type definitions are skipped, since their statics can't be reached without
            // type arguments.
            foreach (var type in GameAssembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                // Each static field that is neither const nor readonly goes back to its default, a
                // zeroed struct or null. Readonly statics are left to the type initializer below.
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                // Calling the static constructor through its function pointer runs the static
                // initializers again, which the runtime would otherwise run only once.
                if (type.TypeInitializer != null)
                    ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
            }
            // Only a mouse and a keyboard are added as devices here.
            InputSystem.AddDevice<Mouse>();
            InputSystem.AddDevice<Keyboard>();
            BuildFirstScene();
        }

        // The first scene: the managers that live through the whole game, and the canvas with the game's menus.
        public static void BuildFirstScene()
        {
            sceneObjects.Clear();
            // Each active level's file name maps to the plain BuildLevel. AddSceneBuilders runs
            // after this loop, so its builders for the same names are added after these.
            SceneManager.AddBuilder("Menu", BuildMenu);
            foreach (var level in LoadAsset<LevelsData>("LevelsData").GetActiveScenes())
                SceneManager.AddBuilder(level.FileName, BuildLevel);
            AddSceneBuilders();
            // The SteamPlatform object is made an active prefab and registered under its name, so
            // it is found by that address.
            var steamPlatform = new GameObject("SteamPlatform");
            steamPlatform.AddComponent<SteamPlatform>();
            MakeAsset(steamPlatform, true);
            Addressables.Register("SteamPlatform", steamPlatform);

            var roots = new List<GameObject>();
            // Builds an inactive root named after its type, runs setUp after Wire, and records the
            // root for the one Engine.Activate call at the end.
            T Root<T>(Action<T> setUp = null) where T : Component
            {
                var component = Build<T>(typeof(T).Name, setUp, null, false);
                roots.Add(component.gameObject);
                return component;
            }

            Root<Belbelia.PlayerPrefs>();
            Root<GameManager>(gm =>
            {
                Set(gm, "levelsData", LoadAsset<LevelsData>("LevelsData"));
                Set(gm, "levelsDataDemo", LoadAsset<LevelsData>("LevelsDataDemo"));
            });
            // For English this gives the addresses "Languages/English",
            // "Subtitles/EnglishEpisode1", "Subtitles/EnglishEpisode2" and
            // "Subtitles/EnglishCinematic".
            Root<LocalizationManager>(lm => lm.languageList = Languages.Select(l => new LocalizationManager.Language
            {
                languageID = l,
                languageFile = new AssetReference("Languages/" + l),
                episode1Sub = new AssetReference("Subtitles/" + l + "Episode1"),
                episode2Sub = new AssetReference("Subtitles/" + l + "Episode2"),
                cinematicSub = new AssetReference("Subtitles/" + l + "Cinematic"),
            }).ToList());
            Root<SoundManager>();
            Root<CloudSyncManager>();
            Root<AchievementManager>();
            Root<GraphicSettingsManager>();
            // The menu's input is attached to the PlatformInputManager root, which lives through
            // the whole game.
            AddMenuInput(Root<PlatformInputManager>());
            roots.Add(BuildCanvas());
            // The true argument includes inactive objects, so every ToggleButton the canvas holds
            // gets a Button. This covers ones Wire made, which Toggle never saw.
            foreach (var toggle in UnityEngine.Object.FindObjectsOfType<ToggleButton>(true))
                if (toggle.GetComponent<Button>() == null)
                    toggle.gameObject.AddComponent<Button>();
            // PreLoadScene is the last root, after the canvas and all the managers.
            Root<PreLoadScene>();
            Engine.Activate(roots);
        }

        // The canvas with the game's menus; the first scene and the menu scene hold it, and the first one kept lives on.
        public static GameObject BuildCanvas()
        {
            // Left inactive. The caller activates it with the other roots.
            var canvas = Build<DontDestroyCanvas>("Canvas", null, null, false);
            var gui = Build<InGameGui>("InGameGui", g => Set(g, "menuColors", new[] { new Color(0.9f, 0.85f, 0.7f), new Color(0.3f, 0.3f, 0.35f), new Color(0.5f, 0.6f, 0.7f), new Color(0.8f, 0.8f, 0.8f) }), canvas.transform);
            // The language page is put into settingsElements first, so AddSettings' pages follow
            // it.
            var settings = (SettingsPanel)Get(gui, "settingsPanel");
            ((List<ScrollListElement>)Get(settings, "settingsElements")).Add(Build<LanguageSettings>("LanguageSettings", null, settings.transform));
            Localized("Title", "settingsLabel", settings.transform);
            AddSettings(settings);
            AddProfile((ProfilePanel)Get(gui, "profilePanel"));
            // Only the gamepad prompt sets showWhenControllerIsConnected. The mouse prompt keeps
            // its default.
            Build<ShowHideWhenInputChange>("GamepadPrompt", p => Set(p, "showWhenControllerIsConnected", true), gui.transform);
            Build<ShowHideWhenInputChange>("MousePrompt", null, gui.transform);
            var modes = (ChooseGameModePanel)Get(gui, "chooseGameModePanel");
            AddButton(modes.transform, "StoryMode", modes.SelectStoryMode);
            AddButton(modes.transform, "ChallengeMode", modes.SelectChallengeMode);
            ((Button)Get(modes, "ironModeButton")).onClick.AddListener(modes.SetIronMode);
            ((Button)Get(Get(gui, "fullScreenScroll"), "skipLevelButton")).onClick.AddListener(gui.SkipLevelClicked);
            // The pause menu's buttons in IngameButtons' order: continue, switch to story, settings, profile, wiki, artbook,
            // reset level, one that ShowButtons never shows, the wishlist (its SocialUtil beside it) and exit.
            var menuButtons = (IngameButtons)Get(gui, "menuButtons");
            var exitPanel = (ExitPanel)Get(gui, "exitPanel");
            // Stays null until Fill has built the buttons. The wishlist action reads it only when
            // clicked, after the assignment below.
            SocialUtil wishlist = null;
            // Fill keeps this order, so pause[i] runs the i-th action. Entry 7 is null and gets no
            // listener.
            var pause = Fill(menuButtons, "buttons", gui.CloseMenu, gui.SwitchToStory, gui.ShowSettinsPanel, gui.ShowProfilePanel, gui.ShowWiki,
                gui.ShowArtbookPanel, gui.Resetlevel, null, () => wishlist.OpenSteamPage(), exitPanel.Show);
            // The SocialUtil goes on the ninth button's own object, the one whose click opens the
            // store page.
            Set(menuButtons, "wishlistButton", wishlist = pause[8].gameObject.AddComponent<SocialUtil>());
            Set(menuButtons, "exitButton", pause[9].GetButton());
            AddButton(exitPanel.transform, "ToTitle", menuButtons.BackToMainMenu);
            AddButton(exitPanel.transform, "Quit", exitPanel.Quit);
            AddButton(exitPanel.transform, "Cancel", exitPanel.Close);
            // The quick menu of a level: its open and close buttons, then the pause menu, a reset in place and the camera.
            var quick = gui.QuickMenuButtons;
            // Make is called with shared false, so each field gets a new OpenCloseMenuButton even
            // if the scene already has one.
            foreach (var part in new[] { "openButton", "closeButton" })
                Set(quick, part, Make(typeof(OpenCloseMenuButton), part, quick.transform, 1, false));
            // quickButtons[0] opens the pause menu, [1] reloads the level in place and [2] takes a
            // screenshot. The fields below reuse [1] and [2].
            var quickButtons = Fill(quick, "buttons", gui.ShowIngameMenuButtons, () => GameManager.instance.ReloadLevel(false), gui.TakeScreenshot);
            Set(gui, "resetLevelbutton", quickButtons[1].GetButton());
            Set(gui, "cameraButton", quickButtons[2].GetButton());
            quick.OpenButton.onClick.AddListener(quick.ShowButtons);
            ((OpenCloseMenuButton)Get(quick, "closeButton")).GetButton().onClick.AddListener(gui.HideIngameMenuButtons);
            ((LevelSelectZoomButton)Get(gui, "zoomButton")).GetButton().onClick.AddListener(gui.SwitchScrolls);
            // The level scroll's arrows: a press snaps one level, by the pointer (ScrollButton) or by Submit (the Button).
            var scroll = (FullScreenLevelScroll)Get(gui, "fullScreenScroll");
            // Each arrow's ScrollButton also gets a Button that snaps one level when clicked or
            // submitted. The left arrow calls SnapToLeft and the right one SnapToRight.
            foreach (var arrow in new[] { "leftScrollButton", "rightScrollButton" })
            {
                var scrollButton = (ScrollButton)Get(scroll, arrow);
                var button = scrollButton.gameObject.AddComponent<Button>();
                button.onClick.AddListener(arrow == "leftScrollButton" ? scroll.SnapToLeft : scroll.SnapToRight);
                Set(scrollButton, "button", button);
            }
            // One confirmation panel, which both of InGameGui's fields name.
            UnityEngine.Object.DestroyImmediate(((Component)Get(gui, "confdConfirmationMenuSkipSwitch")).gameObject);
            // After the separate object is destroyed, this field points to the same panel as
            // confirmationMenuSkipSwitch.
            Set(gui, "confdConfirmationMenuSkipSwitch", gui.confirmationMenuSkipSwitch);
            var levelEnd = (LevelEndScreen)Get(gui, "levelEndScreen");
            // The level end screen starts with the focus on the next level button.
            StartAt(Add<UIPanelNavigation>(levelEnd.gameObject), (Button)Get(levelEnd, "nextLevelButton"));
            ((Button)Get(levelEnd, "nextLevelButton")).onClick.AddListener(gui.LoadNextScene);
            ((Button)Get(levelEnd, "resetLevelButton")).onClick.AddListener(gui.Resetlevel);
            ((Button)Get(levelEnd, "wikiButton")).onClick.AddListener(gui.ShowWiki);
            // These panels start hidden. Their objects were all made active by Wire under the
            // canvas.
            foreach (var hidden in new[] { "quickMenuButtons", "storySplashScreen", "chooseGameModePanel", "levelEndScreen", "guide", "wikiPanel", "exitPanel", "resetPanel",
                         "confirmationMenuSkipSwitch", "artbookPanel", "settingsPanel", "profilePanel", "endGameCredits", "buyFullGameButton", "shootIndicator", "selectLevelScroll", "fullScreenScroll" })
                ((Component)Get(gui, hidden)).gameObject.SetActive(false);
            // Runs after every panel, page and button above exists, since it links their
            // navigation.
            AddMenuControls(gui);
            // The EventSystem after the menus, so that it still holds the selection while they close with the canvas.
            Build<UnityEngine.EventSystems.EventSystem>("EventSystem", null, canvas.transform);
            // The EventSystem is a child of the canvas, so it is part of the returned root.
            return canvas.gameObject;
        }

        // The menu scene: the title with its intro, "press any key", and the main menu.
        public static void BuildMenu()
        {
            sceneObjects.Clear();
            var menu = Build<MainMenu>("MainMenu", null, null, false);
            var selectMode = (SelectMode)Get(menu, "selectMode");
            var intro = (IntroAnimation)Get(selectMode, "introAnim");
            // The intro gets an Animator with two clips. UnscaledTime keeps the animation running
            // whatever Time.timeScale is.
            intro.animator = intro.gameObject.AddComponent<Animator>();
            intro.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            intro.animator.AddClip("PlayIntro", 20f, "AnimFinished");
            intro.animator.AddClip("PressAnyKey", 1f, "AnimFinished");
            ((Component)Get(selectMode, "pressAnyKeyToContinueScreen")).gameObject.SetActive(false);
            ((Component)Get(selectMode, "introAnimSoundCntroller")).gameObject.SetActive(false);
            var camera = Build<Camera>("Main Camera", c => c.tag = "MainCamera", null, false);
            // The menu scene builds its own canvas, sound manager and radio among its roots.
            Engine.Activate(new[] { camera.gameObject, menu.gameObject, BuildCanvas(), Build<SoundManager>("SoundManager", null, null, false).gameObject, BuildRadio(),
                Build<WindowsModeSetup>("WindowsModeSetup", null, null, false).gameObject });
        }

        // The radio of the menu and of each level.
        public static GameObject BuildRadio()
        {
            var radio = Build<Radio>("Radio", null, null, false);
            // Episode lengths are set before the radio is activated.
            SetUpRadio(radio);
            return radio.gameObject;
        }

        // A level: its bounds, the hole, the ball, the golfer, the camera and the input, as SceneController finds them.
        public static void BuildLevel()
        {
            sceneObjects.Clear();
            var roots = new List<GameObject>();
            var camera = Build<Camera>("Main Camera", c => c.tag = "MainCamera", null, false);
            // The camera starts at z -60, far in front of the level plane.
            camera.transform.position = new Vector3(0f, 5f, -60f);
            var cameraController = Add<CameraController>(camera.gameObject);
            // Cleared after Add has wired it, so the controller has no such reference.
            Set(cameraController, "topBottomMenuPosition", null);
            roots.Add(camera.gameObject);
            roots.Add(BuildInput());
            var scene = Build<SceneController>("SceneController", null, null, false);
            // The bounds span x from -30 to 30 and y from -10 to 20. The ball starts at (-15,
            // -0.2) and the hole sits at (15, 0). The 60-wide ground centred on x 0 covers the
            // whole width.
            Place(scene, "lowerLeftCornerLimit", new Vector3(-30f, -10f));
            Place(scene, "upperRightCornerLimit", new Vector3(30f, 20f));
            Place(scene, "initialBallPosition", new Vector3(-15f, -0.2f));
            Set(scene, "setInitialBallPosition", true);
            // Wire filled these references. Nulling them gives the plain level none of them.
            // BuildCinematicLevel sets cinematic afterwards.
            foreach (var part in new[] { "cinematic", "walkOutOfCourse", "objectToHide", "zuckoExitPoint", "zuckoExitPointIronReset" })
                Set(scene, part, null);
            // The camera's limits are the very objects the scene holds, not copies of their
            // positions.
            Set(cameraController, "lowerLeftCornerLimit", Get(scene, "lowerLeftCornerLimit"));
            Set(cameraController, "upperRightCornerLimit", Get(scene, "upperRightCornerLimit"));
            // The golfer is the ZuckoController that Wire created for the scene's player field.
            var player = (ZuckoController)Get(scene, "player");
            Add<FlyingController>(player.gameObject);
            Set(player, "FlightDistance", 8f);
            ((Transform)Get(player, "headPosition")).localPosition = new Vector3(0f, 2f);
            Set(player, "SAND_FORCE_RATIO", 0.6f);
            Build<ShadowController>("Shadow", shadow => shadow.gameObject.AddComponent<SpriteRenderer>(), player.transform);
            var golfer = (ZuckoAnimationController)Get(player, "animationController");
            // The skeleton is built from the JSON text of the "Spine/Zucko" asset.
            golfer.skeletonAnimation.skeletonDataAsset = Spine.Unity.SkeletonDataAsset.FromJson(LoadAsset<TextAsset>("Spine/Zucko").text);
            var ball = (TheBall)Get(scene, "ball");
            ball.FORCE_MULTIPLAYER = 500;
            ball.gameObject.AddComponent<SpriteRenderer>();
            ball.gameObject.AddComponent<TrailRenderer>();
            var body = ball.gameObject.AddComponent<Rigidbody2D>();
            // The body is put to sleep at once, so it rests at its start until something wakes it.
            body.Sleep();
            // The ball's rb2d field must point at this body, since Wire could not have made a
            // Rigidbody2D for it.
            Set(ball, "rb2d", body);
            Set(scene, "ballCollider", ball.gameObject.AddComponent<CircleCollider2D>());
            var hole = new GameObject("Hole");
            // The hole's collider is a trigger tagged "Hole".
            hole.tag = "Hole";
            hole.transform.SetParent(scene.transform, false);
            hole.transform.position = new Vector3(15f, 0f);
            var holeCollider = hole.AddComponent<BoxCollider2D>();
            holeCollider.isTrigger = true;
            Set(scene, "holeCollider", holeCollider);
            var ground = new GameObject("Ground");
            ground.transform.SetParent(scene.transform, false);
            ground.transform.position = new Vector3(0f, -1f);
            ground.AddComponent<BoxCollider2D>().size = new Vector2(60f, 1f);
            // One walking zone, 60 wide and 4 tall, centred at y 1 above the ground.
            var zones = new GameObject("WalkingZones");
            zones.transform.SetParent(scene.transform, false);
            var zone = new GameObject("Fairway");
            zone.transform.SetParent(zones.transform, false);
            zone.transform.position = new Vector3(0f, 1f);
            zone.AddComponent<BoxCollider2D>().size = new Vector2(60f, 4f);
            Add<WalkingZone>(zone);
            Add<WalkingZones>(zones);
            Build<AdvanceFlyingGrid>("FlyingGrid", grid =>
            {
                // Eleven nodes at x = -25 + 5i and y 4, so from -25 to 25 in steps of 5. Each
                // links to the node before and after it. Node 0 links only to 1 and node 10 only
                // to 9, so the grid is a single line.
                for (int i = 0; i < 11; i++)
                {
                    var node = new AdvanceNode(i, new Vector2(-25f + 5f * i, 4f));
                    if (i > 0)
                        node.neighbours.Add(i - 1);
                    if (i < 10)
                        node.neighbours.Add(i + 1);
                    grid.nodes.Add(node);
                }
            }, scene.transform);
            roots.Add(scene.gameObject);
            // These hooks fill in the parts that differ per level after the common ones exist.
            AddToLevel(scene.transform);
            AddAchievementObjects(scene.transform);
            AddHazards(scene.transform);
            AddAmbience(scene.transform);
            roots.Add(BuildRadio());
            Engine.Activate(roots);
        }

        // The level's input: the InputManager and, beside it, the player's actions as its PlayerInput invokes them.
        private static GameObject BuildInput()
        {
            var manager = Build<InputManager>("InputManager", null, null, false);
            var input = manager.gameObject.AddComponent<PlayerInput>();
            input.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            input.defaultActionMap = "Gameplay";
            var gameplay = input.actions.AddActionMap("Gameplay");
            // Aim takes the left stick plus a WASD 2DVector composite, added to the action that
            // Bind returns.
            Bind(gameplay, "Aim", InputActionType.Value, manager.Aim, "<Gamepad>/leftStick").AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
            Bind(gameplay, "Shot", InputActionType.Button, manager.Shot, "<Gamepad>/buttonSouth", "<Keyboard>/space");
            Bind(gameplay, "AimCancel", InputActionType.Button, manager.AimCancel, "<Gamepad>/buttonEast", "<Keyboard>/backspace");
            // Zoom has no plain bindings, only two 1DAxis composites: dpad down/up and Q/E.
            var zoom = Bind(gameplay, "Zoom", InputActionType.Value, manager.Zoom);
            zoom.AddCompositeBinding("1DAxis").With("Negative", "<Gamepad>/dpad/down").With("Positive", "<Gamepad>/dpad/up");
            zoom.AddCompositeBinding("1DAxis").With("Negative", "<Keyboard>/q").With("Positive", "<Keyboard>/e");
            // Move takes the right stick plus the arrow keys, through Arrows.
            Arrows(Bind(gameplay, "Move", InputActionType.Value, manager.Move, "<Gamepad>/rightStick"));
            Bind(gameplay, "CenterCamera", InputActionType.Button, manager.CenterCamera, "<Gamepad>/rightStickPress", "<Keyboard>/c");
            Bind(gameplay, "Pause", InputActionType.Button, manager.Pause, "<Gamepad>/start", "<Keyboard>/escape");
            return manager.gameObject;
        }

        // An action of a PlayerInput that invokes its handler as Unity events do, on each of its bindings.
        private static InputAction Bind(InputActionMap map, string name, InputActionType type, Action<InputAction.CallbackContext> handler, params string[] bindings)
        {
            // The bindings are added in the order given. The action is returned so callers can add
            // composites.
            var action = map.AddAction(name, type);
            foreach (var binding in bindings)
                action.AddBinding(binding);
            // The handler hears all three phases, so a button handler sees the press start,
            // perform and release.
            action.started += handler;
            action.performed += handler;
            action.canceled += handler;
            return action;
        }

        /// <summary>
        /// Adds the four arrow keys as a 2DVector composite next to the action's other bindings.
        /// </summary>
        private static void Arrows(InputAction action) => action.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow").With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");

        // Adds a component with its serialized references filled to an object being built.
        public static T Add<T>(GameObject go) where T : Component
        {
            var component = go.AddComponent<T>();
            // Wire runs after AddComponent, so the new component first gets its empty references
            // filled.
            Wire(component, 0);
            return component;
        }

        // A button whose onClick runs an action, as the inspector sets it.
        public static Button AddButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            // Build activates the button's object at once, under the given parent.
            var button = Build<Button>(name, null, parent);
            button.onClick.AddListener(onClick);
            return button;
        }

        // A list of menu buttons, each its own object, built hidden, whose button runs its action, as a scene file lists them.
        private static TweenFadeButtons[] Fill(Component owner, string field, params UnityEngine.Events.UnityAction[] onClicks)
        {
            // The array's length and order follow onClicks. For example, field "buttons" with ten
            // actions makes objects buttons0 to buttons9.
            var buttons = new TweenFadeButtons[onClicks.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                // shared false gives each entry its own object.
                buttons[i] = (TweenFadeButtons)Make(typeof(TweenFadeButtons), field + i, owner.transform, 1, false);
                Set(buttons[i], "button", buttons[i].gameObject.AddComponent<Button>());
                // Each button gets its own Button, stored in its "button" field, and its own
                // TweenPos as tween.
                buttons[i].tween = Add<TweenPos>(buttons[i].gameObject);
                if (onClicks[i] != null)
                    buttons[i].GetButton().onClick.AddListener(onClicks[i]);
                // Every button is hidden after it is built.
                buttons[i].gameObject.SetActive(false);
            }
            // The owner's field holds the same array that is returned, so callers can index it by
            // action order.
            Set(owner, field, buttons);
            return buttons;
        }

        /// <summary>
        /// Moves the object behind a field, whether the field holds a Component or a GameObject. A
        /// field holding neither fails on the GameObject cast.
        /// </summary>
        private static void Place(Component owner, string field, Vector3 position)
        {
            var value = Get(owner, field);
            ((value as Component)?.transform ?? ((GameObject)value).transform).position = position;
        }

        // The radio's episode data and the level's other parts (Scenes.Settings.cs).
        static partial void SetUpRadio(Radio radio);

        /// <summary>
        /// A partial method with no implementation compiles to nothing, so calls to it are dropped.
        /// </summary>
        static partial void AddToLevel(Transform level);

        // The objects of a level that trigger achievements (Scenes.Achievements.cs), its hazards and active elements
        // (Scenes.Hazards.cs), its sounds and animated surroundings (Scenes.Ambience.cs); SceneManager.GetActiveScene().name
        // tells which level is being built.
        static partial void AddAchievementObjects(Transform level);

        static partial void AddHazards(Transform level);

        static partial void AddAmbience(Transform level);

        // Builders of scenes other than the plain level, such as the ending (Scenes.Story.cs).
        static partial void AddSceneBuilders();

        // The other elements of the settings panel and the profile panel (Scenes.Settings.cs).
        static partial void AddSettings(SettingsPanel settings);

        static partial void AddProfile(ProfilePanel profile);

        // The menus' input, kept with the PlatformInputManager; the navigation between the menus' buttons and the gamepad button image beside the prompts (Scenes.Input.cs).
        static partial void AddMenuInput(PlatformInputManager platform);

        static partial void AddMenuControls(InGameGui gui);

        // A text whose key TextComponenetLocalization shows in the current language.
        public static Text Localized(string name, string key, Transform parent)
        {
            // The text sits on its own child under a holder, not directly under the parent.
            var holder = new GameObject(name + "Holder");
            holder.transform.SetParent(parent, false);
            // setUp sets the key before activation. The Text is found on the localized object
            // itself.
            return Build<TextComponenetLocalization>(name, t => Set(t, "key", key), holder.transform).GetComponent<Text>();
        }

        /// <summary>
        /// The handle's Result is taken straight away, with no wait.
        /// </summary>
        public static T LoadAsset<T>(string address) => Addressables.LoadAssetAsync<T>(address).Result;

        // Makes an object of the scene with its serialized references filled, as the scene file holds them, then activates it.
        public static T Build<T>(string name, Action<T> setUp = null, Transform parent = null, bool activate = true) where T : Component
        {
            // Inactive from the start, so no component runs before Wire and setUp are done.
            var go = new GameObject(name);
            go.SetActive(false);
            // Here the parent is set before the RectTransform is added. With a null parent the
            // object is a root.
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.AddComponent<RectTransform>();
            var component = go.AddComponent<T>();
            Wire(component, 0);
            // setUp runs after Wire, so it can overwrite what Wire put in place.
            setUp?.Invoke(component);
            // Builders pass false for roots and activate them together through Engine.Activate.
            if (activate)
                go.SetActive(true);
            return component;
        }

        // A prefab: an object outside the scene that Instantiate copies.
        private static void MakeAsset(GameObject go, bool active)
        {
            // A null object is ignored.
            if (go == null)
                return;
            go.SetActive(false);
            // The object is detached from its parent and marked as an asset, so it is outside the
            // scene.
            go.transform.SetParent(null, false);
            typeof(GameObject).GetField("isAsset", Fields).SetValue(go, true);
            go.SetActive(active);
        }

        // Gives every empty serialized reference of a component an object of its own (or the scene's one of a game class, unless
        // another field of the component holds that class already), as a scene file does.
        private static void Wire(object target, int depth)
        {
            // Only the first component of each game class is recorded. TryAdd leaves an earlier
            // one in place.
            if (target is Component component && target.GetType().Assembly == GameAssembly)
                sceneObjects.TryAdd(target.GetType(), component);
            // Holds the field types that already asked for a shared object on this component. For
            // example, with two fields of the same game class, the first gets the scene's one and
            // the second gets its own new object.
            var given = new HashSet<Type>();
            // The walk goes from the concrete type up to, but not into, MonoBehaviour, so Unity's
            // base fields are left alone.
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Fields))
                {
                    // Only public or [SerializeField] fields are filled. Readonly,
                    // [NonSerialized], primitive and enum fields are skipped.
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || field.FieldType.IsPrimitive || field.FieldType.IsEnum)
                        continue;
                    var value = field.GetValue(target);
                    var fieldType = field.FieldType;
                    if (fieldType == typeof(string))
                        value = string.IsNullOrEmpty((string)value) && field.IsDefined(typeof(Spine.Unity.SpineAnimation)) ? field.Name : value ?? "";
                    else if (fieldType == typeof(AnimationCurve))
                        value ??= AnimationCurve.Linear(0f, 0f, 1f, 1f);
                    else if (fieldType.IsArray)
                        value ??= Array.CreateInstance(fieldType.GetElementType(), 0);
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                        value ??= Activator.CreateInstance(fieldType);
                    else if (value == null && depth < 8 && target is Component owner)
                    {
                        // given.Add returns true only the first time a type is seen on this
                        // component, which is when Make may share.
                        value = Make(fieldType, field.Name, owner.transform, depth, given.Add(fieldType));
                        // Any field whose name contains "prefab", in any case, gets an inactive
                        // asset, for example prefabButton.
                        if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                            MakeAsset((value as Component)?.gameObject ?? value as GameObject, false);
                    }
                    else if (value == null && fieldType.IsDefined(typeof(SerializableAttribute)) && !fieldType.IsAbstract && fieldType.GetConstructor(Type.EmptyTypes) != null)
                        value = Activator.CreateInstance(fieldType);
                    // Recurses into plain serializable class instances, but not collections or
                    // Unity objects. Depth stops at 8.
                    if (value != null && !fieldType.IsValueType && value.GetType().IsDefined(typeof(SerializableAttribute)) && !(value is IEnumerable) && !(value is UnityEngine.Object) && depth < 8)
                        Wire(value, depth + 1);
                    // Every field visited is written back, whether or not its value changed.
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Returns null for types it cannot make. Component types get their own object with a
        /// RectTransform.
        /// </summary>
        private static object Make(Type type, string name, Transform parent, int depth, bool shared = true)
        {
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                return go;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                return go.AddComponent<RectTransform>();
            }
            // An abstract component type becomes the first concrete subclass found in the game
            // assembly. With none found, it falls through and returns null.
            if (type.IsAbstract && type.IsSubclassOf(typeof(Component)))
                type = GameAssembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(type) && !t.IsAbstract) ?? type;
            if (type.IsSubclassOf(typeof(Component)) && !type.IsAbstract)
            {
                // Hands out the recorded component only when sharing is allowed and the class is
                // the game's.
                if (shared && type.Assembly == GameAssembly && sceneObjects.TryGetValue(type, out var existing))
                    return existing;
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                go.AddComponent<RectTransform>();
                var component = go.AddComponent(type);
                // Wire runs one level deeper, which also records this component in sceneObjects if
                // it is the first of its class.
                Wire(component, depth + 1);
                return component;
            }
            // Plain serializable classes with a public parameterless constructor are created
            // empty.
            if (type.IsDefined(typeof(SerializableAttribute)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }

        /// <summary>
        /// Reads a field by name, private ones included, from the first class up the hierarchy that
        /// declares it.
        /// </summary>
        public static object Get(object target, string field) => FindField(target, field).GetValue(target);

        // Sets a serialized field, as the inspector does.
        public static void Set(object target, string field, object value) => FindField(target, field).SetValue(target, value);

        /// <summary>
        /// Starts at the object's own type and walks up through every base type.
        /// </summary>
        private static FieldInfo FindField(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields);
                if (info != null)
                    return info;
            }
            // A name that no class in the hierarchy declares throws MissingFieldException with the
            // type's name.
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
