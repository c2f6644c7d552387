// The game's part: points uBox at the report server, starts one job, plays a few hundred frames
// (loading a second scene, sending messages, adding events), then uploads the report.
// Usage: Example <profiler|capture|network|resource|litebox> <port>
using System;
using System.Net;
using System.Threading;
using Braririx.test.autotest;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Example
{
    public static void Main(string[] args)
    {
        // Both arguments are required: a missing one throws IndexOutOfRangeException, and a port
        // that is not an integer throws FormatException.
        string mode = args[0];
        int port = int.Parse(args[1]);
        Console.WriteLine("uBox SDK " + uBoxInterface.GetVersion());
        // Assets are built before the analyzer starts; LateTexture at frame 200 is the one made
        // after it.
        if (mode == "resource")
            MakeScene();
        uBoxInterface.SetUploadIP("127.0.0.1", port);
        // An unrecognised mode starts no job, but the frames, messages and upload calls below
        // still run.
        if (mode == "profiler")
            uBoxInterface.StartProfiler("ExampleGame", "1.0", "player1");
        else if (mode == "capture")
            uBoxInterface.StartCapture("ExampleGame", "1.0", "player1");
        else if (mode == "network")
            uBoxInterface.StartNetWork("ExampleGame", "1.0", "player1");
        else if (mode == "resource")
            uBoxInterface.StartResAnalyzer("ExampleGame", "1.0", "player1");
        else if (mode == "litebox")
            uBoxInterface.StartLiteBox("ExampleGame", "1.0", "player1", true, true, true, true);
        for (int frame = 1; frame <= 400; frame++)
        {
            if (frame == 150)
            {
                // At frame 150 every live MonoBehaviour gets OnLevelWasLoaded at once; Level2 is
                // given build index 1, after Main.
                SceneManager.LoadScene("Level2");
                uBoxInterface.AddEvent("entered Level2");
            }
            // Frames 100, 200, 300 and 400 send four messages: CmdMove100 with 204800 bytes, up to
            // CmdMove400 with 819200.
            if (frame % 100 == 0)
                SendMessage(port, "battle", "CmdMove" + frame, 2048 * frame);
            if (frame == 200 && mode == "resource")
                new Texture2D(128, 128, TextureFormat.RGBA32, false).name = "LateTexture";
            PlayFrame();
        }
        uBoxInterface.AddEvent("game over");
        uBoxInterface.StopRecordAndUpload();
        // After the upload call, frames keep running until no MonoBehaviour is left; a behaviour
        // leaves the list only once it has been destroyed at the end of a frame.
        while (UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Length > 0)
            PlayFrame();
    }

    static void PlayFrame()
    {
        Player.RunFrame();
        // The sleep paces frames at about 60 a second of real time, while game time still advances
        // 1/30 s per frame.
        Thread.Sleep(16);
    }

    // The game's own message to its server, over this machine's network.
    static void SendMessage(int port, string tag, string cmd, int size)
    {
        // A failed send, such as no server listening on the port, is swallowed so the game
        // continues, and the message is recorded below either way.
        try
        {
            new WebClient().UploadData(string.Format("http://127.0.0.1:{0}/game", port), new byte[size]);
        }
        catch (WebException)
        {
        }
        uBoxInterface.SaveNetworkDetail(tag, cmd, size);
    }

    static void MakeScene()
    {
        Texture2D heroTexture = new Texture2D(256, 256, TextureFormat.RGBA32, true);
        heroTexture.name = "HeroDiffuse";
        new Texture2D(512, 256, TextureFormat.RGB24, false).name = "UIAtlas";
        new RenderTexture(256, 256, 16).name = "MiniMap";
        Mesh heroMesh = new Mesh();
        heroMesh.name = "HeroMesh";
        heroMesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };
        heroMesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
        heroMesh.normals = new Vector3[4];
        heroMesh.tangents = new Vector4[4];
        heroMesh.colors32 = new Color32[4];
        Material heroMaterial = new Material(Shader.Find("Standard"));
        heroMaterial.name = "HeroMaterial";
        heroMaterial.mainTexture = heroTexture;
        new Material(Shader.Find("UI/Default")).name = "UIMaterial";
        // These are 0.5 s of mono and 10 s of stereo sound, at 44100 samples a second.
        AudioClip.Create("Footstep", 22050, 1, 44100, false);
        AudioClip.Create("Music", 441000, 2, 44100, true);
        AnimationClip run = new AnimationClip();
        run.name = "Run";
        run.frameRate = 30;
        run.length = 1.5f;
        new Font("Arial");
        GameObject hero = new GameObject("Hero");
        hero.AddComponent<SkinnedMeshRenderer>().sharedMesh = heroMesh;
        Animator animator = hero.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController();
        animator.runtimeAnimatorController.name = "HeroController";
        animator.applyRootMotion = true;
        new GameObject("Ground").AddComponent<MeshCollider>();
        new GameObject("Sparks").AddComponent<ParticleSystem>().Emit(50);
    }
}
