/*
 * Plays one-shot FMOD sounds for the golf ball: a strike sound, hole and toilet sounds on trigger
 * entry, an explosion, and impact sounds chosen by the tag of whatever the ball collides with.
 * SetBall must be called first, because every play helper and Explode read the ball's transform,
 * and the helpers also read its Rigidbody2D and speed. Impacts stay silent until
 * SetEnableCollisionSound(true) is called, and their volume scales with ball speed divided by
 * MAX_MAGNITUDE. Hole sounds share one stored handle so that leaving the trigger can fade them
 * out.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;


public class BallSoundController : MonoBehaviour
{
    private const string YACHT_WINDOW = "event:/Golfer/Ball_Hits_Yacht_Window";
    private const string RUBBER_BOAT = "event:/Golfer/Ball_its_Rubber_Boat";
    private const string CARDBOARD_BOX = "event:/Golfer/Ball_Hits_Cardboard_Box";
    private const string START_PLATFORM = "event:/Golfer/Ball_Hits_Start_Platform";
    private const string GLOBE = "event:/Golfer/Ball_Hits_Globe";
    private const string ELEVATOR = "event:/Golfer/Ball_Hits_Inside_Elevator";
    private const string INDUSTRIAL_ELEVATOR = "event:/Golfer/Ball_Hits_Inside_Industrial_Elevator";
    private const string TENNIS_MACHINE_INSIDE = "event:/Golfer/Ball_Lands_In_Tennis_Machine";
    private const string TENNIS_MACHINE_OUTSIDE = "event:/Golfer/Ball_Hits_Tennis_Machine_Out";
    private const string ROLL_DOOR = "event:/Golfer/Ball_Hits_Rollup_Door";
    private const string CONCRETE = "event:/Golfer/Ball_Hits_Concrete";
    private const string YELLOW_CRANE = "event:/Golfer/Ball_Hits_Cranes";
    private const string AIRCONDITION = "event:/Golfer/Ball_Hits_Airconditioner";
    private const string SATELITE_DISH = "event:/Golfer/Ball_Hits_Satellite_Dish";
    private const string GIRAFFE = "event:/Golfer/Ball_Hits_Giraffe";
    private const string TOILET_BOWL = "event:/Golfer/Ball_Hits_Toilet_Side";
    private const string CZECH_HEDGEHOG = "event:/Golfer/Ball_Hits_Czech_Hedgehog";
    private const string MERRY = "event:/Golfer/Ball_Hits_Merry_Go_Round";
    private const string LUGGAGE = "event:/Golfer/Ball_Hits_Luggage";
    private const string SLANTING_ROOF = "event:/Golfer/Ball_Hits_Slanted_Metal_Roof";
    private const string SOCCER_GOAL = "event:/Golfer/Ball_Hits_Soccer_Goal";
    private const string SECURITY_DOOR = "event:/Golfer/Ball_Hits_Security_Door";
    private const string SECRET_BUTTON = "event:/Golfer/Ball_Hits_Secret_Button";
    private const string GARBAGE_BRICK = "event:/Golfer/Ball_Hits_Recycling_Pack";
    private const string TRAIN_ROOF = "event:/Golfer/Ball_Hits_Train_Roof";
    private const string TRASHCANS = "event:/Golfer/Ball_Hits_Trashcans";
    private const string COW = "event:/Animals/Cow_Goes_Moo";
    private const string WOODEN_PLANKS = "event:/Golfer/Ball_Hits_Wooden_Planks";
    private const string METAL_PLATFORM = "event:/Golfer/Ball_Hits_Metal_Platform";
    private const string STEAM_VENT = "event:/Golfer/Ball_Hits_Steam_Vent";
    private const string CELLING_PIPE = "event:/Golfer/Ball_Hits_Ceiling_Pipe";
    private const string FLOOR_PIPE = "event:/Golfer/Ball_Hits_Floor_Pipe";
    private const string UNDER_CONVEYOR = "event:/Golfer/Ball_Hits_Conveyor_Underside";
    private const string DELI_DOORS = "event:/Golfer/Ball_Hits_Deli_Doors";
    private const string BITCOIN = "event:/Golfer/Ball_Hits_Bitcoin";
    private const string TROLLEY_TRASH = "event:/Golfer/Ball_Hits_Trolley_Trash";
    private const string HOOP = "event:/Golfer/Ball_Hits_Hoop";
    private const string BILLBOARD = "event:/Golfer/Ball_Hits_Signs";


    private const string ZUCKO_BALL_HIT = "event:/Zucko/Golfer_Ball_Hit";
    private const string BALL_IN_HOLE = "event:/Zucko/Golfer_Ball_In_Hole";
    private const string BALL_LANDS_IN_TOILET = "event:/AdditionalSounds/Golfer_Ball_Lands_in_Toilet";
    private const string METAL_CONTAINER_HIT = "event:/AdditionalSounds/Golfer_Ball_Hits_Steel_Container";
    /// <summary>
    /// DUMPSTER_HIT and TRASHCANS name the same event path, as do BALL_HITS_CARDBOARD and
    /// CARDBOARD_BOX, so those tag pairs sound identical.
    /// </summary>
    private const string DUMPSTER_HIT = "event:/Golfer/Ball_Hits_Trashcans";
    private const string BALL_HIT_GROUND = "event:/Zucko/Golfer_Ball_GPS";
    private const string BALL_HIT_BALLCONY = "event:/AdditionalSounds/Golfer_Ball_Balcony_Hit";
    private const string HIT_RED_CAR = "event:/AdditionalSounds/Golfer_Ball_Hits_Tank";
    private const string BARREL_HIT = "event:/AdditionalSounds/Golfer_Ball_Hits_Barrel";
    private const string BALL_HITS_CARDBOARD = "event:/Golfer/Ball_Hits_Cardboard_Box";
    private const string BALL_HIT_PIPE = "event:/AdditionalSounds/Golfer_Ball_Hits_Sewer_Pipe";
    private const string EXPLOSION = "event:/Golfer/Ball_Explodes";
    /// <summary>
    /// Speed at which impact volume reaches full: a speed of 5 gives volume 0.5, and a speed of 15
    /// is clamped to 1.
    /// </summary>
    private const float MAX_MAGNITUDE = 10;

    /// <summary>
    /// Set through SetBall. Every play path dereferences it, so it must be assigned before any
    /// sound or collision.
    /// </summary>
    private TheBall ball;
    /// <summary>
    /// False by default, so collisions make no sound until SetEnableCollisionSound(true) is called.
    /// </summary>
    private bool collisionSoundEnabled;
    /// <summary>
    /// Only ever set to true. Once SkipHoleSound runs, trigger entry plays no hole sound for the
    /// life of this component.
    /// </summary>
    private bool skipHoleSound;
    /// <summary>
    /// Holds the latest hole or toilet sound; trigger exit stops whichever one was stored last.
    /// </summary>
    private EventInstance ballInHoleEventInstance;

    public void SetBall(TheBall ball)
    {
        this.ball = ball;
    }
    public void PlayBallHit()
    {
        // The strike sound plays at full volume, not scaled by ball speed.
        PlaySingleShotEvent(ZUCKO_BALL_HIT, false);
    }

    public void PlayBallInHole()
    {
        // The handle is kept so OnTriggerExit2D can fade this sound out if the ball leaves the
        // hole.
        ballInHoleEventInstance = PlaySingleShotEvent(BALL_IN_HOLE, false);
    }

    public void SetEnableCollisionSound(bool enabled)
    {
        this.collisionSoundEnabled = enabled;
    }
    private void OnCollisionEnter2D(Collision2D collsion)
    {
        if (!collisionSoundEnabled)
        {
            return;
        }
        // Every enabled collision plays this base impact, with a volume floor of 0.1 so slow
        // touches are still heard. The tag-specific sound below plays on top of it, and a tag with
        // no case gets only this base sound.
        PlaySingleShotEventMinClamp(BALL_HIT_GROUND);
        // Tags are compared exactly as written, so scene objects must carry these exact spellings.
        switch (collsion.gameObject.tag)
        {
            case "Dumpster":
                PlaySingleShotEvent(DUMPSTER_HIT,true);
                break;
            case "MetalContainer":
                PlaySingleShotEvent(METAL_CONTAINER_HIT, true);
                break;
            case "BalconyFence":
                // Both balcony tags share one event. The pitched variant plays it at 2.5 times the
                // pitch instead of 1.
                PlaySingleShotEventPitch(BALL_HIT_BALLCONY, true,1);
                break;
            case "PitchedBalconyHit":
                PlaySingleShotEventPitch(BALL_HIT_BALLCONY, true,2.5f);
                break;
            case "RedCar":
                PlaySingleShotEvent(HIT_RED_CAR, true);
                break;
            case "Barrel":
                PlaySingleShotEvent(BARREL_HIT, true);
                break;
            case "Bilboard":
                PlaySingleShotEvent(BILLBOARD, true);
                break;
            case "Box":
                PlaySingleShotEvent(BALL_HITS_CARDBOARD, true);
                break;
            case "Pipe":
                PlaySingleShotEvent(BALL_HIT_PIPE, true);
                break;
            case "YahtWindow":
                PlaySingleShotEvent(YACHT_WINDOW, true);
                break;
            case "RubberBoat":
                PlaySingleShotEvent(RUBBER_BOAT, true);
                break;
            case "CardboardBox":
                PlaySingleShotEvent(CARDBOARD_BOX, true);
                break;
            case "StartPlatform":
                PlaySingleShotEvent(START_PLATFORM, true);
                break;
            case "Globe":
                PlaySingleShotEvent(GLOBE, true);
                break;
            case "Elevator":
                PlaySingleShotEvent(ELEVATOR, true);
                break;
            case "IndustrialElevator":
                PlaySingleShotEvent(INDUSTRIAL_ELEVATOR, true);
                break;
            case "TennisMachineInside":
                PlaySingleShotEvent(TENNIS_MACHINE_INSIDE, true);
                break;
            case "TennisMachineOutside":
                PlaySingleShotEvent(TENNIS_MACHINE_OUTSIDE, true);
                break;
            case "RollDoor":
                PlaySingleShotEvent(ROLL_DOOR, true);
                break;
            case "Concrete":
                PlaySingleShotEvent(CONCRETE, true);
                break;
            case "YellowCrane":
                PlaySingleShotEvent(YELLOW_CRANE, true);
                break;
            case "Aircondition":
                PlaySingleShotEvent(AIRCONDITION, true);
                break;
            case "SateliteDish":
                PlaySingleShotEvent(SATELITE_DISH, true);
                break;
            case "Giraffe":
                PlaySingleShotEvent(GIRAFFE, true);
                break;
            case "ToiletBowl":
                PlaySingleShotEvent(TOILET_BOWL, true);
                break;
            case "CzechHedgehog":
                PlaySingleShotEvent(CZECH_HEDGEHOG, true);
                break;
            case "Merry":
                PlaySingleShotEvent(MERRY, true);
                break;
            case "Luggage":
                PlaySingleShotEvent(LUGGAGE, true);
                break;
            case "SlantingRoof":
                PlaySingleShotEvent(SLANTING_ROOF, true);
                break;
            case "SoccerGoal":
                PlaySingleShotEvent(SOCCER_GOAL, true);
                break;
            case "SecurityDoor":
                PlaySingleShotEvent(SECURITY_DOOR, true);
                break;
            case "SecretButton":
                PlaySingleShotEvent(SECRET_BUTTON, true);
                break;
            case "GarbageBrick":
                PlaySingleShotEvent(GARBAGE_BRICK, true);
                break;
            case "TrainRoof":
                PlaySingleShotEvent(TRAIN_ROOF, true);
                break;
            case "Trashcans":
                PlaySingleShotEvent(TRASHCANS, true);
                break;
            case "Cow":
                // The cow sound is the only impact case played at full volume regardless of ball
                // speed.
                PlaySingleShotEvent(COW, false);
                break;
            case "WoodenPlanks":
                PlaySingleShotEvent(WOODEN_PLANKS, true);
                break;
            case "MetalPlatform":
                PlaySingleShotEvent(METAL_PLATFORM, true);
                break;
            case "SteamVent":
                PlaySingleShotEvent(STEAM_VENT, true);
                break;
            case "CellingPipe":
                PlaySingleShotEvent(CELLING_PIPE, true);
                break;
            case "FloorPipe":
                PlaySingleShotEvent(FLOOR_PIPE, true);
                break;
            case "UnderConveyor":
                PlaySingleShotEvent(UNDER_CONVEYOR, true);
                break;
            case "DeliDoors":
                PlaySingleShotEvent(DELI_DOORS, true);
                break;
            case "Bitcoin":
                PlaySingleShotEvent(BITCOIN, true);
                break;
            case "Trolley":
                PlaySingleShotEvent(TROLLEY_TRASH, true);
                break;
            case "Hoop":
                PlaySingleShotEvent(HOOP, true);
                break;
        }
    }

    public void Explode()
    {
        // The position is set once from the ball rather than attached, so the explosion stays
        // where it started even if the ball moves on. Its volume is not scaled.
        EventInstance instance = RuntimeManager.CreateInstance(EXPLOSION);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(ball.transform));
        instance.start();
        instance.release();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Only entry is gated here; exit still stops any sound already playing.
        if (skipHoleSound)
        {
            return;
        }
        if (collider.tag.Equals("Hole"))
        {
            PlayBallInHole();
        }
        else if (collider.tag.Equals("HoleWC"))
        {
            // Shares the hole handle, so a toilet landing replaces any stored hole sound.
            ballInHoleEventInstance = PlaySingleShotEvent(BALL_LANDS_IN_TOILET, false);
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.tag.Equals("Hole"))
        {
            // The result of the stop call is not checked.
            ballInHoleEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        else if (collider.tag.Equals("HoleWC"))
        {
            ballInHoleEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    public void SkipHoleSound()
    {
        skipHoleSound = true;
    }

    private EventInstance PlaySingleShotEvent(string eventName, bool adjustVolumeWithVelocity = true)
    {
        EventInstance instance = RuntimeManager.CreateInstance(eventName);
        // Attaching to the transform and Rigidbody2D makes FMOD update the sound's position and
        // velocity from the ball while it plays.
        RuntimeManager.AttachInstanceToGameObject(instance, ball.transform,
                                                                ball.GetComponent<Rigidbody2D>());
        if(adjustVolumeWithVelocity)
        {
            // Volume is speed divided by MAX_MAGNITUDE, clamped to 0..1: speed 3 gives 0.3, speed
            // 25 gives 1, and a resting ball gives 0.
            instance.setVolume(Mathf.Clamp01(ball.GetVelocityMagnitude() / MAX_MAGNITUDE));
        }
        instance.start();
        // Releasing right after start lets FMOD free the instance once it finishes. The returned
        // handle can still stop it before then.
        instance.release();
        return instance;
    }

    private void PlaySingleShotEventPitch(string eventName, bool adjustVolumeWithVelocity, float pitch=1)
    {
        EventInstance instance = RuntimeManager.CreateInstance(eventName);
        RuntimeManager.AttachInstanceToGameObject(instance, ball.transform,
                                                                ball.GetComponent<Rigidbody2D>());
        if (adjustVolumeWithVelocity)
        {
            instance.setVolume(Mathf.Clamp01(ball.GetVelocityMagnitude() / MAX_MAGNITUDE));
        }
        // Pitch is a multiplier on the event's pitch; 1 leaves it unchanged.
        instance.setPitch(pitch);
        instance.start();
        instance.release();
    }

    private void PlaySingleShotEventMinClamp(string eventName)
    {
        EventInstance instance = RuntimeManager.CreateInstance(eventName);
        RuntimeManager.AttachInstanceToGameObject(instance, ball.transform,
                                                                ball.GetComponent<Rigidbody2D>());
        // Unlike the other helpers, this volume has a floor of 0.1. Speed 0.5 gives 0.05, which is
        // raised to 0.1, and speed 20 gives 2, which is lowered to 1.
        instance.setVolume(Mathf.Clamp(ball.GetVelocityMagnitude()/MAX_MAGNITUDE, 0.1f, 1));
        instance.start();
        instance.release();
    }
}
