// Stand-in for UnityEngine's renderers, sprites, textures, materials and particle systems: they keep their state and draw nothing.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        // The box of what it draws around its object (a mesh renderer's comes from its mesh); bounds is that box in the world.
        public Bounds localBounds { get; set; }

        public virtual Bounds bounds
        {
            get
            {
                var scaled = Vector3.Scale(localBounds.size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(localBounds.center), new Vector3(Mathf.Abs(scaled.x), Mathf.Abs(scaled.y), Mathf.Abs(scaled.z)));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Vector2? drawSize;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public Vector2 size
        {
            get => drawSize ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.one);
            set => drawSize = value;
        }

        /// <summary>
        /// The box is centered on the object's position and ignores rotation and the sprite's
        /// pivot. Unity's bounds enclose the rotated sprite as drawn.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var scaled = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Mathf.Abs(scaled.x), Mathf.Abs(scaled.y), 0f));
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public sealed class SpriteMask : Renderer
    {
        public int frontSortingOrder { get; set; }
        public int backSortingOrder { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        /// <summary>
        /// The texture and pivot are ignored, so the sprite's bounds always sit centered on the
        /// origin. In Unity the pivot shifts them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The pixels are not read here, so EncodeToPNG always writes an all-black image. Unity
        /// copies them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++)
                    z.Write(new byte[1 + width * 3]);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var body = type.Select(c => (byte)c).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            stream.Write(number);
            stream.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            stream.Write(number);
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name) => ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader) => this.shader = shader;

        public Shader shader { get; set; }

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var value) ? value : 0f;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
    }

    public static class Graphics
    {
        /// <summary>
        /// Nothing is copied into dest here, unlike Unity, where Blit draws the source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }

        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public sealed class ParticleSystem : Component
    {
        private bool emissionEnabled = true;

        public bool isPlaying { get; private set; }

        public EmissionModule emission => new EmissionModule(this);

        private IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
                system.isPlaying = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var system in Systems(withChildren))
                system.isPlaying = false;
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }
    }
}
