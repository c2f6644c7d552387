/*
 * Adds one per-frame row holding only the number of MeshCollider objects that
 * Resources.FindObjectsOfTypeAll finds, including inactive ones and assets.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class MeshColliderHelper : KResource
    {

        public MeshColliderHelper() : base("MeshCollider") { }
        public override void Extract()
        {

            MeshCollider[] colliderObjects = Resources.FindObjectsOfTypeAll<MeshCollider>();

            AddMeshColliderData(colliderObjects.Length);
        }
    }

}
