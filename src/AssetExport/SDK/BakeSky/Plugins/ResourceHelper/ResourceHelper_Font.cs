/*
 * Adds a per-frame row of name, runtime memory in kilobytes and instance ID for every loaded Font.
 * No property table entry is made, so SavePropertysTable returns without writing, and KFont is not
 * filled here.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KFont
    {
        public string name;
        public float size;
    }
    public class FontHelper : KResource
    {
        public FontHelper() : base("Font") { }
        public override void Extract()
        {
            Font[] arr = (Font[])Resources.FindObjectsOfTypeAll(typeof(Font));
            foreach (Font o in arr)
            {
                string path = o.name;
                int id = o.GetInstanceID();
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                AddResourceRealData(path, size, id);
            }
        }
    }
}
