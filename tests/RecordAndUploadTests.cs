/*
 * Tests how profiler recordings are written, uploaded to the Session's local server and cleaned
 * up. A test that uploads calls SetUploadIP before it stops or uploads. It then waits in
 * UploadedReport until uBox has gone idle and the server has seen status=1, and reads the stored
 * copy under the server folder. The other tests check that a failed upload keeps the local folder,
 * that GetLastReportPath picks the newest report, that events carry their frame number, and that a
 * second start during a recording is ignored.
 */
using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

namespace Braririx.test.autotest.Tests
{
    public class RecordAndUploadTests
    {
        [Fact]
        public void ProfilerRecordIsUploadedAndRemoved()
        {
            using (Session session = new Session())
            {
                uBoxInterface.SetUploadIP("127.0.0.1", session.Port);
                uBoxInterface.StartProfiler("Game", "1.0");
                // Read right after the start, before StopRecordAndUpload removes the folder, so
                // the last assert can check that it is gone.
                string local = uBox.Instance.GetPath();
                string first = SceneManager.GetActiveScene().name;
                session.Frames(100);
                SceneManager.LoadScene("Arena");
                session.Frames(200);
                uBoxInterface.StopRecordAndUpload();
                string report = session.UploadedReport();

                // P1.raw must hold 280 records of 8 bytes and P2.raw 20. Together that is 300,
                // matching the 100 + 200 frames played.
                Assert.Equal(280 * 8, new FileInfo(Path.Combine(report, "P1.raw")).Length);
                Assert.Equal(20 * 8, new FileInfo(Path.Combine(report, "P2.raw")).Length);
                string baseInfo = session.Read(report, "_base.info");
                Assert.Contains("record_type:{\"profiler\":1,\"capture\":0", baseInfo);
                Assert.Contains("sdk_version:2.4", baseInfo);
                // Each scene is listed with the frame it began at in brackets: 1 for the first
                // scene, and 101 for Arena, loaded after 100 frames.
                Assert.Contains("scene_list:" + first + "[1] Arena[101]", baseInfo);
                Assert.False(Directory.Exists(local));
            }
        }

        [Fact]
        public void StoppedReportIsUploadedLater()
        {
            using (Session session = new Session())
            {
                uBoxInterface.StartProfiler("Game", "1.0");
                session.Frames(10);
                uBoxInterface.StopRecord();
                // Waits until uBox is idle so the report is finished before its folder is moved.
                session.FramesUntilIdle();
                string recorded = uBoxInterface.GetLastReportPath();
                Assert.True(File.Exists(Path.Combine(recorded, "P1.raw")));
                // Spaces, &, + and = all have meaning in a query string. This name checks that the
                // folder name reaches the server intact as data_id.
                string local = Path.Combine(session.Folder, "Arena & Boss+1=2");
                Directory.Move(recorded, local);

                uBoxInterface.SetUploadIP("127.0.0.1", session.Port);
                uBoxInterface.UploadReport(local);
                string report = session.UploadedReport();

                // The server stores the report under the moved folder's name.
                Assert.Equal(Path.GetFileName(local), Path.GetFileName(report));
                // The _base.info inside still holds the original data_id, the name of the recorded
                // folder.
                Assert.Contains("data_id:" + Path.GetFileName(recorded), session.Read(report, "_base.info"));
                // A successful UploadReport removes the local folder.
                Assert.False(Directory.Exists(local));
            }
        }

        [Fact]
        public void UploadAddressIsKeptWhileUBoxIsIdle()
        {
            using (Session session = new Session())
            {
                uBoxInterface.SetUploadIP("127.0.0.1", session.Port);
                // uBox goes idle between SetUploadIP and the start. The upload must still reach
                // this session's port.
                session.FramesUntilIdle();
                uBoxInterface.StartProfiler("Game", "1.0");
                session.Frames(10);
                uBoxInterface.StopRecordAndUpload();

                Assert.True(File.Exists(Path.Combine(session.UploadedReport(), "P1.raw")));
            }
        }

