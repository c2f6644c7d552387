/*
 * Gathers every loaded Mesh and adds a per-frame row of name, size in kilobytes and instance ID
 * for each. For each new name and size pair it stores vertex, blend shape and submesh counts, plus
 * array lengths that can only be read from readable meshes, in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KMesh
    {
        public int tangentsCount;
        public int vertexCount;
        public int blendShapeCount;
        public int subMeshCount;
        public int trianglesCount;
        public int normals;
        public int tangents;
        public int colors32;
    }

    public class MeshHelper : KResource
    {
        public MeshHelper() : base("Mesh") { }
        public override void Extract()
        {
            Mesh[] arr = (Mesh[])Resources.FindObjectsOfTypeAll(typeof(Mesh));
            foreach (Mesh o in arr)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                // Only the first mesh with a given name and size is inspected, so the array reads
                // below run once per pair.
                if (!HasExist(path, size))
                {
                    int trianglesCount = 0;
                    int tangentsCount = 0;
                    // Triangle and tangent arrays are read only from CPU-readable meshes. For
                    // others, trianglesCount and tangentsCount stay 0, and triangles is the index
                    // count, e.g. 36 for a 12-triangle cube.
                    if (o.isReadable)
                    {
                        trianglesCount = o.triangles.Length;
                        tangentsCount = o.tangents.Length;
                    }

                    int vertexCount = o.vertexCount;
                    int blendShapeCount = o.blendShapeCount;
                    int subMeshCount = o.subMeshCount;
                    // These three also remain 0 unless the mesh is readable, so a zero here may
                    // mean unreadable rather than absent.
                    int normals = 0;
                    int tangents = 0;
                    int colors32 = 0;
                    if (o.isReadable)
                    {
                        if (o.normals != null)
                        {
                            normals = o.normals.Length;
                        }
                        if (o.normals != null)
                        {
                            tangents = o.tangents.Length;
                        }
                        if (o.normals != null)
                        {
                            colors32 = o.colors32.Length;
                        }
                    }
                    AddProperytTab(path, size, new KMesh
                    {
                        tangentsCount = tangentsCount,
                        vertexCount = vertexCount,
                        blendShapeCount = blendShapeCount,
                        subMeshCount = subMeshCount,
                        trianglesCount = trianglesCount,
                        normals = normals,
                        tangents = tangents,
                        colors32 = colors32
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }

        public override string ToStringProperytTableData(object objectData)
        {
            KMesh mesh = (KMesh)objectData;
            // Column order differs from field names alone: tangentsCount, vertexCount,
            // blendShapeCount, subMeshCount, trianglesCount, normals, tangents, colors32.
            return string.Format(
                "{0}@@{1}@@{2}@@{3}@@{4}@@{5}@@{6}@@{7}",
                mesh.tangentsCount,
                mesh.vertexCount,
                mesh.blendShapeCount,
                mesh.subMeshCount,
                mesh.trianglesCount,
                mesh.normals,
                mesh.tangents,
                mesh.colors32
            );
        }
    }
}
