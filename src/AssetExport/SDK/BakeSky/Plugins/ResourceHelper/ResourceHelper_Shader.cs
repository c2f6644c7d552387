/*
 * Gathers every loaded Shader and adds a per-frame row of name, size in kilobytes and instance ID
 * for each. For each new name and size pair it stores whether the shader is supported, its
 * maximumLOD and its render queue in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KShader
    {
        public bool isSupported;
        public int maximumLOD;
        public int renderQueue;
    }

    public class ShaderHelper : KResource
    {
        public ShaderHelper() : base("Shader") { }
        public override void Extract()
        {
            Shader[] arr = (Shader[])Resources.FindObjectsOfTypeAll(typeof(Shader));
            foreach (Shader o in arr)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                if (!HasExist(path, size))
                {
                    bool isSupported = o.isSupported;
                    int maximumLOD = o.maximumLOD;
                    int renderQueue = o.renderQueue;
                    AddProperytTab(path, size, new KShader
                    {
                        isSupported = isSupported,
                        maximumLOD = maximumLOD,
                        renderQueue = renderQueue
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KShader shader = (KShader)objectData;
            // Columns are support flag, maximum LOD and render queue, e.g. "True@@200@@2000".
            return string.Format(
                "{0}@@{1}@@{2}",
                shader.isSupported.ToString(),
                shader.maximumLOD,
                shader.renderQueue
            );
        }
    }
}
