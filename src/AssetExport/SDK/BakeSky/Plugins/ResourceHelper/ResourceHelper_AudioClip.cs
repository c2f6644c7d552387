/*
 * Gathers every loaded AudioClip and adds a per-frame row of name, size in kilobytes and instance
 * ID for each. For each new name and size pair it stores length, channel count, frequency and
 * sample count in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KAudioClip
    {
        public float length ;
        public int channels;
        public int frequency ;
        public int samples ;
    }

    public class AudioClipHelper : KResource
    {
        public AudioClipHelper() : base("AudioClip") { }
        public override void Extract()
        {
            AudioClip[] arr = (AudioClip[])Resources.FindObjectsOfTypeAll(typeof(AudioClip));
            foreach (AudioClip o in arr)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                string path = o.name;
                int id = o.GetInstanceID();
                // Only the first clip with a given name and size has its properties read. Later
                // duplicates still add a row through AddResourceRealData below.
                if (!HasExist(path, size))
                {
                    float length = o.length;
                    int channels = o.channels;
                    int frequency = o.frequency;
                    int samples = o.samples;
                    AddProperytTab(path, size, new KAudioClip
                    {
                        length = length,
                        channels = channels,
                        frequency = frequency,
                        samples = samples
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KAudioClip audioClip = (KAudioClip)objectData;
            // Columns follow field order, e.g. "1.5@@2@@44100@@66150".
            return string.Format(
                "{0}@@{1}@@{2}@@{3}",
                audioClip.length,
                audioClip.channels,
                audioClip.frequency,
                audioClip.samples
            );
        }
    }
}
