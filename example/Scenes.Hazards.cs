/*
 * Builds a level's hazards and active elements. The ball is tagged for every level, then a switch
 * on the active scene's name builds Hole01 and Hole02 in place and hands Hole03 to Hole06 to one
 * method each. Any other name gets only the tag. Almost every part comes from HazardPart, a
 * trigger box at a world position that can also be stored in a named field. Points and extra areas
 * go under the part through Spot and Area, and some skeletons are loaded through Skeleton. Fields
 * are read and written by name through Get and Set, so each string must match a field that the
 * part's code reads.
 */
using System.Collections.Generic;
using Gameplay.ActiveSceneElements.Implementations;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using VeldeFen.GolfClubWasteland.Gameplay;

namespace Example
{
    public static partial class Scenes
    {
        // A level's hazards and active elements, on the fairway right of the tee: a pond and a thunder cloud in Hole01,
        // a switch with the door it drives, a pipe and a pair of platforms in Hole02, the others in Hole03 to Hole06.
        static partial void AddHazards(Transform level)
        {
            var scene = level.GetComponent<SceneController>();
            ((Component)Get(scene, "ball")).tag = "Ball";
            switch (SceneManager.GetActiveScene().name)
            {
                case "Hole01":
                    var pond = HazardPart<WaterHazard>("Pond", level, new Vector3(4f, -0.6f), new Vector2(4f, 1f));
                    var splash = new GameObject("Splash").transform;
                    splash.SetParent(pond.transform, false);
                    Add<WaterController>(pond.gameObject).skeletonAnimation.transform.SetParent(splash, false);
                    HazardPart<ThunderController>("ThunderCloud", level, new Vector3(8f, 6f), new Vector2(2f, 4f));
                    break;
                case "Hole02":
                    // The door points are local to the switch at x -10: closed 6 to the right,
                    // open 4 higher.
                    var doorSwitch = HazardPart<SwitchDoorController>("DoorSwitch", level, new Vector3(-10f, 0f), Vector2.one);
                    ((Transform)Get(doorSwitch, "closedPosition")).localPosition = new Vector3(6f, 0f);
                    ((Transform)Get(doorSwitch, "openedPosition")).localPosition = new Vector3(6f, 4f);
                    Set(doorSwitch, "nodeID", 4);
                    var pipe = HazardPart<PipeControlPair>("Pipe", level, new Vector3(4f, -0.6f), new Vector2(2f, 1f));
                    // The pipe's trigger is the box that HazardPart added. A ball taken in leaves
                    // 6 right and 3 up, with velocity (2, 3).
                    Set(pipe, "triggerCollider", pipe.GetComponent<BoxCollider2D>());
                    ((Transform)Get(pipe, "exitPoint")).localPosition = new Vector3(6f, 3f);
                    Set(pipe, "exitVeclocity", new Vector2(2f, 3f));
                    // The first platform's low point is 3 below. The second platform starts at (4,
                    // -3) and its top point is (4, 0), so both move through 3 units.
                    var platforms = HazardPart<ThreePlatforms>("Platforms", level, new Vector3(-6f, -0.6f), new Vector2(2f, 1f));
                    Set(platforms, "triggerCollider", platforms.GetComponent<BoxCollider2D>());
                    ((Transform)Get(platforms, "FirstPlatformBotPos")).localPosition = new Vector3(0f, -3f);
                    ((GameObject)Get(platforms, "SecondPlatform")).transform.localPosition = new Vector3(4f, -3f);
                    ((Transform)Get(platforms, "SecondPlatformTopPos")).localPosition = new Vector3(4f, 0f);
                    break;
                case "Hole03":
                    OtherHazards(level, scene);
                    break;
                case "Hole04":
                    ElementsSendingTheBallOn(level);
                    break;
                case "Hole05":
                    ElementsTakingTheGolferAlong(level);
                    break;
                case "Hole06":
                    SwitchLiftsAndPlatform(level, scene);
                    break;
            }
        }

