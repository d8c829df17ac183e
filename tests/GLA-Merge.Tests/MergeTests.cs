/*
 * Runs the merge end to end over GLA sets written to a fresh temp folder. WriteSet lays out a GLA
 * file with its animation.cfg and an optional animevents.cfg. MergeFromWindow merges the second
 * file into the first, writes the output and returns a status line. Load reads a result back so
 * its frames can be checked through the GLAFile's fields at +80 (frame count) and +276 (frames).
 */
using System;
using System.IO;
using Xunit;
using static Module1;

// The merge job as the window's button runs it, over GLA sets written here.
public unsafe class MergeTests
{
    static readonly string Root = Path.Combine(Path.GetTempPath(), "gla-merge-tests-" + Guid.NewGuid());

    // a GLA set in its own folder: a chain of `bones` bones, one frame per pose; bone b of pose p
    // is 14 (version 4: 24) bytes of p + b, or `bone` when given
    static string WriteSet(string folder, int version, int bones, int[] poses, string cfg, string events = null, byte[] bone = null)
    {
        string dir = Path.Combine(Root, folder);
        Directory.CreateDirectory(dir);
        MemoryStream file = new MemoryStream();
        BinaryWriter w = new BinaryWriter(file);
        // Each frame-bone slot holds a 3-byte pool index (4 in version 4), and each pool entry is
        // a 14-byte bone (24 in version 4).
        int indexSize = version == 4 ? 4 : 3, boneSize = version == 4 ? 24 : 14;
        // A 100-byte header comes first, then one 4-byte offset per bone, then the bones: 172
        // bytes each, plus 4 for the child that every bone but the last lists. Two bones give 100
        // + 352 + 4 = 456.
        int ofsFrames = 100 + bones * 176 + (bones - 1) * 4;
        // The indices are padded to a multiple of 4, since '+' binds before '&'. Example: 5 poses
        // of 2 bones at 3 bytes give 30, rounded up to 32.
        int ofsPool = ofsFrames + (poses.Length * bones * indexSize + 3 & ~3);
        w.Write(0x41474C32);
        w.Write(version);
        w.Write(new byte[64]);
        w.Write(1f);
        foreach (int field in new[] { poses.Length, ofsFrames, bones, ofsPool, 100, ofsPool + poses.Length * bones * boneSize })
        {
            w.Write(field);
        }
        for (int b = 0; b < bones; b++)
        {
            w.Write(bones * 4 + b * 176);
        }
        for (int b = 0; b < bones; b++)
        {
            w.Write(new byte[64]);
            w.Write(0);
            // Parent b − 1 makes bone 0 the root (−1) and chains each later bone to the one before
            // it.
            w.Write(b - 1);
            w.Write(new byte[96]);
            w.Write(b + 1 < bones ? 1 : 0);
            if (b + 1 < bones)
            {
                w.Write(b + 1);
            }
        }
        for (int i = 0; i < poses.Length * bones; i++)
        {
            // Writing index i gives every frame-bone slot its own pool entry, so the written file
            // shares no bones.
            w.Write(BitConverter.GetBytes(i), 0, indexSize);
        }
        file.SetLength(ofsPool);
        file.Position = ofsPool;
        foreach (int pose in poses)
        {
            for (int b = 0; b < bones; b++)
            {
                for (int k = 0; k < boneSize; k++)
                {
                    w.Write(bone != null ? bone[k] : (byte)(pose + b));
                }
            }
        }
        File.WriteAllBytes(Path.Combine(dir, "x.gla"), file.ToArray());
        File.WriteAllText(Path.Combine(dir, "animation.cfg"), cfg);
        if (events != null)
        {
            File.WriteAllText(Path.Combine(dir, "animevents.cfg"), events);
        }
        return Path.Combine(dir, "x.gla");
    }

    static Ghoul2.GLAFile* Load(string path)
    {
        Ghoul2.GLAFile* gla = NewGLAFile();
        using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
        {
            LoadGLAFile(gla, context.marshal_as(path));
        }
        return gla;
    }

