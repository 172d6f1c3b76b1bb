using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static unsafe partial class Scenes
    {
        // A level's hazards and active elements, on the fairway right of the tee: a pond and a thunder cloud in Hole01,
        // a switch with the door it drives, a pipe and a pair of platforms in Hole02.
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
                    var doorSwitch = HazardPart<SwitchDoorController>("DoorSwitch", level, new Vector3(-10f, 0f), Vector2.one);
                    ((Transform)Get(doorSwitch, "closedPosition")).localPosition = new Vector3(6f, 0f);
                    ((Transform)Get(doorSwitch, "openedPosition")).localPosition = new Vector3(6f, 4f);
                    Set(doorSwitch, "nodeID", 4);
                    var pipe = HazardPart<PipeControlPair>("Pipe", level, new Vector3(4f, -0.6f), new Vector2(2f, 1f));
                    Set(pipe, "triggerCollider", pipe.GetComponent<BoxCollider2D>());
                    ((Transform)Get(pipe, "exitPoint")).localPosition = new Vector3(6f, 3f);
                    Set(pipe, "exitVeclocity", new Vector2(2f, 3f));
                    var platforms = HazardPart<ThreePlatforms>("Platforms", level, new Vector3(-6f, -0.6f), new Vector2(2f, 1f));
                    Set(platforms, "triggerCollider", platforms.GetComponent<BoxCollider2D>());
                    ((Transform)Get(platforms, "FirstPlatformBotPos")).localPosition = new Vector3(0f, -3f);
                    ((GameObject)Get(platforms, "SecondPlatform")).transform.localPosition = new Vector3(4f, -3f);
                    ((Transform)Get(platforms, "SecondPlatformTopPos")).localPosition = new Vector3(4f, 0f);
                    break;
            }
        }

        // A part of a level with its trigger area.
        private static T HazardPart<T>(string name, Transform level, Vector3 position, Vector2 size) where T : Component
        {
            var part = Build<T>(name, null, level);
            part.transform.position = position;
            var area = part.gameObject.AddComponent<BoxCollider2D>();
            area.size = size;
            area.isTrigger = true;
            return part;
        }
    }
}
