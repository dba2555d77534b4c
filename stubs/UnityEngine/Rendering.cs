// Stand-in for the Unity engine (UnityEngine: Texture, Texture2D, Sprite, Camera, Canvas, CanvasGroup): headless, no renderer. Not Unity's code.
using System;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    // Pixels are stored bottom row first, as the engine does.
    public sealed class Texture2D : Texture
    {
        private readonly int w;
        private readonly int h;
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException($"Texture2D size must be positive, got {width}x{height}");
            }
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        public override int width => w;
        public override int height => h;

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
            {
                throw new ArgumentException($"SetPixels: array must hold at least {pixels.Length} colors");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        /// <summary>
        /// Apply does nothing in this stub. In Unity it uploads the CPU-side pixel changes to the
        /// GPU, so code that forgets Apply still passes here but would not show the changes in
        /// Unity.
        /// </summary>
        public void Apply()
        {
        }

        // PNG/JPEG/... bytes to a texture; throws when the bytes are not an image.
        internal static Texture2D Decode(byte[] data)
        {
            ImageResult img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            var tex = new Texture2D(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
            {
                int src = (img.Height - 1 - y) * img.Width * 4;
                for (int x = 0; x < img.Width; x++, src += 4)
                {
                    tex.pixels[y * img.Width + x] = new Color(img.Data[src] / 255f, img.Data[src + 1] / 255f, img.Data[src + 2] / 255f, img.Data[src + 3] / 255f);
                }
            }
            return tex;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                throw new ArgumentNullException(nameof(texture));
            }
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height || rect.width <= 0 || rect.height <= 0)
            {
                Debug.LogError($"Could not create sprite: rect {rect} is outside the {texture.width}x{texture.height} texture.");
                return null;
            }
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public sealed class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        // No tags here: the first enabled camera on an active object.
        public static Camera main => Engine.FindAll<Camera>().FirstOrDefault(c => c.enabled);
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }

        // Canvas units to screen pixels, as set by this canvas's CanvasScaler.
        public float scaleFactor => ((RectTransform)transform).CanvasFactor();

        public static void ForceUpdateCanvases() => Engine.LayoutPass();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }
}