        [Fact]
        public void FailedUploadEndsAndKeepsTheReport()
        {
            using (Session session = new Session())
            {
                // FreePort returns a port nothing listens on, so the connection is refused.
                uBoxInterface.SetUploadIP("127.0.0.1", Session.FreePort());
                uBoxInterface.StartProfiler("Game", "1.0");
                string local = uBox.Instance.GetPath();
                session.Frames(10);
                // Standard error is redirected only around the stop and the wait for idle, and
                // restored before the asserts read it.
                TextWriter stderr = Console.Error;
                StringWriter errors = new StringWriter();
                Console.SetError(errors);
                uBoxInterface.StopRecordAndUpload();
                session.FramesUntilIdle();
                Console.SetError(stderr);

                Assert.True(File.Exists(Path.Combine(local, "_base.info")));
                // The report whose upload failed stays the last report.
                Assert.Equal(local, uBoxInterface.GetLastReportPath());
                Assert.Contains("refused", errors.ToString());
            }
        }

        [Fact]
        public void UploadOfRecordWithoutItsDataDeletesIt()
        {
            using (Session session = new Session())
            {
                uBoxInterface.SetUploadIP("127.0.0.1", session.Port);
                uBoxInterface.StartProfiler("Game", "1.0");
                string local = uBox.Instance.GetPath();
                // Stopped before any frame is played. The local folder must be deleted and nothing
                // stored: the server folder is only created when a file is posted.
                uBoxInterface.StopRecordAndUpload();
                session.FramesUntilIdle();

                Assert.False(Directory.Exists(local));
                Assert.False(Directory.Exists(Path.Combine(session.Folder, "server")));
            }
        }

        [Fact]
        public void LastReportIsTheLatestOfSeveral()
        {
            using (Session session = new Session())
            {
                uBoxInterface.StartProfiler("Game", "1.0");
                string latest = uBox.Instance.GetPath();
                session.Frames(5);
                uBoxInterface.StopRecord();
                for (int i = 0; i < 4; i++)
                {
                    // Adds four extra reports beside the real one, each with a _base.info dated
                    // back: i = 0 gives one day ago, i = 3 gives four.
                    string older = Path.Combine(uBox.Instance.GetRecordRootPath(), "older" + i);
                    Directory.CreateDirectory(older);
                    File.WriteAllText(Path.Combine(older, "_base.info"), "data_id:older");
                    File.SetLastWriteTime(Path.Combine(older, "_base.info"), DateTime.Now.AddDays(-1 - i));
                }

                // The freshly recorded report must still be chosen over all four.
                Assert.Equal(latest, uBoxInterface.GetLastReportPath());
            }
        }

        [Fact]
        public void EventsAreSavedWithTheirFrame()
        {
            using (Session session = new Session())
            {
                uBoxInterface.StartProfiler("Game", "1.0");
                session.Frames(5);
                // AddEvent returns true while a recording runs.
                Assert.True(uBoxInterface.AddEvent("boss appears"));
                session.Frames(3);
                uBoxInterface.AddEvent("boss defeated");
                uBoxInterface.StopRecord();

                string events = session.Read(uBoxInterface.GetLastReportPath(), "event.info");
                // Each row holds the frame count at the call and the text: 5 after five frames, 8
                // after three more. Carriage returns are stripped so the comparison holds with
                // either line ending.
                Assert.Equal("values\n5@@boss appears\n8@@boss defeated\n", events.Replace("\r", ""));
            }
        }

        [Fact]
        public void UploadOfMissingFolderDoesNothing()
        {
            using (Session session = new Session())
            {
                uBoxInterface.SetUploadIP("127.0.0.1", session.Port);
                // A folder that does not exist is not uploaded, so the server never creates its
                // folder.
                uBoxInterface.UploadReport(Path.Combine(session.Folder, "missing"));
                session.FramesUntilIdle();

                Assert.False(Directory.Exists(Path.Combine(session.Folder, "server")));
            }
        }

        [Fact]
        public void StartWhileRecordingIsIgnored()
        {
            using (Session session = new Session())
            {
                uBoxInterface.StartProfiler("First", "1.0");
                string first = uBox.Instance.GetPath();
                session.Frames(5);
                // A start while the first recording runs must open no new report and leave game_id
                // as First.
                uBoxInterface.StartProfiler("Second", "2.0");
                session.Frames(5);
                uBoxInterface.StopRecord();

                Assert.Equal(first, uBoxInterface.GetLastReportPath());
                Assert.Contains("game_id:First", session.Read(first, "_base.info"));
            }
        }
    }
}
