/*
 * Tests the network and screen-capture recordings, whose output depends on the platform a Session
 * sets. Network rows are expected on the default Android platform and none on LinuxPlayer.
 * Captures are checked on Android and iPhone. Each test starts a recording, plays frames, stops,
 * and reads the files in the folder GetLastReportPath returns.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Braririx.test.autotest.Tests
{
    public class NetworkAndCaptureTests
    {
        [Fact]
        public void NetworkRecordsTrafficPerFrameAndTheGameMessages()
        {
            using (Session session = new Session())
            {
                uBoxInterface.StartNetWork("Game", "1.0");
                session.Frames(5);
                // Posts 200 KiB to the session's own server between the two five-frame runs so
                // that some frame rows show traffic. The post has a file_name and no status, so
                // the server only stores it as traffic/blob.
                new WebClient().UploadData(string.Format("http://127.0.0.1:{0}/upload?data_id=traffic&file_name=blob", session.Port), new byte[200 * 1024]);
                // The message is given the same size, 200 × 1024 = 204800, which ends its row in
                // NetworkDetail_1.
                uBoxInterface.SaveNetworkDetail("battle", "CmdMove", 200 * 1024);
                session.Frames(5);
                uBoxInterface.StopRecord();
                string report = uBoxInterface.GetLastReportPath();

                string[] rows = File.ReadAllLines(Path.Combine(report, "_androidperf.tab"));
                // Ten played frames give nine numbered rows, 0 through 8, after the values header,
                // numbered by the first @-separated field.
                Assert.Equal(new string[] { "values", "0", "1", "2", "3", "4", "5", "6", "7", "8" }, rows.Select(row => row.Split('@')[0]));
                // At least one data row must have both its third and fifth @-separated fields at
                // 200 or above.
                Assert.Contains(rows.Skip(1), row => float.Parse(row.Split('@')[2]) >= 200 && float.Parse(row.Split('@')[4]) >= 200);
                // The single SaveNetworkDetail call gives exactly one row: a leading 10, the
                // group, the name and the size, joined by @@.
                Assert.Equal(new string[] { "10@@battle@@CmdMove@@204800" }, File.ReadAllLines(Path.Combine(report, "NetworkDetail_1")));
                Assert.Contains("\"network\":1", session.Read(report, "_base.info"));
            }
        }

        [Fact]
        public void NetworkIsSkippedOffAndroid()
        {
            using (Session session = new Session("LinuxPlayer"))
            {
                uBoxInterface.StartNetWork("Game", "1.0");
                session.Frames(5);
                uBoxInterface.StopRecord();
                string report = uBoxInterface.GetLastReportPath();

                // Off Android no network table is written at all, and _base.info marks network as
                // 0.
                Assert.False(File.Exists(Path.Combine(report, "_androidperf.tab")));
                Assert.Contains("\"network\":0", session.Read(report, "_base.info"));
            }
        }

        /// <summary>
        /// Each platform case pairs with the imei entry that _base.info must contain for it.
        /// </summary>
        [Theory]
        [InlineData("Android", "imei:860000000000001")]
        [InlineData("IPhonePlayer", "imei:Imei")]
        public void CaptureSavesTheScreenEveryThirtyFrames(string platform, string imei)
        {
            using (Session session = new Session(platform))
            {
                uBoxInterface.StartCapture("Game", "1.0");
                // With 65 frames played, captures are expected at frames 30 and 60 only, each
                // named after its frame.
                session.Frames(65);
                uBoxInterface.StopRecord();
                string report = uBoxInterface.GetLastReportPath();

                Assert.Equal(new string[] { "30.jpg", "60.jpg" }, Directory.GetFiles(report, "*.jpg").Select(Path.GetFileName).OrderBy(name => name));
                using (Image picture = Image.FromFile(Path.Combine(report, "60.jpg")))
                {
                    // The saved picture must be 1280 by 720 pixels and stored as JPEG.
                    Assert.Equal(new Size(1280, 720), picture.Size);
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, picture.RawFormat);
                }
                Assert.Contains(imei, session.Read(report, "_base.info"));
            }
        }
    }
}
