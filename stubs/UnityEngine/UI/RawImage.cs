// Stand-in for UnityEngine.UI's RawImage: keeps the texture it shows.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
