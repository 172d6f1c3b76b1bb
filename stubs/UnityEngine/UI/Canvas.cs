// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer and FontStyle: they keep what they are set to; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        private float alpha = 1f;

        public float GetAlpha() => alpha;

        public void SetAlpha(float alpha) => this.alpha = alpha;
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
