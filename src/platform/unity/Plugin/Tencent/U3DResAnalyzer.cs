/*
 * Periodically samples a fixed set of resource helpers and writes their queued results on a
 * background thread. StartRecord registers the helpers, then starts both the writer thread and the
 * Record coroutine, which calls Extract on every helper each RecInterval seconds. The writer pops
 * at most one queued table per helper on each pass and saves it, locking each helper's allDataTab
 * while it does. StopRecord stops sampling, saves every helper, and waits for the writer to drain
 * its queues before destroying the object.
 */
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;
using System.Linq;

using Braririx.test.autotest.Plugins;

namespace Braririx.test.autotest
{
public class U3DResAnalyzer : MonoBehaviour
{
    /// <summary>
    /// Seconds between sampling passes of the Record coroutine.
    /// </summary>
    public float RecInterval = 0.5f;
    private List<KResource> resourceList = new List<KResource>();
    string m_RecordRootPath = "";

    bool bIsRecording;
    private static U3DResAnalyzer s_instance = null;
    private Thread writeTr = null;
    /// <summary>
    /// Lazily creates a GameObject that survives scene loads. After StopRecord destroys it, Unity's
    /// overloaded null check makes the next access create a fresh instance with an empty helper
    /// list.
    /// </summary>
    public static U3DResAnalyzer Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("U3DResAnalyzer").AddComponent<U3DResAnalyzer>();
                DontDestroyOnLoad(s_instance);
            }
            return s_instance;
        }
    }

    public void StartRecord(string path)
    {
        // Ignoring repeat calls keeps helpers from being registered twice while a recording is
        // running.
        if (bIsRecording)    return;

        resourceList.Add(new Texture2DHelper());
        resourceList.Add(new AnimationClipHelper());
        resourceList.Add(new AudioClipHelper());
        resourceList.Add(new GameObjectTagHelper());
        resourceList.Add(new MaterialHelper());
        resourceList.Add(new MeshHelper());
        resourceList.Add(new SkinnedMeshesHelper());
        resourceList.Add(new RenderTextureHelper());
        resourceList.Add(new ShaderHelper());
        resourceList.Add(new FontHelper());
        resourceList.Add(new AnimatorHelper());
        resourceList.Add(new MeshColliderHelper());
        resourceList.Add(new ParticleSystemHelper());

        bIsRecording = true;
        m_RecordRootPath = path;

        writeTr = new Thread(WriteResult);
        writeTr.Start();

        StartCoroutine("Record");
    }

    void WriteResult()
    {
        while (true)
        {
            // The flag is read before draining, so the pass that sees recording stopped still
            // empties the queues before the loop may exit.
            bool bRecording = bIsRecording;
            bool bAllCompleted = true;
            foreach(KResource res in resourceList)
            {
                lock (res.allDataTab)
                {
                    if (res.allDataTab.Count > 0)
                    {
                        res.SaveRealDataTable(res.allDataTab[0]);
                        res.allDataTab.RemoveAt(0);
                    }
                }
                // Any helper with entries still queued keeps the loop alive for another pass, 5 ms
                // later.
                if (bAllCompleted && res.allDataTab.Count > 0) bAllCompleted = false;
            }

            if (bAllCompleted && !bRecording)
            {
                break;
            }
            Thread.Sleep(5);
        }
    }

    public void StopRecord()
    {
        if (!bIsRecording)    return;

        // The coroutine was started by name, so it must be stopped by the same string.
        StopCoroutine("Record");

        foreach(KResource res in resourceList)
        {
            res.Save();
        }

        // Cleared only after every Save call, so tables they queue are still drained before the
        // writer exits.
        bIsRecording = false;

        // Blocks the main thread until the writer has flushed every queue.
        writeTr.Join();
        writeTr = null;

        Destroy(gameObject);
    }

    public IEnumerator Record()
    {
        while (true)
        {
            GetOneAnalyzer();
            yield return new WaitForSeconds(RecInterval);
        }
    }


    public void GetOneAnalyzer()
    {
        foreach (KResource res in resourceList)
        {
            res.Extract();
        }
    }



}

}