        // Hole03: Ursula, a fire, a cow, a toxic pond, squirrels, a stone that makes a shot unlucky, and the point where the golfer walks out.
        private static void OtherHazards(Transform level, SceneController scene)
        {
            Ursula(level, new Vector3(-8f, 0f));
            HazardPart<FireHazard>("Fire", level, new Vector3(-4f, -0.6f), new Vector2(2f, 1f));
            // The cow's trigger box goes into eatBallArea, and its skeleton data is loaded from
            // Spine/Cow.
            var cow = HazardPart<CowHazard>("Cow", level, new Vector3(0f, -0.2f), new Vector2(2f, 1f), "eatBallArea");
            Skeleton(cow.skeletonAnimation, "Cow");
            var toxic = HazardPart<WaterHazard>("ToxicPond", level, new Vector3(4f, -0.6f), new Vector2(2f, 1f));
            var toxicSplash = new GameObject("ToxicSplash").transform;
            toxicSplash.SetParent(toxic.transform, false);
            Add<ToxicWaterController>(toxic.gameObject).skeletonAnimation.transform.SetParent(toxicSplash, false);
            // The squirrels' two end points are 2 either side of the part, and the squirrel stored
            // in the part's field runs at speed 4.
            var squirrels = HazardPart<SquirrelHazard>("Squirrels", level, new Vector3(8f, -0.2f), new Vector2(4f, 2f));
            Spot(squirrels, "leftPosition", new Vector3(-2f, 0f));
            Spot(squirrels, "rightPosition", new Vector3(2f, 0f));
            Set(Get(squirrels, "squirrel"), "speed", 4f);
            HazardPart<UnluckyShotTrigger>("UnluckyStone", level, new Vector3(11f, 0f), Vector2.one);
            // The walk-out point at x -18 becomes the scene's walkOutOfCourse, the only scene
            // field set in this method.
            Set(scene, "walkOutOfCourse", HazardPart<WalkOutOfCourse>("WalkOut", level, new Vector3(-18f, -0.2f), Vector2.one));
        }

