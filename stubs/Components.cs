// Stand-in for the Unity engine: the rendering, sound, video, camera and UI parts that the scripts set
// and read back. Nothing is drawn or played; each part keeps the state that a script or the host reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public Gradient colorGradient = new Gradient();
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, pixels.Length);

        // Uploads the pixels to the graphics card in the engine; here they are already where they are read.
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        internal Vector2 pivot;
        internal const float pixelsPerUnit = 100;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }

        // Normals and bounds only serve drawing, which the stand-in does not do.
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color color = Blend(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, time);
            color.a = Blend(alphaKeys.Length, i => alphaKeys[i].time, i => new Color(0, 0, 0, alphaKeys[i].alpha), time).a;
            return color;
        }

        // Interpolates between the two keys around the time; before the first or after the last, that key.
        static Color Blend(int count, Func<int, float> keyTime, Func<int, Color> keyColor, float time)
        {
            if (time <= keyTime(0))
            {
                return keyColor(0);
            }
            for (int i = 1; i < count; i++)
            {
                if (time <= keyTime(i))
                {
                    return Color.Lerp(keyColor(i - 1), keyColor(i), (time - keyTime(i - 1)) / (keyTime(i) - keyTime(i - 1)));
                }
            }
            return keyColor(count - 1);
        }
    }

    public class ParticleSystem : Component
    {
        // A new particle system plays at once, as the engine's play-on-awake default has it.
        [field: NonSerialized] public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        internal const float pixelWidth = 1920, pixelHeight = 1080;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.objects)
                {
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() is Camera camera && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // An orthographic camera: the ray starts at the screen point's place on the view and looks ahead.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * pixelWidth / pixelHeight;
            Vector3 offset = transform.right * ((pos.x / pixelWidth * 2 - 1) * halfWidth) + transform.up * ((pos.y / pixelHeight * 2 - 1) * halfHeight);
            return new Ray(transform.position + offset, transform.forward);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public RectTransform rectTransform => (RectTransform)transform;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}

namespace TMPro
{
    // Stand-in for TextMesh Pro's UI text: it keeps the text that a script writes.
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
