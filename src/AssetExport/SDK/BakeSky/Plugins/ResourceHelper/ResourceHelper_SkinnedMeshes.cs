/*
 * Adds one per-frame row for each loaded SkinnedMeshRenderer. A row holds the GameObject name,
 * shared mesh name, mesh memory in kilobytes, vertex count and the renderer's own instance ID. No
 * property table is used.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class SkinnedMeshesHelper : KResource
    {

        public SkinnedMeshesHelper() : base("SkinnedMeshes") { }
        public override void Extract()
        {

            SkinnedMeshRenderer[] skinnedMeshRenderers = (SkinnedMeshRenderer[])Resources.FindObjectsOfTypeAll(typeof(SkinnedMeshRenderer));
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
            {

                Mesh mesh = skinnedMeshRenderer.sharedMesh;
                string objectName = skinnedMeshRenderer.gameObject.name;
                int id = skinnedMeshRenderer.GetInstanceID();
                // Size, name and vertex count stay 0 or empty when no shared mesh is assigned, so
                // the row is still written.
                float size = 0;
                string meshName = "";
                int vertexCount = 0;
                if (mesh != null)
                {
                    size = Profiler.GetRuntimeMemorySize(mesh) / 1024f;
                    meshName = mesh.name;
                    vertexCount = mesh.vertexCount;
                }
                AddSkinnedMeshData(objectName, meshName, size, vertexCount, id);
            }
        }
    }

}
