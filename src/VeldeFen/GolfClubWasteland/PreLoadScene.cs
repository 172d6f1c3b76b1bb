using UnityEngine;

namespace VeldeFen.GolfClubWasteland
{
    public class PreLoadScene : MonoBehaviour
    {
        public static PreLoadScene instance;

        public bool IsSceneLoaded { get; private set; }

        private void Awake()
        {
            instance = this;
        }
    }
}
