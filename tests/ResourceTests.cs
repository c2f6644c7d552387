/*
 * Tests the resource analyzer. Texture builds named RGBA32 textures without mipmaps. Lines reads a
 * report file as lines, with carriage returns and the closing newline dropped. The tests compare
 * two kinds of file: table files, with one row per distinct name and size, and numbered snapshot
 * files, which list each live object at each snapshot frame, starting a new file when one grows
 * too long.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Braririx.test.autotest.Tests
{
    public class ResourceTests
    {
        static Texture2D Texture(string name, int size)
        {
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.name = name;
            return texture;
        }

        static string[] Lines(string report, string file)
        {
            // TrimEnd drops the final newline so Split gives no empty last element.
            return File.ReadAllText(Path.Combine(report, file)).Replace("\r", "").TrimEnd('\n').Split('\n');
        }

        [Fact]
        public void SnapshotsListEveryObjectAndTableKeepsOneRowPerNameAndSize()
        {
            using (Session session = new Session())
            {
                // Two textures share a name but differ in size, so the table needs a row for each.
                // Sizes are in KiB: 32 × 32 × 4 bytes = 4 and 64 × 64 × 4 = 16.
                Texture2D small = Texture("Stone", 32);
                Texture2D large = Texture("Stone", 64);
                GameObject sparks = new GameObject("Sparks");
                sparks.AddComponent<ParticleSystem>().Emit(10);
                SkinnedMeshRenderer hero = new GameObject("Hero").AddComponent<SkinnedMeshRenderer>();
                hero.sharedMesh = new Mesh();
                hero.sharedMesh.vertices = new Vector3[4];
                uBoxInterface.StartResAnalyzer("Game", "1.0");
                session.Frames(20);
                // Created after 20 frames, so of the snapshots at frames 0, 14 and 29 only the
                // last lists Grass.
                Texture2D late = Texture("Grass", 32);
                session.Frames(20);
                uBoxInterface.StopRecord();
                string report = uBoxInterface.GetLastReportPath();
                // The report files are read only after uBox has gone idle.
                session.FramesUntilIdle();

                Assert.Equal(new string[] { "values", "Stone@@4@@32@@32@@RGBA32@@1@@1@@Bilinear", "Grass@@4@@32@@32@@RGBA32@@1@@1@@Bilinear", "Stone@@16@@64@@64@@RGBA32@@1@@1@@Bilinear" }, Lines(report, "Texture2DTable"));
                Assert.Equal(new string[] { "values", "0@@Stone@@4@@" + small.GetInstanceID(), "0@@Stone@@16@@" + large.GetInstanceID(), "14@@Stone@@4@@" + small.GetInstanceID(), "14@@Stone@@16@@" + large.GetInstanceID(), "29@@Stone@@4@@" + small.GetInstanceID(), "29@@Stone@@16@@" + large.GetInstanceID(), "29@@Grass@@4@@" + late.GetInstanceID() }, Lines(report, "Texture2D_1"));
                Assert.Equal(new string[] { "values", "Sparks@@0.5507813@@10@@True" }, Lines(report, "ParticleSystemTable"));
                // Only the end of the first data row is fixed: the renderer's instance id, then
                // the 4 vertices of its mesh.
                Assert.EndsWith("@@" + hero.GetInstanceID() + "@@4", Lines(report, "SkinnedMeshes_1")[1]);
            }
        }

        [Fact]
        public void DataGoesOnInANewFileAfterTenThousandRows()
        {
            using (Session session = new Session())
            {
                List<Texture2D> textures = new List<Texture2D>();
                // With 10001 textures, Texture2D_1 holds the header plus 10000 rows. Icon10000
                // goes on alone in Texture2D_2 under its own header, at 4 × 4 × 4 = 64 bytes, or
                // 0.0625 KiB.
                for (int i = 0; i < 10001; i++)
                    textures.Add(Texture("Icon" + i, 4));
                uBoxInterface.StartResAnalyzer("Game", "1.0");
                // Stopped at once, so only the snapshot at frame 0 is taken.
                uBoxInterface.StopRecord();
                string report = uBoxInterface.GetLastReportPath();

                Assert.Equal(10001, Lines(report, "Texture2D_1").Length);
                Assert.Equal(new string[] { "values", "0@@Icon10000@@0.0625@@" + textures[10000].GetInstanceID() }, Lines(report, "Texture2D_2"));
            }
        }
    }
}
