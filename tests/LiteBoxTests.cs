/*
 * Tests the LiteBox recording. Each test starts it through uBoxInterface, finds litebox.log in the
 * folder GetPath returns, and after StopRecord compares the whole log, line by line, with the
 * callbacks expected for each frame and level load. The helpers run in a fixed order: start, wait
 * for the log, then stop and read, so the log read already ends with StopMiniPref.
 */
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;
using Xunit;

namespace Braririx.test.autotest.Tests
{
    public class LiteBoxTests
    {
        /// <summary>
        /// Starts LiteBox with all four flags set and returns where its log will be. The file may
        /// not exist yet when this returns.
        /// </summary>
        static string StartLiteBox()
        {
            uBoxInterface.StartLiteBox("Game", "1.0", "player", true, true, true, true);
            return Path.Combine(uBox.Instance.GetPath(), "litebox.log");
        }

        // The first recording in a process loads the library on a worker thread.
        static void WaitForLog(string log)
        {
            // Polls every 10 ms for at most 500 tries, about five seconds. If the log never
            // appears it returns without failing, and the later File.ReadAllLines throws instead.
            for (int i = 0; i < 500 && !File.Exists(log); i++)
                Thread.Sleep(10);
        }

        static string[] StopAndReadLog(string log)
        {
            uBoxInterface.StopRecord();
            return File.ReadAllLines(log);
        }

        [Fact]
        public void NativeProfilerLogsEveryFrameAndLevelLoad()
        {
            using (Session session = new Session())
            {
                string log = StartLiteBox();
                WaitForLog(log);
                // Plays one frame before the load and one after, so the expected log numbers
                // frames 1 and 2 with the level-load line between them. The build index is read
                // after the load.
                session.Frames(1);
                SceneManager.LoadScene("Cave");
                session.Frames(1);
                string level = SceneManager.GetActiveScene().buildIndex.ToString();

                Assert.Equal(new string[] { "StartMiniPref mode 0xF80", "OnStart", "OnUpdate 1", "OnFrameEnd 1", "OnLevelWasLoaded " + level + " Cave", "OnUpdate 2", "OnFrameEnd 2", "StopMiniPref" }, StopAndReadLog(log));
                // The _base.info beside the log must set each of these five counters to 1.
                Assert.Contains("\"n_res_mgr\":1,\"n_stack\":1,\"n_mem\":1,\"n_basic\":1,\"n_wwise\":1", session.Read(Path.GetDirectoryName(log), "_base.info"));
            }
        }

        [Fact]
        public void SecondRecordingStartsAtOnceAndLogsAgain()
        {
            using (Session session = new Session())
            {
                string first = StartLiteBox();
                WaitForLog(first);
                StopAndReadLog(first);
                // The first recording must go idle, with uBox destroyed, before LiteBox is started
                // again.
                session.FramesUntilIdle();

                string second = StartLiteBox();
                // Unlike the first run, the log must exist as soon as StartLiteBox returns, with
                // no wait.
                Assert.True(File.Exists(second));
                session.Frames(2);

                // Frame numbers restart at 1, and there is no level-load line because no scene was
                // loaded.
                Assert.Equal(new string[] { "StartMiniPref mode 0xF80", "OnStart", "OnUpdate 1", "OnFrameEnd 1", "OnUpdate 2", "OnFrameEnd 2", "StopMiniPref" }, StopAndReadLog(second));
            }
        }
    }
}
