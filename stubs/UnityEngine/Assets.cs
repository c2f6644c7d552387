// Stand-in for the Unity engine: the asset kinds and components that the resource helpers read, sized from their own data.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // This stub gives the same list as Object.FindObjectsOfType, which here holds every
            // live object of the type; in Unity that call leaves out assets and inactive objects,
            // while this one is meant to include them.
            return Object.FindObjectsOfType(type);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return (T[])FindObjectsOfTypeAll(typeof(T));
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
        public int anisoLevel = 1;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        readonly TextureFormat m_Format;
        readonly int m_MipmapCount = 1;
        Color32[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_Format = format;
            if (mipChain)
                m_MipmapCount = (int)Math.Floor(Math.Log(Math.Max(width, height), 2)) + 1;
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        public int mipmapCount
        {
            get { return m_MipmapCount; }
        }

        internal override long RuntimeMemorySize()
        {
            // Unity reports the native memory it holds; this stub computes it from format and mip
            // levels, at 2 bytes a pixel for unlisted formats. A 256 by 256 RGBA32 texture with 9
            // levels gives 4 × 87381 = 349524 bytes, with no Object base size added.
            int bytesPerPixel = 2;
            if (m_Format == TextureFormat.Alpha8)
                bytesPerPixel = 1;
            else if (m_Format == TextureFormat.RGB24)
                bytesPerPixel = 3;
            else if (m_Format == TextureFormat.RGBA32 || m_Format == TextureFormat.ARGB32)
                bytesPerPixel = 4;
            long size = 0;
            for (int i = 0; i < m_MipmapCount; i++)
                size += (long)Math.Max(1, width >> i) * Math.Max(1, height >> i) * bytesPerPixel;
            return size;
        }

        // The screen is blank here (no renderer): the pixels read from it are blank.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            if (m_Pixels == null)
                m_Pixels = new Color32[width * height];
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
            {
                for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++)
                    m_Pixels[y * width + x] = new Color32();
            }
        }

        public byte[] EncodeToJPG()
        {
            return EncodeToJPG(width, height, m_Pixels ?? new Color32[width * height]);
        }

        // Rows go bottom to top, as in Unity's textures.
        internal static byte[] EncodeToJPG(int width, int height, Color32[] pixels)
        {
            byte[] bytes = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                int target = 4 * ((height - 1 - i / width) * width + i % width);
                bytes[target] = pixels[i].b;
                bytes[target + 1] = pixels[i].g;
                bytes[target + 2] = pixels[i].r;
                bytes[target + 3] = 255;
            }
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (MemoryStream stream = new MemoryStream())
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
                bitmap.UnlockBits(data);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public int antiAliasing = 1;
        public RenderTextureFormat format = RenderTextureFormat.ARGB32;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        internal override long RuntimeMemorySize()
        {
            return (long)width * height * (4 + depth / 8) * antiAliasing;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Color32[] colors32 = new Color32[0];
        public bool isReadable = true;
        public int blendShapeCount = 0;
        public int subMeshCount = 1;

        public int vertexCount
        {
            get { return vertices.Length; }
        }

        internal override long RuntimeMemorySize()
        {
            return base.RuntimeMemorySize() + 12 * vertices.Length + 4 * triangles.Length + 12 * normals.Length + 16 * tangents.Length + 4 * colors32.Length;
        }
    }

    public class Shader : Object
    {
        public bool isSupported = true;
        public int maximumLOD = -1;
        public int renderQueue = 2000;

        public static Shader Find(string name)
        {
            // Unity returns null for a name that no shader has; this stub instead makes a shader
            // of that name, which later calls then find.
            foreach (Shader shader in Resources.FindObjectsOfTypeAll<Shader>())
            {
                if (shader.name == name)
                    return shader;
            }
            Shader found = new Shader();
            found.name = name;
            return found;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public int passCount = 1;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class AudioClip : Object
    {
        public int samples;
        public int channels;
        public int frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }

        public float length
        {
            get { return (float)samples / frequency; }
        }

        // 16-bit samples.
        internal override long RuntimeMemorySize()
        {
            return 2L * samples * channels;
        }
    }

    public class AnimationClip : Object
    {
        public float frameRate = 60f;
        public float length = 0f;

        internal override long RuntimeMemorySize()
        {
            return base.RuntimeMemorySize() + (long)(length * frameRate) * 40;
        }
    }

    public class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Component
    {
        public bool isOptimizable = false;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion = false;
        public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;
    }

    public class MeshCollider : Component
    {
    }

    public class SkinnedMeshRenderer : Component
    {
        public Mesh sharedMesh;
    }

    public class ParticleSystem : Component
    {
        int m_ParticleCount = 0;

        public int particleCount
        {
            get { return m_ParticleCount; }
        }

        public void Emit(int count)
        {
            m_ParticleCount += count;
        }

        public bool IsAlive()
        {
            return m_ParticleCount > 0;
        }

        internal override long RuntimeMemorySize()
        {
            return base.RuntimeMemorySize() + 52L * m_ParticleCount;
        }
    }
}
