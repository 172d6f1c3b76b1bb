// Stand-in for UnityEngine.Camera: converts between screen and world points from its transform, its size or field of view and the Screen size; renders nothing.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// In this stub both sizes are always the full Screen size. Unity's pixelWidth and
        /// pixelHeight follow the camera's viewport rect and target texture.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        private float HalfHeightAt(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfScreen = pixelHeight * 0.5f, halfHeight = HalfHeightAt(position.z);
            var local = new Vector3((position.x - pixelWidth * 0.5f) / halfScreen * halfHeight, (position.y - halfScreen) / halfScreen * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfScreen = pixelHeight * 0.5f, halfHeight = HalfHeightAt(local.z);
            return new Vector3(pixelWidth * 0.5f + local.x / halfHeight * halfScreen, halfScreen + local.y / halfHeight * halfScreen, local.z);
        }
    }
}
