/*
 * Gathers every loaded Material and adds a per-frame row of name, size in kilobytes and instance
 * ID for each. For each new name and size pair it stores pass count, main texture name and shader
 * name in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KMaterial
    {
        public int passCount;
        public string mainTexture;
        public string shader;
    }

    public class MaterialHelper : KResource
    {
        public MaterialHelper() : base("Material") { }
        public override void Extract()
        {
            Material[] arr = (Material[])Resources.FindObjectsOfTypeAll(typeof(Material));
            foreach (Material o in arr)
            {

                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                if (!HasExist(path, size))
                {
                    Texture mainTexture = null;
                    Shader shader = o.shader;
                    string mainTexturePath = null;
                    // The two defaults differ: a missing texture leaves null, which string.Format
                    // prints as an empty column, while a missing shader prints the text "null".
                    string shaderPath = "null";
                    // Any exception while reading mainTexture is caught and the texture name stays
                    // null, so the material is still recorded.
                    try
                    {
                         mainTexture = o.mainTexture;
                    }
                    catch
                    {
                        mainTexture = null;
                    }
                    if (mainTexture != null)
                    {
                        mainTexturePath = mainTexture.name;
                    }
                    if (shader != null)
                    {
                        shaderPath = shader.name;
                    }
                    int passCount = o.passCount;
                    AddProperytTab(path, size, new KMaterial
                    {
                       passCount = passCount,
                       mainTexture = mainTexturePath,
                       shader = shaderPath
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KMaterial material = (KMaterial)objectData;
            // Columns are pass count, texture name and shader name, e.g. "2@@@@Standard" when
            // there is no main texture.
            return string.Format(
                "{0}@@{1}@@{2}",
                material.passCount,
                material.mainTexture,
                material.shader
            );
        }
    }
}
