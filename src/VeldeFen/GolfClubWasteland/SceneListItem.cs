/*
 * Serializable per-level record of an include flag, ambient sound type, par, title, file name, two
 * wiki unlock numbers and scene path, exposed through read-only properties. AchievementManager
 * compares the score saved under FileName with Pair to count holes finished at or under par.
 */
namespace VeldeFen.GolfClubWasteland
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    [System.Serializable]
    public class SceneListItem : object
    {
        [SerializeField]
        private bool includeScene;
        [SerializeField]
        private AthmosSoundType atmosSound;
        /// <summary>
        /// A saved score from 1 up to this value counts toward the Par achievements: with par 4, a
        /// score of 3 counts, while 0, meaning no saved score, does not.
        /// </summary>
        [SerializeField]
        private int pair;
        [SerializeField]
        private string sceneName;
        [SerializeField]
        private string fileName;
        [SerializeField]
        private int wikiUnlock1;
        [SerializeField]
        private int wikiUnlock2;
        [SerializeField]
        private string scenePath;

        /// <summary>
        /// Sets only four fields; atmosSound, the wiki unlocks and scenePath keep their defaults
        /// unless Unity serialization fills them.
        /// </summary>
        public SceneListItem(bool includeScene, int pair, string sceneName, string fileName)
        {
            this.includeScene = includeScene;
            this.pair = pair;
            this.sceneName = sceneName;
            this.fileName = fileName;
        }

        public bool IncludeScene { get { return this.includeScene; } }
        public AthmosSoundType AtmosSound { get { return this.atmosSound; } }
        public int Pair { get { return this.pair; } }
        /// <summary>
        /// Returns the sceneName field, which is separate from fileName.
        /// </summary>
        public string Title { get { return this.sceneName; } }
        public string FileName { get { return this.fileName; } }
        public int WikiUnlock1 { get { return this.wikiUnlock1; } }
        public int WikiUnlock2 { get { return this.wikiUnlock2; } }
        public string ScenePath { get { return this.scenePath; } }
    }
}