    [Fact]
    public void MergeAppendsNewAnimationsWithTheirEvents()
    {
        // Config columns are name, first frame, frame count, then two more values with fps last.
        // b's STAND1 covers frames 1,2 just as a's does, so it is skipped as identical. NEW takes
        // b's frames 7,8,9. FAR asks for 9 frames starting at 3, but b has only 5, so it is out of
        // range.
        string a = WriteSet("a", 6, 2, new[] { 1, 2, 3, 4 }, "// a\nBOTH_STAND1\t0\t2\t-1\t20\nBOTH_RUN\t2\t2\t0\t-15 // backwards\n",
            "UPPEREVENTS\n{\nAEV_SOUND\tBOTH_RUN\t1\ta.wav\nAEV_SOUND\tBOTH_NEW\t5\told.wav\n}\nLOWEREVENTS\n{\nAEV_FOOTSTEP\tBOTH_NEW\t1\n}\n");
        string b = WriteSet("b", 6, 2, new[] { 1, 2, 7, 8, 9 }, "BOTH_STAND1\t0\t2\t-1\t20\nBOTH_NEW\t2\t3\t0\t20\nBOTH_FAR\t3\t9\t0\t20\n",
            "// b\nUPPEREVENTS\n{\nAEV_SOUND\tBOTH_NEW\t1\tb.wav\nAEV_SOUND\tBOTH_NEW\t2\tc.wav\n}\n");
        string output = Path.Combine(Root, "merged", "x.gla");
        Directory.CreateDirectory(Path.GetDirectoryName(output));

        Assert.Equal("Merged 1 animations; skipped 1 identical and 1 out of range.", MergeFromWindow(a, b, output));

        // NEW follows a's four frames, so it starts at 4. The // a line is dropped, and RUN's
        // trailing comment is kept after a tab.
        Assert.Equal("BOTH_STAND1\t0\t2\t-1\t20\nBOTH_RUN\t2\t2\t0\t-15\t// backwards\nBOTH_NEW\t4\t3\t0\t20\n", File.ReadAllText(Path.Combine(Root, "merged", "animation.cfg")));
        // b's upper events for NEW replace a's old.wav line, and a's RUN event stays. a's lower
        // NEW footstep also stays, since b has no lower section.
        Assert.Equal("UPPEREVENTS\n{\nAEV_SOUND\tBOTH_NEW\t1\tb.wav\nAEV_SOUND\tBOTH_NEW\t2\tc.wav\nAEV_SOUND\tBOTH_RUN\t1\ta.wav\n}\nLOWEREVENTS\n{\nAEV_FOOTSTEP\tBOTH_NEW\t1\n}\n",
            File.ReadAllText(Path.Combine(Root, "merged", "animevents.cfg")));
        Ghoul2.GLAFile* merged = Load(output);
        Assert.Equal(7, *(int*)((IntPtr)merged + 80));
        for (uint frame = 0u; frame < 7u; frame++)
        {
            byte* bones = (byte*)(*(int*)GetFrameAt((std.FrameVector*)((IntPtr)merged + 276), frame));
            // bones[0] is bone 0's first byte, the pose value. bones[27] is bone 1's last byte (14
            // + 13), which is one more.
            Assert.Equal(new[] { 1, 2, 3, 4, 7, 8, 9 }[frame], bones[0]);
            Assert.Equal(bones[0] + 1, bones[27]);
        }
        ReleaseGLAFile(merged);
    }

