// Stand-in for UnityEngine (renderers, sprites, textures, camera, canvas, animator): not the package itself; only the members this project calls.
// These components hold state only: nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class TrailRenderer : Renderer
    {
        // Seconds a trail point lives (DOTween's DOTime target).
        public float time = 5f;
    }

    public sealed class Sprite : Object
    {
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        DXT1 = 10,
        DXT5 = 12
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format;
        public bool mipChain;
        // The encoded image last loaded (PNG or JPEG bytes), null until LoadImage succeeds.
        public byte[] imageData;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            this.mipChain = mipChain;
        }

        // Takes a PNG or JPEG: keeps the bytes and the image size, as the engine resizes the texture
        // to the image. Returns false (texture unchanged) for anything else.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            bool png;
            if (!ReadSize(data, out w, out h, out png))
            {
                return false;
            }
            width = w;
            height = h;
            format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            imageData = (byte[])data.Clone();
            return true;
        }

        private static bool ReadSize(byte[] d, out int w, out int h, out bool png)
        {
            w = 0;
            h = 0;
            png = false;
            if (d == null || d.Length < 24)
            {
                return false;
            }
            if (d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                png = true;
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            // JPEG: walk the segments up to a start-of-frame marker, which holds the size.
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF)
                {
                    return false;
                }
                byte marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public sealed class Camera : Behaviour
    {
        // The first enabled camera on a live active object (objects carry no tags here).
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    // The game only fetches it (Player.anim); no member is called.
    public class Animator : Behaviour
    {
    }
}
