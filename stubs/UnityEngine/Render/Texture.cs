// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture, Sprite and their enums): plain data holders.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public enum TextureWrapMode
    {
        Clamp = 1,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        RGB565 = 4,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    // A texture of a size and its pixels, set by SetPixel or ReadPixels.
    public class Texture2D : Texture
    {
        // A blank 0x0 texture (the stand-in's placeholder for art that is not here).
        Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            base.width = width;
            base.height = height;
            pixels_ = new Color[width * height];
        }

        // Row 0 is the bottom row, as in Unity.
        internal Color[] pixels_ = new Color[0];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels_[y * width + x] = color;
            }
        }

        // Copies the source rect of the active render texture to destX, destY (nothing when none is active or
        // nothing was rendered into it).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null || rt.pixels_ == null)
            {
                return;
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height)
                    {
                        SetPixel(destX + x, destY + y, rt.pixels_[sy * rt.width + sx]);
                    }
                }
            }
        }

        // Uploading to the GPU: nothing to do.
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> temporaries_ = new List<RenderTexture>();

        RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        // Samples per pixel; nothing is drawn, so only kept.
        public int antiAliasing { get; set; } = 1;

        // What a camera last rendered into it (row 0 the bottom row); null before that.
        internal Color[] pixels_;

        // A camera's render: nothing is drawn, so the texture is cleared to the camera's background colour.
        internal void Clear(Color color)
        {
            pixels_ = new Color[width * height];
            for (int i = 0; i < pixels_.Length; i++)
            {
                pixels_[i] = color;
            }
        }

        // The render target that is "current"; only remembered.
        public static RenderTexture active { get; set; }

        // No GPU memory here: creating and releasing have nothing to do.
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }

        public void MarkRestoreExpected()
        {
        }

        // Reuses a released temporary of the same size and format, else makes one.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            lock (temporaries_)
            {
                for (int i = 0; i < temporaries_.Count; i++)
                {
                    RenderTexture t = temporaries_[i];
                    if (t.width == width && t.height == height && t.depth == depthBuffer && t.format == format)
                    {
                        temporaries_.RemoveAt(i);
                        return t;
                    }
                }
            }
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            rt.name = "TempBuffer";
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            lock (temporaries_)
            {
                if (!temporaries_.Contains(temp)) temporaries_.Add(temp);
            }
        }
    }

    // A region of a texture shown as a 2D image; sizes in pixels, bounds in world units.
    public class Sprite : Object
    {
        Rect rect_;
        // In pixels from the rect's bottom-left corner.
        Vector2 pivot_;
        float pixelsPerUnit_;

        // A blank sprite (the stand-in's placeholder for art that is not here): 100x100 pixels at 100 pixels
        // per unit, pivot in the middle, so one world unit wide and high.
        Sprite() : this(new Rect(0f, 0f, 100f, 100f), new Vector2(50f, 50f), 100f)
        {
        }

        Sprite(Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            rect_ = rect;
            pivot_ = pivot;
            pixelsPerUnit_ = pixelsPerUnit;
        }

        public Rect rect { get { return rect_; } }
        public float pixelsPerUnit { get { return pixelsPerUnit_; } }

        public Bounds bounds
        {
            get
            {
                Vector2 size = rect_.size / pixelsPerUnit_;
                Vector2 center = (rect_.size * 0.5f - pivot_) / pixelsPerUnit_;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }

        // pivot is relative to the rect (0..1); 100 pixels per unit, Unity's default.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            var s = new Sprite(rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), 100f);
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }
}
