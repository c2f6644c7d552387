/*
 * Adds one per-frame row of name, tag, runtime memory in kilobytes and instance ID for each
 * GameObject returned by Object.FindObjectsOfType, which covers active scene objects. No property
 * table is used.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class GameObjectTagHelper : KResource
    {
        public GameObjectTagHelper() : base("GameObject") { }
        public override void Extract()
        {
            GameObject[] gameObjects = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));
            foreach (GameObject o in gameObjects)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string tagName = o.tag;
                string name = o.name;
                int instanceID = o.GetInstanceID();
                AddGameObjectData(name, tagName, size, instanceID);
            }
        }
    }
}
