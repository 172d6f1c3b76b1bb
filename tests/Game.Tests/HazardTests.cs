/*
 * Plays whole levels on top of the shared GameTest helpers. Each test starts the game to the
 * title, sets saved progress through GamePrefManager where it needs it, enters a mode and plays a
 * level. The physics is stood in for by placing and sleeping the ball (StopBall) or by sending
 * trigger and collision messages straight to a level component (Hit, SendMessage). Results are
 * read from the on-screen score text, from positions of the ball, golfer and moving parts, from
 * private fields reached through Field, and from the saved prefs. Every wait goes through
 * Engine.RunUntil with a time limit, and every test ends by asserting that Engine.Exceptions is
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.ActiveSceneElements.Implementations;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Hazards and active elements of Hole01 (a pond, a thunder cloud), Hole02 (a switch with its door, a pipe, platforms) and Hole03 to Hole06, level and progress resets.
    public class HazardTests : GameTest
    {
        /// <summary>
        /// The one ZuckoController in the scene. Tests read its position and its private
        /// zuckoState, and they wait for that state's text to be "IDLE" before taking the next
        /// shot.
        /// </summary>
        private static ZuckoController Golfer => Object.FindObjectOfType<ZuckoController>();

        /// <summary>
        /// Reads the private scoreText Text held by the GUI's private ingameScoreText, so Strokes
        /// depends on the exact rich-text markup that this text carries.
        /// </summary>
        private static string ScoreText => Field<Text>(Field<IngameScoreText>(InGameGui.instance, "ingameScoreText"), "scoreText").text;

        /// <summary>
        /// The private door transform of the single SwitchDoorController. The Hole02 tests compare
        /// it with its closed start and with openedPosition.
        /// </summary>
        private static Transform Door => Field<Transform>(Object.FindObjectOfType<SwitchDoorController>(), "door");

        // Plays the level of that index from the start of the game, in story mode.
        private static void PlayLevel(int index)
        {
            // The index counts from zero: 2 plays Hole03, which the Hole03 test shows when it
            // moves on to Hole04.
            StartToTitle();
            // Set after the game has started and before the title is passed, so the story splash
            // that PlayLevelFromMenu confirms shows this level.
            GamePrefManager.SetLastPlayedLevel(index);
            PassTitle();
            // Unlike PassTitleToMainMenu, this click is unconditional, so the mode panel must
            // show; Click's Single throws if no button has that name.
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
        }

        // A mouse drag to the lower left shoots the ball up and right, and it flies a moment.
        private static void Shoot()
        {
            // ShootWithMouse only waits until the ball moves. The extra 0.3 s of flight comes
            // before any test places the ball or fires a trigger.
            ShootWithMouse();
            Engine.Run(0.3f);
        }

        // The ball enters the trigger of the level's T, as the physics would tell it.
        private static void Hit<T>() where T : Component => Object.FindObjectOfType<T>().SendMessage("OnTriggerEnter2D", Ball.GetComponent<Collider2D>());

        /// <summary>
        /// For example, a count of 1 looks for "&lt;b&gt; 1&lt;/b&gt;". That pattern is not found
        /// in "&lt;b&gt; 12&lt;/b&gt;", because the closing tag is part of it.
        /// </summary>
        private static bool Strokes(int count) => ScoreText.Contains($"<b> {count}</b>");

        /// <summary>
        /// Hole01: the ball, still in flight, enters the pond; StopBall then ends the stroke.
        /// </summary>
        [Fact]
        public void AHazardSendsTheBallBackAndTheStrokeCounts()
        {
            PlayLevel(0);
            var start = Ball.transform.position;
            Shoot();

            Hit<WaterController>();
            StopBall(4f);

            // No engine time passes between the trigger message and this check, so an object named
            // Splash must exist as soon as the message is handled.
            Assert.NotNull(GameObject.Find("Splash"));
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            // The ball is back exactly where it was before the shot.
            Assert.Equal(start, Ball.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Hole02: no trigger is sent here. The pipe has to take the ball by itself after it comes
        /// to rest at x 4.
        /// </summary>
        [Fact]
        public void AnActiveElementCarriesTheBallAndHandsControlBack()
        {
            PlayLevel(1);
            var exit = Field<Transform>(Object.FindObjectOfType<PipeControlPair>(), "exitPoint").position;
            Shoot();

            StopBall(4f);

            // The wait for a disabled ball comes first. Otherwise the wait for an enabled ball
            // below it would pass at once.
            Assert.True(Engine.RunUntil(() => !Ball.enabled, 2f));
            Assert.True(Engine.RunUntil(() => Ball.enabled, 10f));
            // The ball leaves near the pipe's exitPoint and is still moving, and the carried
            // flight has added no stroke. The stroke only counts once the ball stops at x 12.
            Assert.True(Vector3.Distance(exit, Ball.transform.position) < 0.2f);
            Assert.True(Ball.isMoving && Strokes(0));
            Engine.Run(0.5f);
            StopBall(12f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Each tuple is an optional trigger and an optional stop x. The fire and the cow get no
        /// message: stopping at x -4 and x 0 puts the ball on them. Ursula gets no stop, so her
        /// trigger alone must bring the ball to rest.
        /// </summary>
        [Fact]
        public void EachHazardKindOfHole03SendsTheBallBackAndCountsTheStrokeThenTheGolferWalksOutOfTheCourse()
        {
            PlayLevel(2);
            var start = Ball.transform.position;
            var strokes = 0;
            // The fire, the cow, the toxic pond, Ursula and the squirrels in turn.
            foreach (var (hit, stop) in new (System.Action, float?)[] { (null, -4f), (null, 0f), (Hit<ToxicWaterController>, 4f), (Hit<UrsulaController>, null), (Hit<SquirrelHazard>, 8f) })
            {
                Shoot();
                hit?.Invoke();
                if (stop != null)
                    StopBall(stop.Value);
                // Allows only 0.5 s for the ball to rest after the hazard.
                Assert.True(Engine.RunUntil(() => !Ball.isMoving, 0.5f));
                var count = ++strokes;
                // Waits for the expected count (1 after the fire, up to 5 after the squirrels) and
                // for the ball back on its start, both at once.
                Assert.True(Engine.RunUntil(() => Strokes(count) && Ball.transform.position == start, 20f));
            }

            // The stone makes the shot unlucky; once the ball is holed, the golfer walks out of the course.
            Shoot();
            Hit<UnluckyShotTrigger>();
            StopBall(-12f);
            // The unlucky shot still counts as stroke 6 and sets isUnLuckyShot on the ball.
            Assert.True(Engine.RunUntil(() => Strokes(6) && Ball.isUnLuckyShot, 5f));
            Assert.True(Engine.RunUntil(() => Field<object>(Golfer, "zuckoState").ToString() == "IDLE", 20f));
            Shoot();
            // x 15 is the spot where HoleOutInChallengeMode also stops the ball to finish a hole.
            StopBall(15f);
            // The golfer must reach x -18 to within 0.1 before the next scene, Hole04, becomes
            // active.
            Assert.True(Engine.RunUntil(() => Mathf.Abs(Golfer.transform.position.x + 18f) < 0.1f, 20f));
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hole04", 30f));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Hole04: one shot, then a chain of landings in which each carrier must set the ball
        /// moving again with no stroke counted.
        /// </summary>
        [Fact]
        public void EachElementOfHole04CarriesTheBallAndHandsItBack()
        {
            PlayLevel(3);
            var ball = Ball.GetComponent<Collider2D>();
            var belt = Object.FindObjectOfType<ConveyerBelt>();
            void Land(float x, System.Action landing = null)
            {
                StopBall(x);
                landing?.Invoke();
                Assert.True(Engine.RunUntil(() => !Ball.isMoving, 1f));
            }
            // The only shot for the whole carrier chain below.
            Shoot();

            // The cow's tail, the tennis machine, the gull and the belt send the ball on; the skylight, the planet, the escalator and the squirrel set it down.
            foreach (var (x, carrying) in new (float, System.Action)[] { (9.5f, null), (12f, null), (-12f, null),
                (7f, () => { belt.SendMessage("OnCollisionStay2D", new Collision2D(ball)); Engine.Run(1f); belt.SendMessage("OnCollisionExit2D", new Collision2D(ball)); }) })
            {
                // The fourth landing, at x 7, sends belt contact by hand: a stay message, one
                // second of running, then an exit message.
                Land(x);
                carrying?.Invoke();
                Assert.True(Engine.RunUntil(() => Ball.isMoving, 20f) && Strokes(0));
            }
            // Stroke 1 needs no Shoot, because it is the flight the belt started. The later
            // strokes wait for the golfer to be idle and then shoot.
            for (int stroke = 1; stroke <= 4; stroke++)
            {
                // Worked case: stroke 2 lands at x -9 and must read "<b> 2</b>".
                var x = new[] { -5f, -9f, -2f, 3f }[stroke - 1];
                if (stroke > 1)
                {
                    Assert.True(Engine.RunUntil(() => Field<object>(Golfer, "zuckoState").ToString() == "IDLE", 20f));
                    Shoot();
                }
                // Only the first landing, at x -5, also sends the glass trigger.
                Land(x, stroke == 1 ? Hit<HorizontalGlassController> : null);
                Assert.True(Engine.RunUntil(() => Strokes(stroke), 20f));
                // Either the golfer has walked to within 1 of the ball, or the element has moved
                // the ball more than 1 away from where it landed.
                Assert.True(Vector3.Distance(Golfer.transform.position, Ball.transform.position) < 1f || Mathf.Abs(Ball.transform.position.x - x) > 1f);
            }

            // A level reset while the belt carries the ball leaves the ball at the start, and the golfer walking onto the skylight breaks it again.
            Assert.True(Engine.RunUntil(() => Field<object>(Golfer, "zuckoState").ToString() == "IDLE", 20f));
            Shoot();
            Land(7f);
            // Only a stay message is sent, with no exit, so the reload comes while the belt still
            // holds the ball.
            belt.SendMessage("OnCollisionStay2D", new Collision2D(ball));
            GameManager.instance.ReloadLevel(true);
            Assert.True(Engine.RunUntil(() => Strokes(0), 10f));
            var start = Ball.transform.position;
            Engine.Run(1f);
            // After the reset the ball stays on its start for a full second, which shows the belt
            // no longer moves it.
            Assert.Equal(start, Ball.transform.position);
            Shoot();
            StopBall(-5f);
            // Landing at x -5 again, the same spot as the glass hit above, must end on the
            // skylight's break animation.
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<HorizontalGlassController>().skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name == "breakDownAnimationName", 20f));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Hole05: six landings, one per element. The one at x -12 first sends the metro switch
        /// trigger.
        /// </summary>
        [Fact]
        public void EachElementOfHole05TakesTheGolferAlongAndEndsTheStroke()
        {
            PlayLevel(4);
            var strokes = 0;
            foreach (var (x, landing) in new (float, System.Action)[] { (-5f, null), (5f, null), (-7f, null), (-12f, Hit<MetroSwitch>), (1f, null), (13f, null) })
            {
                Shoot();
                landing?.Invoke();
                StopBall(x);
                var count = ++strokes;
                Assert.True(Engine.RunUntil(() => Strokes(count), 30f), "at " + x);
                // Whatever the element did, the golfer ends the stroke within 1 of the landing x.
                Assert.InRange(Golfer.transform.position.x, x - 1f, x + 1f);
            }
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Hole06: the private parts and their start positions are captured before any shot moves
        /// them.
        /// </summary>
        [Fact]
        public void ASwitchDrivesTheBarrelLineAndLiftsAndAPlatformCarryTheBallUpUntilALevelReset()
        {
            PlayLevel(5);
            var hand = Object.FindObjectOfType<CarryingBarrelHand>().transform;
            var barrel = Object.FindObjectOfType<PlatformKepper>();
            var window = Object.FindObjectOfType<GlassController>();
            var lift = Field<Transform>(Object.FindObjectOfType<LiftController>(), "cabine");
            var liftBottom = lift.position;
            var cabin = Field<Transform>(Object.FindObjectOfType<ActiveElevator>(), "cabin");
            var bag = Field<GameObject>(Object.FindObjectOfType<CarryingGarbageController>(), "garbageBag").transform;
            var bagStart = bag.position;

            Shoot();
            var speed = Ball.GetVelocity().x;
            Hit<RampaScript>();
            Hit<GlassController>();
            Hit<SwitchController>();
            // The ramp, glass and switch messages are sent in the same frame. The x velocity must
            // then be 2.3 times the shot's, to 3 decimals; for example, 4 becomes 9.2.
            Assert.Equal(2.3f * speed, Ball.GetVelocity().x, 3);
            Assert.True(window.broken);
            StopBall(-8f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 20f));
            Assert.True(Ball.transform.position.y > 1.5f);
            // One engine step must move the barrel hand to the right, so the first switch press
            // has set the line running.
            var x = hand.position.x;
            Engine.Step();
            Assert.True(hand.position.x > x);

            Shoot();
            // The second press disables the barrel keeper, and the ball stopped at x -2 rides the
            // lift more than 1.5 up.
            Hit<SwitchController>();
            Assert.False(barrel.enabled);
            StopBall(-2f);
            Assert.True(Engine.RunUntil(() => Strokes(2), 20f));
            Assert.True(Ball.transform.position.y > 1.5f && lift.position.y > liftBottom.y + 1.5f);

            // Waits for the elevator cabin to come down before the third shot.
            Assert.True(Engine.RunUntil(() => cabin.position.y < -0.55f, 10f));
            Shoot();
            Hit<SwitchController>();
            Assert.True(barrel.enabled && Ball.IsExtraUnlucky);
            // Placed by hand rather than through StopBall, because StopBall always sets y to -0.2
            // and that would miss the cabin.
            Ball.transform.position = cabin.position;
            Ball.GetComponent<Rigidbody2D>().Sleep();
            Assert.True(Engine.RunUntil(() => Strokes(3), 20f));
            Assert.True(Ball.transform.position.y > 1.5f && bag.position != bagStart);

            // The reset must undo the broken window and the raised lift. After one step the cabin
            // must be back at the bottom.
            GameManager.instance.ReloadLevel(true);
            Assert.True(Engine.RunUntil(() => Strokes(0), 10f));
            Assert.False(window.broken);
            Assert.Equal(liftBottom, lift.position);
            Engine.Step();
            Assert.True(cabin.position.y < -0.5f, "the elevator starts again from the bottom");

            // A ball above the cabin's floor surface rides at its height, and a level reset during the ride leaves it at the start.
            var start = Ball.transform.position;
            Shoot();
            // 0.55 above the cabin; after 0.3 s to settle, its height over the cabin must hold to
            // 2 decimals over the next 0.5 s.
            Ball.transform.position = cabin.position + 0.55f * Vector3.up;
            Ball.GetComponent<Rigidbody2D>().Sleep();
            Engine.Run(0.3f);
            var height = Ball.transform.position.y - cabin.position.y;
            Engine.Run(0.5f);
            Assert.Equal(height, Ball.transform.position.y - cabin.position.y, 2);
            GameManager.instance.ReloadLevel(true);
            Assert.True(Engine.RunUntil(() => Ball.transform.position == start, 10f));
            Engine.Run(1f);
            Assert.Equal(start, Ball.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Runs two passes on the line named BarrelLine. The first shoots right and waits for an
        /// arm near the right limit; the second pulls back to the lower right, shooting left, and
        /// waits for an arm within 0.8 of the left limit.
        /// </summary>
        [Fact]
        public void TheBarrelLineKeepsItsArmsOnTheBeltAndTurnedOffKeepsItsHandsUpOnceTheGolferLeaves()
        {
            PlayLevel(5);
            var line = GameObject.Find("BarrelLine").GetComponent<CarryingMechanismController>();
            // Single finds the one switch whose private carryingMechanism is this line, and throws
            // if there are none or more than one.
            var lineSwitch = Object.FindObjectsOfType<SwitchController>().Single(s => Field<CarryingMechanismController>(s, "carryingMechanism") == line);
            var arms = Field<List<GameObject>>(line, "emptyArms");
            float left = Field<Transform>(line, "leftLimit").position.x, right = Field<Transform>(line, "rightLimit").position.x;

            // The switch turns the line from left to right as an arm nears the right end, then, with the golfer under the hands, off as one nears the left end.
            foreach (var (nearEnd, pullBack, stop) in new (System.Func<float, bool>, Vector2, float)[] { (x => x > right - 1f, new Vector2(-240f, -160f), 20f), (x => x < left + 0.8f, new Vector2(240f, -160f), -8f) })
            {
                ShootWithMouse(pullBack);
                Assert.True(Engine.RunUntil(() => arms.Any(arm => nearEnd(arm.transform.position.x)), 2f));
                // Five along x is above the speed of 2 that a switch needs, as
                // ASwitchTakesOnlyABall... shows further down.
                Ball.GetComponent<Rigidbody2D>().velocity = new Vector2(5f, 0f);
                lineSwitch.SendMessage("OnTriggerEnter2D", Ball.GetComponent<Collider2D>());
                StopBall(stop);
                // RunUntil returning false here means that for 1.5 s no arm goes past either
                // limit.
                Assert.False(Engine.RunUntil(() => arms.Any(arm => arm.transform.position.x < left || arm.transform.position.x > right), 1.5f));
                Assert.True(Engine.RunUntil(() => Field<object>(Golfer, "zuckoState").ToString() == "IDLE", 30f));
            }
            // Once the line is off, each hand's bottom sits at its topPosition, which means the
            // hands are up.
            Assert.All(Field<List<CarryingBarrelHand>>(line, "carryingBarrelhands"), hand => Assert.Equal(Field<Transform>(hand, "topPosition").localPosition, Field<GameObject>(hand, "bottom").transform.localPosition));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASwitchHitByTheBallOpensItsDoor()
        {
            PlayLevel(1);
            var opened = Field<Transform>(Object.FindObjectOfType<SwitchDoorController>(), "openedPosition").position;
            Shoot();

            Hit<SwitchDoorController>();

            Assert.True(Engine.RunUntil(() => Door.position == opened, 5f));
            // An open door leaves the flying grid with 11 nodes; the closed state has 10, as the
            // reset and switch tests check.
            Assert.Equal(11, Object.FindObjectOfType<AdvanceFlyingGrid>().nodes.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALevelResetRestoresTheStart()
        {
            PlayLevel(1);
            var start = Ball.transform.position;
            var closed = Door.position;
            var platform = Field<GameObject>(Object.FindObjectOfType<ThreePlatforms>(), "FirstPlatform").transform;
            var top = platform.position;
            Shoot();
            Hit<SwitchDoorController>();
            StopBall(-6f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 20f));
            Assert.True(Door.position != closed && platform.position != top && Ball.transform.position.y < -3f);

            // Quick menu button 1 is the reset in place.
            ClickQuickMenu(1);

            Assert.True(Engine.RunUntil(() => Strokes(0), 10f));
            Assert.Equal(start, Ball.transform.position);
            Assert.Equal(closed, Door.position);
            Assert.Equal(top, platform.position);
            Assert.Equal(10, Object.FindObjectOfType<AdvanceFlyingGrid>().nodes.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AProgressResetClearsTheScores()
        {
            StartToTitle();
            foreach (var level in GameManager.Levels.Take(3))
                GamePrefManager.SetSceneScore(level.FileName, 4);
            GamePrefManager.SetLastPlayedLevel(3);
            PassTitle();
            Click("StoryMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            // Opens the settings from the main menu; the one-second runs let each panel appear
            // before its button is clicked.
            InGameGui.instance.ShowSettinsPanel();
            Engine.Run(1f);

            Click("ResetProgress");
            Engine.Run(1f);
            Click("Confirm");

            // The reset clears the scores of all three levels, the last played level and the ball
            // choice, then returns the game to the title.
            Assert.All(GameManager.Levels.Take(3), level => Assert.Equal(0, GamePrefManager.GetSceneScore(level.FileName)));
            Assert.Equal(0, GamePrefManager.GetLastPlayedLevel());
            Assert.False(GamePrefManager.IsBallsTypeSelected());
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f));
            Assert.False(Splash.gameObject.activeInHierarchy);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AFailureInIronModeWipesTheProgress()
        {
            StartToTitle();
            // Set before the title is passed, so the flag is in place when the mode panel shows.
            // Click asserts that the iron mode button is live.
            GamePrefManager.SetHasFinishedChallengeMode();
            foreach (var level in GameManager.Levels.Take(3))
                GamePrefManager.SetSceneScore(level.FileName, 4);
            PassTitle();
            Click(Field<Button>(Object.FindObjectOfType<ChooseGameModePanel>(), "ironModeButton"));
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
            Shoot();

            StopBall(4f);

            // A single ordinary stroke, stopped at x 4, is enough to clear the saved scores and
            // ball choice and to bring the mode panel back.
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            Assert.All(GameManager.Levels.Take(3), level => Assert.Equal(0, GamePrefManager.GetSceneScore(level.FileName)));
            Assert.False(GamePrefManager.IsBallsTypeSelected());
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<ChooseGameModePanel>() != null, 30f));
            Assert.Empty(Engine.Exceptions);
        }

        // The rules they rest on.

        [Fact]
        public void AnInstantHazardTakesOnlyAMovingBallAndLeavingTheCourseCountsAsAHazard()
        {
            PlayLevel(0);
            var start = Ball.transform.position;

            // A thunder hit on a ball at rest counts nothing, even after two seconds.
            Hit<ThunderController>();
            Engine.Run(2f);
            Assert.True(Strokes(0));

            Shoot();
            Hit<ThunderController>();
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            Assert.Equal(start, Ball.transform.position);

            Shoot();
            // x 40 puts the ball off the course, which counts like a hazard and sends the ball
            // back to its start.
            StopBall(40f);
            Assert.True(Engine.RunUntil(() => Strokes(2), 5f));
            Assert.Equal(start, Ball.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASwitchTakesOnlyABallFasterThanTwoAlongItsFacingAndTheNextPressClosesTheDoor()
        {
            PlayLevel(1);
            var closed = Door.position;
            var body = Ball.GetComponent<Rigidbody2D>();
            Shoot();

            // Too slow (1.5) and wrong way (-5): neither press may move the door.
            foreach (var velocity in new[] { new Vector2(1.5f, 0f), new Vector2(-5f, 0f) })
            {
                body.velocity = velocity;
                Hit<SwitchDoorController>();
            }
            Engine.Run(0.5f);
            Assert.Equal(closed, Door.position);

            body.velocity = new Vector2(5f, 0f);
            Hit<SwitchDoorController>();
            Engine.Run(2.5f);
            Assert.NotEqual(closed, Door.position);
            // A second valid press closes the door again and brings the grid back to 10 nodes.
            body.velocity = new Vector2(5f, 0f);
            Hit<SwitchDoorController>();
            Assert.True(Engine.RunUntil(() => Door.position == closed, 5f));
            Assert.Equal(10, Object.FindObjectOfType<AdvanceFlyingGrid>().nodes.Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void InChallengeModeTheLastStrokeOfTheParExplodesTheBallAndRestartsTheLevelKeepingProgress()
        {
            StartToTitle();
            // A saved score of 4 for Hole02 is set before play, so the test can check it is kept
            // after the restart.
            GamePrefManager.SetSceneScore("Hole02", 4);
            PassTitle();
            Click("ChallengeMode");
            Assert.True(Engine.RunUntil(() => Splash.gameObject.activeInHierarchy, 5f));
            PlayLevelFromMenu();
            var start = Ball.transform.position;

            for (int stroke = 1; stroke <= 3; stroke++)
            {
                Shoot();
                StopBall(4f);
                Assert.True(Engine.RunUntil(() => Strokes(stroke), 5f));
            }

            // After the third stroke the ball is disabled, then it comes back enabled at the start
            // with the count at 0.
            Assert.True(Engine.RunUntil(() => !Ball.enabled, 5f));
            Assert.True(Engine.RunUntil(() => Strokes(0) && Ball.enabled, 10f));
            Assert.Equal(start, Ball.transform.position);
            Assert.Equal(4, GamePrefManager.GetSceneScore("Hole02"));
            Assert.True(GamePrefManager.AreSmartBallsSelected());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AShortReloadSkipsTheWalkBacksWaitAndIronModeRefusesReloads()
        {
            PlayLevel(0);
            Shoot();
            StopBall(-8f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));

            // Passing true has the reload restore a stroke count of 0 within 1.5 s.
            GameManager.instance.ReloadLevel(true);
            Assert.True(Engine.RunUntil(() => Strokes(0), 1.5f));

            Engine.Run(2f);
            // Iron mode is set straight in the prefs during play; after that, a reload leaves
            // stroke 1 standing three seconds later.
            GamePrefManager.SetIronMode();
            Shoot();
            StopBall(-8f);
            Assert.True(Engine.RunUntil(() => Strokes(1), 5f));
            GameManager.instance.ReloadLevel(true);
            Engine.Run(3f);
            Assert.True(Strokes(1));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
