/*
 * Gathers every loaded Texture2D and adds a per-frame row of name, size in kilobytes and instance
 * ID for each. For each new name and size pair it stores dimensions, format, mip count, anisotropy
 * and filter mode in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KTexture2D
    {
        public int height;
        public int width;
        public TextureFormat format;
        public int mipmapCount;
        public int anisoLevel;
        public FilterMode filterMode;
    }

    public class Texture2DHelper : KResource
    {
        public Texture2DHelper() : base("Texture2D") { }
        public override void Extract()
        {
            Texture2D[] arr = (Texture2D[])Resources.FindObjectsOfTypeAll(typeof(Texture2D));
            foreach (Texture2D o in arr)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                // Textures sharing both name and size are described once, while each still gets
                // its own instance row.
                if (!HasExist(path, size))
                {
                    int height = o.height;
                    int width = o.width;
                    int mipmapCount = o.mipmapCount;
                    TextureFormat format = o.format;
                    int anisoLevel = o.anisoLevel;
                    FilterMode filterMode = o.filterMode;
                    AddProperytTab(path, size, new KTexture2D
                    {
                        height = height,
                        width = width,
                        mipmapCount = mipmapCount,
                        format = format,
                        anisoLevel = anisoLevel,
                        filterMode = filterMode
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KTexture2D texture = (KTexture2D)objectData;
            // Output puts format before mipmapCount, unlike the field order. A 256 by 256 RGBA32
            // texture with 9 mips gives "256@@256@@RGBA32@@9@@1@@Bilinear".
            return string.Format(
                "{0}@@{1}@@{2}@@{3}@@{4}@@{5}",
                texture.height,
                texture.width,
                texture.format.ToString(),
                texture.mipmapCount,
                texture.anisoLevel,
                texture.filterMode.ToString()
            );
        }
    }
}
