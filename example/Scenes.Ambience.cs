/*
 * Fills a level with its sounds and animated surroundings. The common part swaps the ball's sound
 * controller for a fresh BallSoundController and starts the atmosphere. After that, a switch on
 * the active scene's name builds that hole's extras, and any other name gets only the common part.
 * The extras are made of HazardPart trigger boxes and of small helpers: Solid makes blocking
 * boxes, Origin puts a skeleton under a holder, Mark moves a transform beside its owner, Wind
 * makes a wind zone and Mask turns a part into a sprite mask. Many fields are filled by name
 * through Get and Set, so each name must match the field that the component's code reads.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using VeldeFen.GolfClubWasteland.Audio;
using VeldeFen.GolfClubWasteland.Gameplay;
using Gameplay.ActiveSceneElements.Implementations;

namespace Example
{
    public static partial class Scenes
    {
        // A level's sounds and animated surroundings. Every level plays its atmosphere and its ball sounds; Hole03 has a puddle, a sand trap and a concrete wall,
        // Hole04 a giraffe, Hole05 winds and grain, Hole06 a tunnel, Hole07 seagulls and a squirrel, Hole08 a metro and a kid,
        // Hole09 boys in the foreground, Hole10 a club with its music.
        static partial void AddAmbience(Transform level)
        {
            var scene = level.GetComponent<SceneController>();
            var ball = (TheBall)Get(scene, "ball");
            // The old controller's whole GameObject is destroyed at once, not at the end of the
            // frame. The ball's field is then pointed at a new controller on the ball itself, so
            // only one controller is left.
            Object.DestroyImmediate(((Component)Get(ball, "soundController")).gameObject);
            Set(ball, "soundController", ball.gameObject.AddComponent<BallSoundController>());
            var atmosphere = Build<AtmosphereSoundController>("Atmosphere", a => a.MyEvent1 = new EventReference { Path = "event:/Atmosphere/Atmos" }, level);
            // Nothing in the game starts the atmosphere: the scene does, in its first frame.
            atmosphere.Invoke(nameof(AtmosphereSoundController.StartSound), 0f);
            switch (SceneManager.GetActiveScene().name)
            {
                case "Hole03":
                    // The sand trap's collider becomes the scene's only sand surface.
                    var sand = HazardPart<SandAnimController>("SandTrap", level, new Vector3(2f, -0.6f), new Vector2(4f, 1f));
                    Origin(sand.skeletonAnimation, sand.transform);
                    Set(scene, "sandSurfaces", new Collider2D[] { sand.GetComponent<Collider2D>() });
                    var puddle = HazardPart<HazardAnimController>("Puddle", level, new Vector3(-4f, -0.6f), new Vector2(3f, 1f));
                    Origin(puddle.skeletonAnimation, puddle.transform);
                    // The puddle plays its water hit sound when the ball lands in it.
                    Set(puddle, "playSound", true);
                    Set(puddle, "soundEvent", new EventReference { Path = "event:/AdditionalSounds/Golfer_Ball_Hits_Water" });
                    Solid("ConcreteWall", level, new Vector3(10f, 1f), new Vector2(1f, 3f)).tag = "Concrete";
                    break;
                case "Hole04":
                    HazardPart<ZirafaController>("Giraffe", level, new Vector3(6f, 2f), new Vector2(2f, 5f)).tag = "Giraffe";
                    break;
                case "Hole05":
                    // Entries in the three arrays go by index. The wind at angle 90 is on 3
                    // seconds and off 2, and the one at 180 is on 4 and off 2.
                    var timer = Build<WindsTimerController>("Winds", null, level);
                    Set(timer, "winds", new[] { Wind(level, new Vector3(-4f, 2f), 90f), Wind(level, new Vector3(6f, 3f), 180f) });
                    Set(timer, "windsOnTime", new[] { 3f, 4f });
                    Set(timer, "windOffTime", new[] { 2f, 2f });
                    // The ball gets a ConstantForce2D that starts off.
                    ball.gameObject.AddComponent<ConstantForce2D>().enabled = false;
                    // The grain effect sits on the camera object, looked up in sceneObjects by its
                    // CameraController type.
                    var grain = sceneObjects[typeof(CameraController)].gameObject.AddComponent<PostProcessing>();
                    Set(grain, "curMaterial", new Material(null));
                    break;
                case "Hole06":
                    var underground = Build<EnteringUndergroundController>("Tunnel", null, level);
                    Place(underground, "undergroundLimit", new Vector3(5f, 0f));
                    // Both masks cover the same 14 by 4 area at (12, 1). The second one also gets
                    // the ball's GameObject.
                    Mask(HazardPart<MaskController>("TunnelMask", level, new Vector3(12f, 1f), new Vector2(14f, 4f)));
                    Set(Mask(HazardPart<MaskControllerForBall>("TunnelMaskForBall", level, new Vector3(12f, 1f), new Vector2(14f, 4f))), "ball", ball.gameObject);
                    break;
                case "Hole07":
                    // Two gulls, at x 2 and 6. Only the second walks, between x - 2 and x + 2,
                    // which is 4 to 8 for it. Both share the scene's corner limits.
                    foreach (var (x, walking) in new[] { (2f, false), (6f, true) })
                    {
                        var gull = HazardPart<SeagullController>("Seagull", level, new Vector3(x, -0.3f), new Vector2(0.6f, 0.6f));
                        Set(gull, "lowerLeftCornerLimit", Get(scene, "lowerLeftCornerLimit"));
                        Set(gull, "upperRightCornerLimit", Get(scene, "upperRightCornerLimit"));
                        Set(gull, "walkEnabled", walking);
                        Mark(gull, "leftWalkLimit", new Vector3(x - 2f, 0f));
                        Mark(gull, "rightWalkLimit", new Vector3(x + 2f, 0f));
                    }
                    // The squirrel runs between x 7 and 13 at speed 4, starting at the right end.
                    var squirrelHazard = HazardPart<SquirrelHazard>("SquirrelHazard", level, new Vector3(10f, -0.6f), new Vector2(4f, 1f));
                    Place(squirrelHazard, "leftPosition", new Vector3(7f, -0.3f));
                    Place(squirrelHazard, "rightPosition", new Vector3(13f, -0.3f));
                    var squirrel = (Squirrel)Get(squirrelHazard, "squirrel");
                    squirrel.transform.position = new Vector3(13f, -0.3f);
                    Set(squirrel, "speed", 4f);
                    break;
                case "Hole08":
                    var metro = HazardPart<MetroSwitch>("Metro", level, new Vector3(2f, 1f), new Vector2(6f, 4f));
                    // Each named field of the metro gets its position from this table, handed to
                    // Place.
                    foreach (var (field, position) in new[] { ("bottomLeft", new Vector3(-1f, -1f)), ("topRight", new Vector3(5f, 3f)), ("secondBottomLeft", new Vector3(1f, -1f)),
                                 ("secondTopRight", new Vector3(12f, 3f)), ("secondFlagPosition", new Vector3(12f, 0f)), ("bestCameraTransform", new Vector3(4f, 2f)), ("exitPosition", new Vector3(10f, 0f)) })
                        Place(metro, field, position);
                    // The two safe colliders and the train roof are blocking boxes of the same
                    // size and place, each a child of the metro.
                    foreach (var field in new[] { "safeCollider1", "safeCollider2", "trainRoof" })
                        Set(metro, field, Solid(field, metro.transform, new Vector3(4f, 2f), new Vector2(4f, 0.5f)));
                    var kid = Build<MetroKid>("MetroKid", null, level);
                    kid.transform.position = new Vector3(-4f, -0.3f);
                    // The point where the kid disappears is moved out from under the kid by Mark,
                    // so it stays at x 14 while the kid moves.
                    Mark(kid, "disapearTransform", new Vector3(14f, 0f));
                    break;
                case "Hole09":
                    Build<BoyInForeground>("Boy", null, level).transform.position = new Vector3(-8f, -2f);
                    // The running boy follows the ball's transform, set in the action passed to
                    // Build.
                    var runningBoy = Build<RunningBoyInForeground>("RunningBoy", b => Set(b, "followObjectTranform", ball.transform), level);
                    runningBoy.transform.position = new Vector3(-4f, -2f);
                    Mark(runningBoy, "chnagePositionTranfsorm", new Vector3(0f, 0f));
                    Mark(runningBoy, "finalTranform", new Vector3(20f, 0f));
                    break;
                case "Hole10":
                    // The door's closed and opened points are local to the switch at x -6: 8 to
                    // the right, and 4 higher when open. nodeID is 5 here and 4 in Hole02.
                    var door = HazardPart<SwitchDoorController>("ClubDoorSwitch", level, new Vector3(-6f, 0f), Vector2.one);
                    ((Transform)Get(door, "closedPosition")).localPosition = new Vector3(8f, 0f);
                    ((Transform)Get(door, "openedPosition")).localPosition = new Vector3(8f, 4f);
                    Set(door, "nodeID", 5);
                    var glass = HazardPart<GlassController>("ClubWindow", level, new Vector3(6f, 1f), new Vector2(0.5f, 3f));
                    Set(glass, "glassCollider", Solid("Pane", glass.transform, new Vector3(6f, 1f), new Vector2(0.5f, 3f)));
                    // The break zone has the same centre as the pane but is twice as wide, 1
                    // against 0.5.
                    Set(glass, "breakZone", Solid("BreakZone", glass.transform, new Vector3(6f, 1f), new Vector2(1f, 3f)));
                    // The club music is given the door and the window, and is placed past both at
                    // x 10.
                    Build<SomaMusicController>("ClubMusic", m => { Set(m, "switchDoorController", door); Set(m, "glassController", glass); }, level).transform.position = new Vector3(10f, 1f);
                    var sign = Build<StudioEventEmitter>("NeonSign", e => e.EventReference = new EventReference { Path = "event:/Club/Neon_Buzz" }, level);
                    // The neon sign starts playing at once and then gets a volume controller.
                    sign.Play();
                    sign.gameObject.AddComponent<EventEmitterVolumeController>();
                    break;
            }
        }

        // A solid part of a level.
        private static BoxCollider2D Solid(string name, Transform parent, Vector3 position, Vector2 size)
        {
            // Unlike HazardPart, this collider keeps Unity's default isTrigger of false, so it
            // blocks. The position is in world space.
            var solid = Build<BoxCollider2D>(name, null, parent);
            solid.transform.position = position;
            solid.size = size;
            return solid;
        }

        // The object that places an animation where it plays.
        private static void Origin(Component skeleton, Transform owner)
        {
            // With worldPositionStays false, the skeleton keeps its local offset and now sits
            // under a new Origin child of the owner, not under the owner itself.
            var origin = new GameObject("Origin").transform;
            origin.SetParent(owner, false);
            skeleton.transform.SetParent(origin, false);
        }

        // A place that a moving part of the surroundings looks at, beside it in the level.
        private static void Mark(Component owner, string field, Vector3 position)
        {
            var mark = (Transform)Get(owner, field);
            // The mark becomes a sibling of its owner before its world position is set, so later
            // moves of the owner no longer carry it.
            mark.SetParent(owner.transform.parent, false);
            mark.position = position;
        }

        private static WindDirectional Wind(Transform level, Vector3 position, float angle)
        {
            // The wind is a 2 by 6 trigger box turned by angle degrees about z, with force 5 and a
            // Steam particle child.
            var wind = HazardPart<WindDirectional>("Wind", level, position, new Vector2(2f, 6f));
            wind.transform.eulerAngles = new Vector3(0f, 0f, angle);
            wind.windForce = 5f;
            Build<ParticleSystem>("Steam", null, wind.transform);
            return wind;
        }

        private static T Mask<T>(T mask) where T : Component
        {
            // collider2D gets the trigger box that HazardPart added, so HazardPart must come
            // first.
            mask.gameObject.AddComponent<SpriteMask>();
            Set(mask, "collider2D", mask.GetComponent<Collider2D>());
            return mask;
        }
    }
}
