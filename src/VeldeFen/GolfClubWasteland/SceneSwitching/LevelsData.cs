/*
 * An asset holding the scene list. GetActiveScenes returns a new list of the scenes flagged
 * IncludeScene, in stored order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldeFen.GolfClubWasteland.SceneSwitching
{
    public class LevelsData : ScriptableObject
    {
        [SerializeField] private List<SceneListItem> scenes;

        public List<SceneListItem> GetActiveScenes()
        {
            return scenes.FindAll(scene => scene.IncludeScene);
        }
    }
}
