/*
 * Plays chosen levels and checks their sounds, animations and hazards. Sounds are read back from
 * RuntimeManager.Instances, the FMOD event instances in the order they were created. Small helpers
 * turn FMOD's out parameters into return values: an instance's path, playback state, parameters
 * and volume, and the global reverb. Each test reaches a level through PlayLevel, moves the ball
 * or golfer, sets velocities or sends collision and trigger messages, and runs the engine. It then
 * compares what was started, which Spine animation plays on track 0 and how components changed.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using Gameplay.ActiveSceneElements.Implementations;
using UnityEngine;
using UnityEngine.InputSystem;
using VeldeFen.GolfClubWasteland;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class AmbienceTests : GameTest
    {
        /// <summary>
        /// One instance of this event carries the level's value in its Atmos 1-6 parameter, and the
        /// menu's value while the pause menu is open.
        /// </summary>
        private const string ATMOSPHERE = "event:/Atmosphere/Atmos";

        private static Collider2D BallCollider => Ball.GetComponent<Collider2D>();

        /// <summary>
        /// This reads the global parameter from the studio system. In the tests below it is 0
        /// outside and 1 inside the metro and the tunnel.
        /// </summary>
        private static float Reverb
        {
            get
            {
                RuntimeManager.StudioSystem.getParameterByName("Global Reverb", out var value);
                return value;
            }
        }

        private static string PathOf(EventInstance instance)
        {
            instance.getDescription(out var description);
            description.getPath(out var path);
            return path;
        }

        /// <summary>
        /// This returns the newest instance with that path. Enumerable.Last throws when nothing
        /// matches, so a sound that never started fails the test here.
        /// </summary>
        private static EventInstance Last(string path) => RuntimeManager.Instances.Last(i => PathOf(i) == path);

        /// <summary>
        /// Tests take Instances.Count before an action and pass it in, so this lists the paths
        /// added after that point, in order.
        /// </summary>
        private static List<string> SoundsSince(int count) => RuntimeManager.Instances.Skip(count).Select(PathOf).ToList();

        /// <summary>
        /// Only PLAYING counts; an instance that is stopping or stopped reads as not playing.
        /// </summary>
        private static bool IsPlaying(EventInstance instance)
        {
            instance.getPlaybackState(out var state);
            return state == PLAYBACK_STATE.PLAYING;
        }

        private static float Param(EventInstance instance, string name)
        {
            instance.getParameterByName(name, out var value);
            return value;
        }

        private static float Volume(EventInstance instance)
        {
            instance.getVolume(out var volume);
            return volume;
        }

        private static string Playing(Spine.Unity.SkeletonAnimation skeleton) => skeleton.AnimationState.GetCurrent(0).Animation.Name;

        /// <summary>
        /// Passing true includes inactive objects. The first component on an object of that name is
        /// used, and First throws when there is none.
        /// </summary>
        private static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>(true).First(c => c.name == name);

        // Plays the level of that name from the main menu, as the story splash shows the last level played.
        private static void PlayLevel(string name)
        {
            Example.Scenes.StartGame();
            Engine.Step();
            // The index is looked up by FileName in GameManager.Levels; a name not in the list
            // gives -1.
            GamePrefManager.SetLastPlayedLevel(GameManager.Levels.FindIndex(l => l.FileName == name));
            StartToMainMenu();
            PlayLevelFromMenu();
        }

        [Fact]
        public void ALevelStartsItsAtmosphereAndTheMetroTurnsTheReverbOn()
        {
            PlayLevel("Hole08");

            var atmosphere = Last(ATMOSPHERE);
            Assert.True(IsPlaying(atmosphere));
            Assert.Equal(2.5f, Param(atmosphere, "Atmos 1-6"));
            Assert.Equal(0f, Reverb);

            Object.FindObjectOfType<MetroSwitch>().SendMessage("OnTriggerEnter2D", BallCollider);
            // The 0.6 seconds after entering the metro switch let the reverb reach 1 and the radio
            // lose its connection.
            Engine.Run(0.6f);

            Assert.Equal(1f, Reverb);
            Assert.True(Radio.instance.ConnectionLost);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheBallsHitSoundsFollowTheSurface()
        {
            PlayLevel("Hole03");
            ShootWithMouse();

            // The shot comes first so the ball is moving; a later test shows that a wall hit at
            // rest starts no sound.
            var from = RuntimeManager.Instances.Count;
            Ball.SendMessage("OnCollisionEnter2D", new Collision2D(Named<BoxCollider2D>("ConcreteWall")));
            Assert.Equal(new[] { "event:/Zucko/Golfer_Ball_GPS", "event:/Golfer/Ball_Hits_Concrete" }, SoundsSince(from));

            from = RuntimeManager.Instances.Count;
            Ball.SendMessage("OnCollisionEnter2D", new Collision2D(Named<BoxCollider2D>("Ground")));
            // The ground gets only the general ball sound, while the wall also adds the concrete
            // one.
            Assert.Equal(new[] { "event:/Zucko/Golfer_Ball_GPS" }, SoundsSince(from));

            from = RuntimeManager.Instances.Count;
            var sand = Object.FindObjectOfType<SandAnimController>();
            sand.SendMessage("OnTriggerEnter2D", BallCollider);
            Assert.Equal(new[] { "event:/AdditionalSounds/Golfer_Ball_Hits_Sand" }, SoundsSince(from));
            Assert.Equal("sandAnimationName", Playing(sand.skeletonAnimation));
            // The wall hit added two instances and the ground hit one, so from - 3 is the count
            // before the wall hit. All four sounds started since then are still playing.
            Assert.True(RuntimeManager.Instances.Skip(from - 3).All(IsPlaying));
        }

        [Fact]
        public void AShotFromTheSandFliesWithTheReducedForce()
        {
            PlayLevel("Hole03");
            var golfer = Object.FindObjectOfType<ZuckoController>();
            ShootWithMouse();
            var fromGrass = Ball.GetComponent<Rigidbody2D>().velocity.magnitude;
            StopBall(2f);
            // The test stops the ball at x 2, then waits for the golfer's zuckoState to read IDLE
            // before the second shot.
            Assert.True(Engine.RunUntil(() => Field<object>(golfer, "zuckoState").ToString() == "IDLE", 30f));

            ShootWithMouse();

            // With the same mouse input, the shot from the sand must leave at 55 to 65 percent of
            // the first shot's speed from the grass.
            Assert.InRange(Ball.GetComponent<Rigidbody2D>().velocity.magnitude, 0.55f * fromGrass, 0.65f * fromGrass);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSeagullsFlyOffAndTheSquirrelStealsTheBall()
        {
            PlayLevel("Hole07");
            ShootWithMouse();
            // Ordering by x picks the leftmost gull, so every run uses the same bird.
            var gull = Object.FindObjectsOfType<SeagullController>().OrderBy(g => g.transform.position.x).First();
            var start = gull.transform.position;

            gull.SendMessage("OnTriggerEnter2D", BallCollider);
            Assert.Equal("startFlightAnimationName", Playing(gull.skeletonAnimation));
            Assert.True(IsPlaying(Last("event:/Animals/Gulls_Fly_Away")));
            Engine.Run(1.5f);
            Assert.Equal("flightLoopAnimationName", Playing(gull.skeletonAnimation));
            Assert.True(gull.transform.position.y > start.y);

            var body = Ball.GetComponent<Rigidbody2D>();
            Ball.transform.position = new Vector3(10f, -0.2f);
            // The ball is put at rest near the squirrel before its trigger fires. The hazard then
            // sets Squirrel Dynamic to 2, and a ball-eating squirrel appears within five seconds.
            body.Sleep();
            Object.FindObjectOfType<SquirrelHazard>().SendMessage("OnTriggerEnter2D", BallCollider);
            Assert.Equal(2f, Param(Last("event:/Animals/Squirrels_Dynamic"), "Squirrel Dynamic"));

            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<SquirrelBallAnimController>() != null, 5f));
            Assert.True(IsPlaying(Last("event:/Animals/Squirrel_Eats_Ball")));
            Assert.Equal("animationName", Playing(Object.FindObjectOfType<SquirrelBallAnimController>().skeletonAnimation));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheMenuPlaysTheLoadingAtmosphereAndMutesTheClubUntilItCloses()
        {
            PlayLevel("Hole10");
            var atmosphere = Last(ATMOSPHERE);
            var music = Last("event:/Club/Repetition");
            var sign = Last("event:/Club/Neon_Buzz");
            // Hole10 runs its atmosphere at 4.5 and the club music and neon sign at full volume.
            // With the pause menu open, the atmosphere goes to 5.5 and both club sounds go to 0.
            Assert.Equal(4.5f, Param(atmosphere, "Atmos 1-6"));
            Assert.Equal(1f, Volume(music));
            Assert.Equal(1f, Volume(sign));

            OpenPauseMenu();
            Engine.Run(1f);
            Assert.Equal(5.5f, Param(atmosphere, "Atmos 1-6"));
            Assert.Equal(0f, Volume(music));
            Assert.Equal(0f, Volume(sign));

            InGameGui.instance.Cancel();
            // The wait also covers the menu's transition, so the values are checked only once
            // closing has finished.
            Assert.True(Engine.RunUntil(() => !InGameGui.instance.IsInMenu && !Field<bool>(InGameGui.instance, "isInTransition"), 5f));
            Assert.Equal(4.5f, Param(atmosphere, "Atmos 1-6"));
            Assert.Equal(1f, Volume(music));
            Assert.Equal(1f, Volume(sign));
        }

        [Fact]
        public void HitSoundsAndSplashesScaleWithTheBallsSpeedAndAreSilentAtRest()
        {
            PlayLevel("Hole03");
            var wall = new Collision2D(Named<BoxCollider2D>("ConcreteWall"));
            var from = RuntimeManager.Instances.Count;
            Ball.SendMessage("OnCollisionEnter2D", wall);
            // Before the shot the ball is at rest, and a wall hit then starts no sound at all.
            Assert.Empty(SoundsSince(from));

            ShootWithMouse();
            var body = Ball.GetComponent<Rigidbody2D>();
            foreach (var (speed, ground, surface) in new[] { (0.5f, 0.1f, 0.05f), (5f, 0.5f, 0.5f), (30f, 1f, 1f) })
            {
                // The velocity is (0.6, 0.8) times speed, so its magnitude equals speed. Speed 0.5
                // gives ground 0.1 and surface 0.05, speed 5 gives 0.5 for both, and speed 30
                // gives 1 for both.
                body.velocity = new Vector2(speed * 0.6f, speed * 0.8f);
                Ball.SendMessage("OnCollisionEnter2D", wall);
                Assert.Equal(ground, Volume(Last("event:/Zucko/Golfer_Ball_GPS")), 3);
                Assert.Equal(surface, Volume(Last("event:/Golfer/Ball_Hits_Concrete")), 3);
            }

            var puddle = Object.FindObjectOfType<HazardAnimController>();
            var origin = puddle.skeletonAnimation.transform.parent;
            Assert.False(origin.gameObject.activeSelf);
            body.velocity = new Vector2(3f, -4f);
            // The ball sits at (-3.5, -0.4) moving at (3, -4), speed 5. The splash appears 0.2
            // lower, at (-3.5, -0.6), and its water sound gets 0.5, as a wall hit at speed 5 does.
            Ball.transform.position = new Vector3(-3.5f, -0.4f);
            puddle.SendMessage("OnTriggerEnter2D", BallCollider);
            Assert.True(origin.gameObject.activeSelf);
            Assert.Equal(new Vector2(-3.5f, -0.6f), (Vector2)origin.position);
            Assert.Equal("g1AnimationName", Playing(puddle.skeletonAnimation));
            Assert.Equal(0.5f, Volume(Last("event:/AdditionalSounds/Golfer_Ball_Hits_Water")), 3);
        }

        [Fact]
        public void ASeagullFliesOffFromTheGolferLeavesTheCourseAndComesBackOnReset()
        {
            PlayLevel("Hole07");
            var gull = Object.FindObjectsOfType<SeagullController>().OrderBy(g => g.transform.position.x).First();
            var start = gull.transform.position;

            // With the golfer one unit right of the gull, it takes off within 0.1 seconds. It then
            // flies past |x| 31 and is deactivated within 30 seconds.
            Object.FindObjectOfType<ZuckoController>().transform.position = start + new Vector3(1f, 0f);
            Engine.Run(0.1f);
            Assert.Equal("startFlightAnimationName", Playing(gull.skeletonAnimation));
            Assert.True(Engine.RunUntil(() => !gull.gameObject.activeSelf, 30f));
            Assert.True(Mathf.Abs(gull.transform.position.x) > 31f);

            // ResetState reactivates the gull at the position it started from.
            gull.ResetState();
            Assert.True(gull.gameObject.activeSelf);
            Assert.Equal(start, gull.transform.position);
        }

        [Fact]
        public void TheWindsBlowInTurnsAndPushTheBallAndTheGrainFollowsTheSetting()
        {
            PlayLevel("Hole05");
            var wind = Object.FindObjectsOfType<WindDirectional>().OrderBy(w => w.transform.position.x).First();
            var area = wind.GetComponent<Collider2D>();
            // Waiting for the wind to switch on and then off lines the timing below up with the
            // start of an off phase.
            Assert.True(Engine.RunUntil(() => area.enabled, 5f));
            Assert.True(Engine.RunUntil(() => !area.enabled, 5f));
            Assert.False(IsPlaying(Field<EventInstance>(wind, "instance")));
            Assert.False(wind.GetComponentInChildren<ParticleSystem>().emission.enabled);
            var off = Time.time;
            Assert.True(Engine.RunUntil(() => area.enabled, 5f));
            // Off phases last about 2 seconds and on phases about 3, compared to one decimal
            // place. While the wind is off, its sound stops and its particles emit nothing.
            Assert.Equal(2f, Time.time - off, 1);
            Assert.True(IsPlaying(Field<EventInstance>(wind, "instance")));
            var on = Time.time;
            Assert.True(Engine.RunUntil(() => !area.enabled, 5f));
            Assert.Equal(3f, Time.time - on, 1);

            var force = Ball.GetComponent<ConstantForce2D>();
            // While the ball is in the area, its ConstantForce2D pushes straight up with 5.
            // Leaving the area disables the force and zeroes it.
            wind.SendMessage("OnTriggerEnter2D", BallCollider);
            Assert.True(force.enabled);
            Assert.Equal(0f, force.force.x, 3);
            Assert.Equal(5f, force.force.y, 3);
            wind.SendMessage("OnTriggerExit2D", BallCollider);
            Assert.False(force.enabled);
            Assert.Equal(0f, force.force.magnitude, 3);

            // The grain effect is the PostProcessing component on the main camera, switched by the
            // graphics setting.
            var grain = Camera.main.GetComponent<PostProcessing>();
            Assert.True(grain.enabled);
            Belbelia.GraphicSettingsManager.instance.ToggleGrainEffect(false);
            Assert.False(grain.enabled);
            Belbelia.GraphicSettingsManager.instance.ToggleGrainEffect(true);
            Assert.True(grain.enabled);
        }

        [Fact]
        public void TheTunnelTurnsTheReverbOnAndTheMasksOnWhileTheGolferAndTheBallAreInside()
        {
            PlayLevel("Hole06");
            var golfer = Object.FindObjectOfType<ZuckoController>();
            var mask = Named<MaskController>("TunnelMask").GetComponent<SpriteMask>();
            var ballMask = Named<MaskControllerForBall>("TunnelMaskForBall").GetComponent<SpriteMask>();
            Assert.False(mask.enabled);
            Assert.Equal(0f, Reverb);

            // Each move is followed by 0.6 seconds so the tunnel can react. With the golfer at x
            // 8, the tunnel mask, reverb and lost connection are on. With only the ball inside,
            // the ball's mask is on and the rest are off.
            golfer.transform.position = new Vector3(8f, 0f);
            Engine.Run(0.6f);
            Assert.True(mask.enabled);
            Assert.False(ballMask.enabled);
            Assert.Equal(1f, Reverb);
            Assert.True(Radio.instance.ConnectionLost);

            Ball.transform.position = new Vector3(10f, 0f);
            golfer.transform.position = new Vector3(0f, 0f);
            Engine.Run(0.6f);
            Assert.False(mask.enabled);
            Assert.True(ballMask.enabled);
            Assert.Equal(0f, Reverb);
            Assert.False(Radio.instance.ConnectionLost);
        }

        [Fact]
        public void TheBoysCrouchAndOneRunsOffOnceTheBallPassesHim()
        {
            PlayLevel("Hole09");
            Assert.Equal("crouchIdleAnimationName", Playing(Named<BoyInForeground>("Boy").skeletonAnimation));
            var runner = Object.FindObjectOfType<RunningBoyInForeground>();
            var skeleton = Field<Spine.Unity.SkeletonAnimation>(runner, "skeletonAnimation");
            var start = runner.transform.position;
            // The running boy stays crouched in place until the ball comes near.
            Assert.Equal("crouchLoop", Playing(skeleton));
            Engine.Run(1f);
            Assert.Equal(start, runner.transform.position);

            Ball.transform.position = new Vector3(1f, 0f);
            // Once the ball is at (1, 0), he starts runLoop within 5 seconds and passes x 20
            // within 10. He is on runToIdle 0.2 seconds later.
            Assert.True(Engine.RunUntil(() => Playing(skeleton) == "runLoop", 5f));
            Assert.True(Engine.RunUntil(() => runner.transform.position.x > 20f, 10f));
            Engine.Run(0.2f);
            Assert.Equal("runToIdle", Playing(skeleton));
        }

        [Fact]
        public void TheClubsMusicGetsLoudWhileTheDoorIsOpenAndStaysLoudOnceTheWindowBreaks()
        {
            PlayLevel("Hole10");
            var music = Last("event:/Club/Repetition");
            var door = Object.FindObjectOfType<SwitchDoorController>();
            // Each press gives the ball a velocity of 5 to the right before the trigger, then runs
            // the engine, for 2.2 seconds by default.
            void PressDoorSwitch(float wait = 2.2f)
            {
                Ball.GetComponent<Rigidbody2D>().velocity = new Vector2(5f, 0f);
                door.SendMessage("OnTriggerEnter2D", BallCollider);
                Engine.Run(wait);
            }
            Assert.Equal(0f, Param(music, "Club Low Pass"));

            // Each full press toggles Club Low Pass: 1 after the first press, 0 after the second
            // and 1 again after the third.
            PressDoorSwitch();
            Assert.Equal(1f, Param(music, "Club Low Pass"));
            PressDoorSwitch();
            Assert.Equal(0f, Param(music, "Club Low Pass"));
            PressDoorSwitch();
            // The fourth press runs only 0.1 seconds before the golfer moves to (6, 1), which
            // breaks the club window.
            PressDoorSwitch(0.1f);

            Object.FindObjectOfType<ZuckoController>().transform.position = new Vector3(6f, 1f);
            Engine.Run(0.6f);
            Assert.True(Named<GlassController>("ClubWindow").broken);
            Engine.Run(1.5f);
            // Once the window is broken, the parameter stays at 1, and further presses no longer
            // bring it back to 0.
            Assert.Equal(1f, Param(music, "Club Low Pass"));
            PressDoorSwitch();
            PressDoorSwitch();
            Assert.Equal(1f, Param(music, "Club Low Pass"));
        }
    }
}
