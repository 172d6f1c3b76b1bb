/*
 * Starts a game run in a chosen save folder and walks it from the title screen into a hole and out
 * again, using the helpers in Player for input and Engine for time. Each stage ends with a wait on
 * a condition that a later stage relies on: the title prompt appearing, the level's scene becoming
 * active, the ball moving, and the scene changing once the hole is done. Scores are read back
 * through GamePrefManager. Errors that Engine collected during the run are printed after quitting.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using VeldeFen.GolfClubWasteland;

namespace Example
{
    // Starts the game as the Unity player would, then plays as a player would: past the title, into
    // the hole last played (the first, in a new save folder), one shot with the mouse; where the ball
    // lands in the hole, the host stops it as physics would.
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The first argument, if given, is the save folder; otherwise a fixed folder under the
            // system temp path is used. CreateDirectory must run before StartGame, and it does
            // nothing if the folder already exists.
            Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "golf-example");
            Directory.CreateDirectory(Application.persistentDataPath);
            Scenes.StartGame();
            Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<PressAnyKeyToContinue>() != null, 60f);
            Console.WriteLine($"{SceneManager.GetActiveScene().name}: press any key");
            Engine.Run(0.5f);
            // The title screen is left with one click of the left mouse button, which serves as
            // the key press.
            Player.Press(Mouse.current.leftButton);
            Engine.Run(2f);
            // Story mode is picked only when a button named StoryMode exists. Its onClick is
            // invoked directly, and without it the run goes straight on to the main menu.
            var story = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().FirstOrDefault(b => b.name == "StoryMode");
            if (story != null)
            {
                Console.WriteLine("Mode: story");
                story.onClick.Invoke();
                Engine.Run(2f);
            }

            var level = GameManager.Levels[GamePrefManager.GetLastPlayedLevel()].FileName;
            Console.WriteLine("Main menu: play " + level);
            Engine.Run(1f);
            Player.Press(Keyboard.current.enterKey);
            Engine.RunUntil(() => SceneManager.GetActiveScene().name == level, 10f);
            Engine.Run(20f);

            var ball = UnityEngine.Object.FindObjectOfType<TheBall>();
            // The pull back is 240 pixels left and 160 down from the screen middle that Aim
            // presses at.
            Player.PullBack(new Vector2(-240f, -160f));
            Engine.RunUntil(() => ball.isMoving, 5f);
            // The run waits one more second after the ball starts moving, so the speed printed is
            // taken in flight.
            Engine.Run(1f);
            Console.WriteLine($"Shot: the ball flies at {ball.GetComponent<Rigidbody2D>().velocity.magnitude:0.0} m/s");
            var hole = GameObject.Find("Hole");
            // The ball is put on the hole's x and put to sleep so physics leaves it there. The
            // hole's collider is then delivered to it as a trigger contact would be, and the level
            // ending shows up as the change of scene waited for next.
            ball.transform.position = new Vector3(hole.transform.position.x, -0.2f);
            ball.GetComponent<Rigidbody2D>().Sleep();
            ball.SendMessage("OnTriggerEnter2D", hole.GetComponent<Collider2D>());
            Engine.RunUntil(() => SceneManager.GetActiveScene().name != level, 30f);
            Console.WriteLine($"In the hole: score {GamePrefManager.GetSceneScore(level)}, best {GamePrefManager.GetBestSceneScore(level)}; next: {SceneManager.GetActiveScene().name}");

            Console.WriteLine("The window loses focus and regains it");
            Engine.Focus(false);
            Engine.Run(1f);
            Engine.Focus(true);

            // Quit comes before Exceptions is read, so errors raised while quitting are counted
            // too.
            Engine.Quit();
            Console.WriteLine("Errors: " + Engine.Exceptions.Count);
            foreach (var e in Engine.Exceptions)
                Console.WriteLine(e);
            Console.WriteLine("Saved to " + Path.Combine(Application.persistentDataPath, "savegame.sv"));
        }
    }
}
