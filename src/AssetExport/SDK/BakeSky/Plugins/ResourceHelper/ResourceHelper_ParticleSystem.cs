/*
 * Gathers every loaded ParticleSystem and adds a per-frame row of name, size in kilobytes and
 * instance ID for each. For each new name and size pair it stores the live particle count and
 * IsAlive state in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KParticleSystem
    {
        public bool isAlive;
        public int particleCount;
    }

    public class ParticleSystemHelper : KResource
    {
        public ParticleSystemHelper() : base("ParticleSystem") { }
        public override void Extract()
        {
            ParticleSystem[] arr = (ParticleSystem[])Resources.FindObjectsOfTypeAll(typeof(ParticleSystem));
            foreach (ParticleSystem o in arr)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                if (!HasExist(path, size))
                {
                    // Both values are sampled only at the first sighting of a name and size pair
                    // and are not updated on later scans.
                    int particleCount = o.particleCount;
                    bool isAlive = o.IsAlive();
                    AddProperytTab(path, size, new KParticleSystem
                    {
                        particleCount = particleCount,
                        isAlive = isAlive
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KParticleSystem particleSystem = (KParticleSystem)objectData;
            // Count comes first, then the bool, e.g. "120@@True", which is the reverse of the
            // field order in KParticleSystem.
            return string.Format(
                "{0}@@{1}",
                particleSystem.particleCount.ToString(),
                particleSystem.isAlive.ToString()
            );
        }
    }

}
