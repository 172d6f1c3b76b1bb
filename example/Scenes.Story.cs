using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using VeldeFen.GolfClubWasteland.Gameplay.IndividualElementsControllers.SceneEndings;

namespace Example
{
    // The story's scenes: the tutorial of the first hole, a hole that ends with a cinematic, the ending; and the artbook's placeholder pages.
    public static partial class Scenes
    {
        public const string CinematicLevel = "Hole34";

        static partial void AddSceneBuilders()
        {
            SceneManager.AddBuilder("Hole01", BuildTutorialLevel);
            SceneManager.AddBuilder(CinematicLevel, BuildCinematicLevel);
            SceneManager.AddBuilder("TheEnd", BuildEnding);
            foreach (var page in new[] { "Artbook/Page1", "Artbook/Page2", "Artbook/Page3" })
                Addressables.Register(page, new Texture2D(4, 4, TextureFormat.RGB24, false));
        }

        // The first hole; the first scene's canvas gets, once, the tutorial of that hole in its guide (shoot the ball, then move the camera).
        public static void BuildTutorialLevel()
        {
            BuildLevel();
            var guide = (GuideController)Get(InGameGui.instance, "guide");
            var instructions = (List<InstructionsPanel>)Get(guide, "instructions");
            if (instructions.Count > 0)
                return;
            var panel = Build<InstructionsPanel>("Instructions0", null, guide.transform, false);
            var steps = (List<InstructionStep>)Get(panel, "ingameSteps");
            steps.Add(Build<InstructionStep>("ShootBall", s =>
            {
                Set(s, "instructionStepID", GuideController.InstructionStep.SHOOT_BALL);
                Set(s, "tutorialAnimations", Build<TutorialAnimationsShoot>("Animation", null, s.transform));
            }, panel.transform, false));
            steps.Add(Build<InstructionStep>("MoveCamera", s =>
            {
                Set(s, "instructionStepID", GuideController.InstructionStep.MOVE_CAMERA);
                Set(s, "tutorialAnimations", Build<TutorialAnimationsMoveCamera>("Animation", null, s.transform));
            }, panel.transform, false));
            instructions.Add(panel);
        }

        // A hole whose end plays a cinematic: the golfer (with the shadow his flight fades) goes to its start beside the hole, the camera frames it,
        // the timeline plays with subtitles.
        public static void BuildCinematicLevel()
        {
            BuildLevel();
            var scene = Object.FindObjectOfType<SceneController>();
            var cinematic = Build<CinematicPlayer>("Cinematic", null, scene.transform, false);
            ((Transform)Get(cinematic, "cinematicZucko")).position = new Vector3(13f, 0f);
            ((Transform)Get(cinematic, "cameraPosition")).position = new Vector3(14f, 2f, -20f);
            ((PlayableDirector)Get(cinematic, "playableDirector")).duration = 16.0;
            Set(scene, "cinematic", cinematic);
            Build<ShadowController>("Shadow", s => s.gameObject.AddComponent<SpriteRenderer>(), ((Component)Get(scene, "player")).transform);
            cinematic.gameObject.SetActive(true);
        }