        // Hole04: the elements that carry the ball and hand it back moving.
        private static void ElementsSendingTheBallOn(Transform level)
        {
            // In this method the trigger box of each part goes into the field named last in its
            // HazardPart call, such as zoneToActivate.
            HazardPart<Planet>("Planet", level, new Vector3(-9f, -0.2f), new Vector2(2f, 1f), "zoneToActivate");
            var tail = HazardPart<CowTail>("CowTail", level, new Vector3(9.5f, -0.2f), new Vector2(2f, 1f), "tailHitArea");
            Spot(tail, "startBallHitPosition", new Vector3(0.5f, 1f));
            Skeleton(tail.skeletonAnimation, "CowTail");
            var tennis = HazardPart<TennisMachine>("TennisMachine", level, new Vector3(12f, -0.2f), new Vector2(2f, 1f), "colliderToActivate");
            Spot(tennis, "shootPosition", new Vector3(0.5f, 1f));
            Set(tennis, "shootVector", new Vector2(4f, 6f));
            // The tennis machine's skeleton is read from its skeletonAnimation field by name, not
            // through a property as the cow's tail is.
            Skeleton((SkeletonAnimation)Get(tennis, "skeletonAnimation"), "TennisMachine");
            // The bird starts 5 above the pickup zone. The drop and animation start points are 0.2
            // either side, the right limit is 40 away, and the camera moves to z -30 in 1 second.
            var gull = HazardPart<BirdBallPickup>("Gull", level, new Vector3(-12f, -0.2f), new Vector2(2f, 1f), "colliderToActivate");
            Spot(gull, "bird", new Vector3(0f, 5f));
            Spot(gull, "dropDownPosition", new Vector3(-0.2f, 0f));
            Spot(gull, "animationStartPosition", new Vector3(0.2f, 0f));
            Spot(gull, "rightLimit", new Vector3(40f, 0f));
            Set(gull, "cameraPositionZ", -30f);
            Set(gull, "cameraMoveDuration", 1f);
            Set(gull, "dropVelocity", new Vector2(2f, 2f));
            // The Animator gets a FlyOffWithBall clip before it is stored in the gull's animator
            // field.
            var flyOff = gull.gameObject.AddComponent<Animator>();
            flyOff.AddClip("FlyOffWithBall", 1f, "DropBall");
            Set(gull, "animator", flyOff);
            var belt = HazardPart<ConveyerBelt>("ConveyerBelt", level, new Vector3(7f, -0.2f), new Vector2(2f, 1f), "colliderOfBelt");
            // The belt moves at (2, 0) between borders 1 to the left and right of its centre.
            Set(belt, "speed", new Vector3(2f, 0f));
            Spot(belt, "leftBorder", new Vector3(-1f, 0f));
            Spot(belt, "rightBorder", new Vector3(1f, 0f));
            var escalator = HazardPart<SimpleMoovinSteps>("Escalator", level, new Vector3(-2f, -0.6f), Vector2.one, "triggerCollider");
            // The golfer's ride zone is a second trigger, below and to the left of the escalator's
            // own box.
            Set(escalator, "zuckoShouldRideCollider", Area(escalator.transform, "RideZone", new Vector3(-1.5f, 0.4f), Vector2.one));
            foreach (var mask in new[] { "maskStart", "maskEnd" })
                new GameObject("Edge").transform.SetParent(((Component)Get(escalator, mask)).transform, false);
            var step = new GameObject("EscalatorStep");
            step.AddComponent<SpriteRenderer>();
            MakeAsset(step, false);
            // The step object becomes an asset and is registered under the key EscalatorStep,
            // which is the same key the AssetReference on the next line uses.
            Addressables.Register("EscalatorStep", step);
            Set(escalator, "stepPrefab", new AssetReference("EscalatorStep"));
            // The steps are counted as 1 at the start, 2 in the middle and 1 at the end, each 0.5
            // wide and moving 0.25 vertically.
            Set(escalator, "startCount", 1);
            Set(escalator, "middleCount", 2);
            Set(escalator, "endCount", 1);
            Set(escalator, "stepWidth", 0.5f);
            Set(escalator, "stepVerticalMove", 0.25f);
            Set(escalator, "speed", 1f);
            Set(escalator, "cameraZPozition", -30f);
            var skylight = HazardPart<HorizontalGlassController>("Skylight", level, new Vector3(-5f, -0.6f), new Vector2(2f, 1f));
            // The pane is a blocking 2 by 0.2 box. The break zone is a trigger 0.5 above it, and
            // the limits sit 1 to each side, 0.4 up.
            Set(skylight, "glassCollider", Area(skylight.transform, "Pane", Vector3.zero, new Vector2(2f, 0.2f), false));
            Set(skylight, "topZuckoBreakZone", Area(skylight.transform, "BreakZone", new Vector3(0f, 0.5f), new Vector2(2f, 1f)));
            Spot(skylight, "leftLimitPosition", new Vector3(-1f, 0.4f));
            Spot(skylight, "rightLimitPosition", new Vector3(1f, 0.4f));
            var nest = HazardPart<SquirrelBallInHole>("SquirrelNest", level, new Vector3(3f, -0.2f), Vector2.one, "zoneForPickup");
            // The squirrel starts on the left point. The hole point and the nest point are the
            // same, 2 right and 0.5 up.
            Spot(nest, "squirrel", new Vector3(-1.5f, 0f));
            Set(Get(nest, "squirrel"), "speed", 4f);
            Spot(nest, "leftPosition", new Vector3(-1.5f, 0f));
            Spot(nest, "rightPosition", new Vector3(1.5f, 0f));
            Spot(nest, "holePosition", new Vector3(2f, 0.5f));
            Spot(nest, "inNestPosition", new Vector3(2f, 0.5f));
            ((Animation)Get(nest, "goUpAnimation")).AddClip(new AnimationClip { length = 1f }, "SquirrelGoUp");
        }