    [Fact]
    public void NothingIsWrittenFromFilesThatCannotBeMerged()
    {
        string cfg = "BOTH_A\t0\t1\t0\t20\n";
        string good = WriteSet("good", 6, 2, new[] { 1 }, cfg);
        // Refused in turn: a path with no file, a version 5 file, a set without animation.cfg, and
        // three bones against two.
        string[] inputs =
        {
            Path.Combine(Root, "missing", "x.gla"),
            WriteSet("version5", 5, 2, new[] { 1 }, cfg),
            WriteSet("nocfg", 6, 2, new[] { 1 }, cfg),
            WriteSet("threebones", 6, 3, new[] { 1 }, cfg),
        };
        File.Delete(Path.Combine(Root, "nocfg", "animation.cfg"));
        string[] messages = { "cannot read " + inputs[0], "not a GLA of version 6 or 4", "cannot read " + Path.Combine(Root, "nocfg", "animation.cfg"), "the skeletons differ (2 and 3 bones)" };
        for (int i = 0; i < inputs.Length; i++)
        {
            string output = Path.Combine(Root, "refused" + i, "x.gla");
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            string status = MergeFromWindow(good, inputs[i], output);
            Assert.StartsWith("Nothing written: ", status);
            Assert.Contains(messages[i], status);
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(output)));
        }
    }

    [Fact]
    public void SaveStoresEqualBonesOnceAndWritesTheConfigsAsRead()
    {
        string cfg = "BOTH_A\t0\t2\t0\t20\nBOTH_B\t2\t3\t-1\t-10\t// back\n";
        string events = "// kept\nUPPEREVENTS\n{\nAEV_SOUND\tBOTH_A\t1\ta.wav\n}\nLOWEREVENTS\n{\nAEV_FOOT\tBOTH_A\t0\nAEV_FOOT\tBOTH_B\t2\n}\n";
        // Poses 1,2,1,2,1 of two bones hold only three distinct bones (bytes of 1, 2 and 3), so
        // the saved pool has 3 entries.
        Ghoul2.GLAFile* gla = Load(WriteSet("pool", 6, 2, new[] { 1, 2, 1, 2, 1 }, cfg, events));
        string output = Path.Combine(Root, "pool-out", "x.gla");
        Directory.CreateDirectory(Path.GetDirectoryName(output));
        using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
        {
            SaveGLAFile(gla, context.marshal_as(output));
        }
        ReleaseGLAFile(gla);

        byte[] file = File.ReadAllBytes(output);
        int ofsFrames = BitConverter.ToInt32(file, 80), ofsPool = BitConverter.ToInt32(file, 88);
        Assert.Equal(3, (BitConverter.ToInt32(file, 96) - ofsPool) / 14);
        // Bytes 3 and 6 begin frame 0's bone 1 index and frame 1's bone 0 index. Both bones are
        // fourteen 2s, so they share one pool entry.
        Assert.Equal(file[ofsFrames + 3], file[ofsFrames + 6]);
        Assert.Equal(cfg, File.ReadAllText(Path.Combine(Root, "pool-out", "animation.cfg")));
        Assert.Equal(events, File.ReadAllText(Path.Combine(Root, "pool-out", "animevents.cfg")));
    }

    [Fact]
    public void Version4BonesBecomeTheCompressedQuatForm()
    {
        float angle = (float)(Math.PI / 6), cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
        float[] expected = { cos, -sin, 0f, 10f, sin, cos, 0f, -5f, 0f, 0f, 1f, 2.5f };
        byte[] bone = new byte[24];
        // The three translations (matrix entries 3, 7, 11) are stored first, followed by the nine
        // rotation entries.
        int[] order = { 3, 7, 11, 0, 1, 2, 4, 5, 6, 8, 9, 10 };
        for (int i = 0; i < 12; i++)
        {
            // Each value is stored as value × scale + 32768. Example: translation 10 at scale 64
            // becomes 33408.
            float scale = i < 3 ? 64f : 1f / 3.051944e-05f;
            BitConverter.GetBytes((ushort)Math.Round(expected[order[i]] * scale + 32768)).CopyTo(bone, i * 2);
        }
        Ghoul2.GLAFile* gla = Load(WriteSet("version4", 4, 1, new[] { 0 }, "BOTH_POSE\t0\t1\t0\t20\n", null, bone));
        mdxaBone_t matrix;
        // MC_UnCompressQuat rebuilds the 3×4 matrix from the loaded bone: a 30° turn about Z with
        // translation (10, −5, 2.5).
        MC_UnCompressQuat(&matrix, (byte*)(*(int*)GetFrameAt((std.FrameVector*)((IntPtr)gla + 276), 0u)));
        float* actual = (float*)&matrix;
        for (int i = 0; i < 12; i++)
        {
            Assert.InRange(actual[i], expected[i] - 0.001f, expected[i] + 0.001f);
        }
        ReleaseGLAFile(gla);
    }
}
