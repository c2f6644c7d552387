/*
 * Collects every loaded AnimationClip, including assets outside the scene that
 * Resources.FindObjectsOfTypeAll returns. Each clip adds a per-frame row of its name, runtime
 * memory in kilobytes and instance ID. Frame rate and length are stored once for each distinct
 * name and size pair in the property table that KResource writes out.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KAnimationClip
    {
        public float frameRate;
        public float length;
    }

    public class AnimationClipHelper : KResource
    {
        public AnimationClipHelper() : base("AnimationClip") { }
        public override void Extract()
        {
            AnimationClip[] arr = (AnimationClip[])Resources.FindObjectsOfTypeAll(typeof(AnimationClip));
            foreach (AnimationClip o in arr)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                if (!HasExist(path, size))
                {
                    float frameRate = o.frameRate;
                    float length = o.length;
                    AddProperytTab(path, size, new KAnimationClip
                    {
                        frameRate = frameRate,
                        length = length
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KAnimationClip animationClip = (KAnimationClip)objectData;
            // Gives the extra columns of a property table row in field order, so a 30 fps clip of
            // 2.5 seconds yields "30@@2.5".
            return string.Format(
                "{0}@@{1}",
                animationClip.frameRate,
               animationClip.length
            );
        }
    }
}