        // Hole05: the elements that take the golfer along and end the stroke; Ursula lives by the ruin.
        private static void ElementsTakingTheGolferAlong(Transform level)
        {
            HazardPart<BoatOnWater>("Boat", level, new Vector3(-5f, -0.2f), new Vector2(2f, 1f), "zoneToActivate");
            var button = HazardPart<PushDownButton>("StartPlatform", level, new Vector3(5f, -0.6f), new Vector2(2f, 1f));
            ((EdgeCollider2D)Get(button, "platform")).points = new[] { new Vector2(-1f, 0f), new Vector2(1f, 0f) };
            HazardPart<RukaController>("Hand", level, new Vector3(-7f, -0.2f), new Vector2(3f, 1f), "floorCollider");
            // The metro's trigger box goes into trainRoof. The two safe boxes are blocking, 1 to
            // either side and 2 up.
            var metro = HazardPart<MetroSwitch>("Metro", level, new Vector3(-12f, -0.2f), new Vector2(2f, 1f), "trainRoof");
            Set(metro, "safeCollider1", Area(metro.transform, "Safe1", new Vector3(-1f, 2f), Vector2.one, false));
            Set(metro, "safeCollider2", Area(metro.transform, "Safe2", new Vector3(1f, 2f), Vector2.one, false));
            Spot(metro, "exitPosition", new Vector3(10f, 0f));
            // A kid rides with the metro as its child, 2 to the right.
            Build<MetroKid>("Kid", null, metro.transform).transform.localPosition = new Vector3(2f, 0f);
            // The ball zone is the slide's own box. The golfer's zone is 13 to the left, and the
            // walk and slide points run rightward, through -12, -11, -2 and -1.
            var slide = HazardPart<ZuckoSlide>("Slide", level, new Vector3(1f, -0.2f), new Vector2(2f, 1f), "ballZoneToActivate");
            Set(slide, "zuckoZoneToActivate", Area(slide.transform, "Top", new Vector3(-13f, 0f), new Vector2(3f, 2f)));
            Spot(slide, "walkStart", new Vector3(-12f, 0f));
            Spot(slide, "slideStart", new Vector3(-11f, 0f));
            Spot(slide, "slideExitStart", new Vector3(-2f, 0f));
            Spot(slide, "slideExitEnd", new Vector3(-1f, 0f));
            // This Ursula is far right at x 28, past the ruin at x 12.
            Ursula(level, new Vector3(28f, 0f));
            var ruin = Build<RuinController>("Ruin", null, level);
            ruin.transform.position = new Vector3(12f, -0.2f);
            // The reverb divider line is 5 below the ruin.
            Spot(ruin, "reverbZoneDividerLine", new Vector3(0f, -5f));
        }

        // Hole06: a switch with the barrel line it drives, a garbage line, a ramp, a window, a platform, a lift and an elevator.
        private static void SwitchLiftsAndPlatform(Transform level, SceneController scene)
        {
            // The barrel line at (20, 2) runs two hands between 3 to either side at speed 2. The
            // garbage line, 6 higher, carries three bags at speed 1.
            var line = Build<CarryingMechanismController>("BarrelLine", null, level);
            line.transform.position = new Vector3(20f, 2f);
            Spot(line, "leftLimit", new Vector3(-3f, 0f));
            Spot(line, "rightLimit", new Vector3(3f, 0f));
            Set(line, "speed", 2f);
            Set(line, "numberOfHands", 2);
            var arm = (GameObject)Get(line, "armWithBarrel");
            // The barrel hand moves between 1 and 4 below the arm and follows the golfer.
            var barrelHand = Add<CarryingBarrelHand>(arm);
            Spot(barrelHand, "topPosition", new Vector3(0f, -1f));
            Spot(barrelHand, "bottomPosition", new Vector3(0f, -4f));
            Set(barrelHand, "zuckoTransform", ((Component)Get(scene, "player")).transform);
            // The barrel is a blocking box at the hand's low point, 4 below the arm, with a
            // PlatformKepper.
            Add<PlatformKepper>(Area(arm.transform, "Barrel", new Vector3(0f, -4f), Vector2.one).gameObject);
            var garbage = Build<CarryingGarbageController>("GarbageLine", null, level);
            garbage.transform.position = new Vector3(20f, 8f);
            Spot(garbage, "leftLimit", new Vector3(-3f, 0f));
            Spot(garbage, "rightLimit", new Vector3(3f, 0f));
            Set(garbage, "speed", 1f);
            Set(garbage, "numberOfBags", 3);
            // The switch at x -11 is given the barrel line to drive.
            Set(HazardPart<SwitchController>("BarrelSwitch", level, new Vector3(-11f, 0f), Vector2.one), "carryingMechanism", line);
            HazardPart<RampaScript>("Ramp", level, new Vector3(-13f, -0.2f), Vector2.one);
            // The window's trigger box is its break zone. The pane inside it is blocking and 0.2
            // wide.
            var window = HazardPart<GlassController>("Window", level, new Vector3(12f, 0f), new Vector2(1f, 2f), "breakZone");
            Set(window, "glassCollider", Area(window.transform, "Pane", Vector3.zero, new Vector2(0.2f, 2f), false));
            var platform = HazardPart<SinglePlatform>("Platform", level, new Vector3(-8f, -0.6f), new Vector2(2f, 1f), "triggerCollider");
            Spot(platform, "secondPlatformPos", new Vector3(0f, 2f));
            var lift = Build<LiftController>("Lift", null, level);
            lift.transform.position = new Vector3(-2f, -0.6f);
            Spot(lift, "secondPosition", new Vector3(0f, 2f));
            // The lift's floor is a blocking box under the cabin, so it moves with the cabin.
            var cabine = (Transform)Get(lift, "cabine");
            Set(lift, "floorCollider", Area(cabine, "Floor", Vector3.zero, new Vector2(2f, 1f), false));
            ((Transform)Get(lift, "drivePosition")).SetParent(cabine, false);
            Spot(lift, "drivePosition", new Vector3(-0.5f, 0.4f));
            var elevator = Build<ActiveElevator>("Elevator", null, level);
            elevator.transform.position = new Vector3(4f, -0.6f);
            // The elevator's second position is set as a value, not a point, and it stops at
            // ratios 0 and 1 at speed 0.25.
            Set(elevator, "secondPosition", new Vector3(0f, 2f));
            Set(elevator, "stationsRatio", new List<float> { 0f, 1f });
            Set(elevator, "speed", 0.25f);
            var cabin = (Transform)Get(elevator, "cabin");
            Set(elevator, "floorCollider", Area(cabin, "Floor", Vector3.zero, new Vector2(2f, 1f), false));
            ((Transform)Get(elevator, "surfaceLimit")).SetParent(cabin, false);
            Spot(elevator, "surfaceLimit", new Vector3(0f, 0.4f));
        }