        // The end: the golfer walks a path after the boy, the camera zooms out, then scrolls up to the night sky, down to the house and to the credits.
        public static void BuildEnding()
        {
            sceneObjects.Clear();
            var roots = new List<GameObject>();
            var camera = Build<Camera>("Main Camera", c => c.tag = "MainCamera", null, false);
            camera.transform.position = new Vector3(0f, 5f, -25f);
            var cameraController = Add<CameraController>(camera.gameObject);
            Set(cameraController, "topBottomMenuPosition", null);
            Place(cameraController, "lowerLeftCornerLimit", new Vector3(-10f, -10f));
            Place(cameraController, "upperRightCornerLimit", new Vector3(30f, 20f));
            roots.Add(camera.gameObject);

            var zones = new GameObject("WalkingZones");
            var zone = new GameObject("Path");
            zone.transform.SetParent(zones.transform, false);
            zone.transform.position = new Vector3(10f, 1f);
            zone.AddComponent<BoxCollider2D>().size = new Vector2(60f, 4f);
            var walkingZone = Add<WalkingZone>(zone);
            Add<WalkingZones>(zones);
            roots.Add(zones);

            var player = Build<ZuckoEndGameController>("Zucko", null, null, false);
            ((ZuckoAnimationController)Get(player, "animationController")).skeletonAnimation.skeletonDataAsset = Spine.Unity.SkeletonDataAsset.FromJson(LoadAsset<TextAsset>("Spine/Zucko").text);
            Build<ShadowController>("Shadow", s => s.gameObject.AddComponent<SpriteRenderer>(), player.transform);
            roots.Add(player.gameObject);
            var boy = Build<KidInForest>("Boy", null, null, false);
            Place(boy, "finalPosition", new Vector3(12f, 0f));
            roots.Add(boy.gameObject);
            var rabbit = Build<RabbitController>("Rabbit", null, null, false);
            Place(rabbit, "upTriggerPosition", new Vector3(5f, 0f));
            roots.Add(rabbit.gameObject);

            var end = Build<EndSceneController>("EndScene", e =>
            {
                Set(e, "walkingZone", walkingZone);
                Place(e, "lowerLeftCornerLimit", new Vector3(-5f, 0f));
                Place(e, "initialBallPosition", Vector3.zero);
                Place(e, "zoomOutStartPosition", new Vector3(4f, 0f));
                Place(e, "levelEndPosition", new Vector3(8f, 0f));
                ((EdgeCollider2D)Get(e, "colliderPath")).points = new[] { new Vector2(-10f, 0f), new Vector2(30f, 0f) };
            }, null, false);
            var scroll = Add<EndScrollController>(end.gameObject);
            Place(scroll, "endScrollTopPosition", new Vector3(8f, 40f));
            Place(scroll, "endScrollmiddlePossition", new Vector3(8f, 20f));
            Place(scroll, "endScrollbottomPosition", new Vector3(8f, -20f));
            Set(scroll, "topLimit", Get(cameraController, "upperRightCornerLimit"));
            ((GameObject)Get(scroll, "nightScene")).SetActive(false);
            var input = end.gameObject.AddComponent<PlayerInput>();
            input.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            input.defaultActionMap = "EndLevel";
            BindMenu(input.actions.AddActionMap("UI"), end.Confirm, end.Select, end.SecondarySelect, end.Cancel);
            var walk = input.actions.AddActionMap("EndLevel");
            Axis(Bind(walk, "MoveCharacter", InputActionType.Value, end.MoveCharacter, "<Gamepad>/leftStick/x"),
                "<Gamepad>/dpad/left", "<Gamepad>/dpad/right", "<Keyboard>/a", "<Keyboard>/d", "<Keyboard>/leftArrow", "<Keyboard>/rightArrow");
            Bind(walk, "Pause", InputActionType.Button, end.Pause, "<Keyboard>/escape", "<Gamepad>/start");
            end.gameObject.AddComponent<EndingHoldsTheDevices>();
            roots.Add(end.gameObject);
            var final = Build<FinalSceneController>("FinalScene", null, null, false);
            Place(final, "textCameraTransform", new Vector3(0f, 3f));
            // The line that types out where the camera rises to, as it gets there.
            Build<TextTypeAnim>("Line", t => { Set(t, "key", "TheEnd"); Set(t, "animateTime", 8f); }, (Transform)Get(final, "textCameraTransform"));
            roots.Add(final.gameObject);

            var credits = (EngGameCreditsText)Get(InGameGui.instance, "endGameCredits");
            var scrollCredits = (UnityEngine.UI.Text)Get(credits, "scrollCredits");
            if (scrollCredits.GetComponent<TweenPos>() == null)
                Add<TweenPos>(scrollCredits.gameObject).rectTransform = scrollCredits.rectTransform;
            roots.Add(BuildRadio());
            Engine.Activate(roots);
        }

        // As Unity pairs the devices, they go to the ending's PlayerInput while the ending switches it to its own "UI" map for
        // the menus: then the PlayerInput kept with the PlatformInputManager, whose "UI" map calls the same menus, hears none.
        private class EndingHoldsTheDevices : MonoBehaviour
        {
            private PlayerInput kept, own;

            private void Awake()
            {
                kept = PlatformInputManager.instance.GetComponentInChildren<PlayerInput>(true);
                own = GetComponent<PlayerInput>();
            }

            private void Update() => kept.enabled = own.currentActionMap?.name != "UI";

            private void OnDisable()
            {
                if (kept != null)
                    kept.enabled = true;
            }
        }
    }
}
