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
                    Texture m_mainTexture = null;
                    Shader m_shader = o.shader;
                    string m_mainTexturePath = null;
                    string m_shaderPath = "null";
                    try
                    {
                         m_mainTexture = o.mainTexture;
                    }
                    catch
                    {
                        m_mainTexture = null;
                    }
                    if (m_mainTexture != null)
                    {
                        m_mainTexturePath = m_mainTexture.name;
                    }
                    if (m_shader != null)
                    {
                        m_shaderPath = m_shader.name;
                    }
                    int passCount = o.passCount;
                    AddProperytTab(path, size, new KMaterial
                    {
                       passCount = passCount,
                       mainTexture = m_mainTexturePath,
                       shader = m_shaderPath
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KMaterial material = (KMaterial)objectData;
            return string.Format(
                "{0}@@{1}@@{2}",
                material.passCount,
                material.mainTexture,
                material.shader
            );
        }
    }
}