        // A child area of a part.
        private static BoxCollider2D Area(Transform part, string name, Vector3 localPosition, Vector2 size, bool trigger = true)
        {
            // The area is parented with worldPositionStays false and then placed locally, so
            // localPosition is relative to part. It is a trigger unless trigger is false.
            var area = new GameObject(name).AddComponent<BoxCollider2D>();
            area.transform.SetParent(part, false);
            area.transform.localPosition = localPosition;
            area.size = size;
            area.isTrigger = trigger;
            return area;
        }

        // Ursula, who opens her mouth at a shot coming her way and eats a ball that flies in.
        private static void Ursula(Transform level, Vector3 position)
        {
            // Ursula's trigger goes into eatenTriggerCollider and grows from 2 by 2 to endSize 2
            // by 3. The eat point is 0.5 right and up, and the skeleton is loaded from
            // Spine/Ursula.
            var ursula = HazardPart<UrsulaController>("Ursula", level, position, new Vector2(2f, 2f), "eatenTriggerCollider");
            Set(ursula, "endSize", new Vector2(2f, 3f));
            Spot(ursula, "eatPosition", new Vector3(0.5f, 0.5f));
            Skeleton(ursula.skeletonAnimation, "Ursula");
        }

        // Places a point that a part's field names, relative to the part.
        private static void Spot(Component part, string field, Vector3 localPosition) => ((Component)Get(part, field)).transform.localPosition = localPosition;

        // Gives a skeleton its placeholder data from assets/Spine.
        private static void Skeleton(SkeletonAnimation skeleton, string name) => skeleton.skeletonDataAsset = SkeletonDataAsset.FromJson(LoadAsset<TextAsset>("Spine/" + name).text);

        // A part of a level with its trigger area, which the field named areaField gets.
        private static T HazardPart<T>(string name, Transform level, Vector3 position, Vector2 size, string areaField = null) where T : Component
        {
            var part = Build<T>(name, null, level);
            part.transform.position = position;
            // The box is always a trigger. It is written to a field only when areaField is not
            // null, so with no field name the part keeps its own collider lookup.
            var area = part.gameObject.AddComponent<BoxCollider2D>();
            area.size = size;
            area.isTrigger = true;
            if (areaField != null)
                Set(part, areaField, area);
            return part;
        }
    }
}
