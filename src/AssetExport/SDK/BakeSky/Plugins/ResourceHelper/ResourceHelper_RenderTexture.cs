/*
 * Gathers every loaded RenderTexture and adds a per-frame row of name, size in kilobytes and
 * instance ID for each. For each new name and size pair it stores dimensions, depth, anisotropy,
 * filter mode, antialiasing and format in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KRenderTexture
    {
        public int height;
        public int width;
        public int depth;
        public int anisoLevel;
        public FilterMode filterMode;
        public int antiAliasing;
        public string format;
    }

    public class RenderTextureHelper : KResource
    {
        public RenderTextureHelper() : base("RenderTexture") { }
        public override void Extract()
        {
            RenderTexture[] arr = (RenderTexture[])Resources.FindObjectsOfTypeAll(typeof(RenderTexture));
            foreach (RenderTexture o in arr)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                if (!HasExist(path, size))
                {
                    int height = o.height;
                    int width = o.width;
                    int depth = o.depth;
                    int anisoLevel = o.anisoLevel;
                    FilterMode filterMode = o.filterMode;
                    int antiAliasing = o.antiAliasing;
                    // Stored as its enum name through ToString so the record holds plain text,
                    // while filterMode stays an enum until output.
                    RenderTextureFormat format = o.format;
                    AddProperytTab(path, size, new KRenderTexture
                    {
                        height = height,
                        width = width,
                        depth = depth,
                        anisoLevel = anisoLevel,
                        filterMode = filterMode,
                        antiAliasing = antiAliasing,
                        format = format.ToString()
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KRenderTexture texture = (KRenderTexture)objectData;
            // Columns run height, width, depth, anisoLevel, filterMode, antiAliasing, format. A
            // 1080 by 1920 target with 24-bit depth gives
            // "1080@@1920@@24@@1@@Bilinear@@1@@ARGB32".
            return string.Format(
                "{0}@@{1}@@{2}@@{3}@@{4}@@{5}@@{6}",
                texture.height,
                texture.width,
                texture.depth,
                texture.anisoLevel,
                texture.filterMode.ToString(),
                texture.antiAliasing,
                texture.format
            );
        }
    }
}
