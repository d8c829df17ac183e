using System;
using System.IO;
using Xunit;

public unsafe class MergeTests
{
    [Fact]
    public void Smoke()
    {
        string dir = Path.Combine(Path.GetTempPath(), "glamerge-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(dir, "a"));
        Directory.CreateDirectory(Path.Combine(dir, "b"));
        Directory.CreateDirectory(Path.Combine(dir, "out"));
        Gla.Write(Path.Combine(dir, "a", "a.gla"), 6, new[] { 1, 2, 3, 4 });
        File.WriteAllText(Path.Combine(dir, "a", "animation.cfg"), "// test\nBOTH_STAND1\t0\t2\t-1\t20\nBOTH_RUN\t2\t2\t0\t-15 // backwards\n");
        File.WriteAllText(Path.Combine(dir, "a", "animevents.cfg"), "// a\nUPPEREVENTS\n{\nAEV_SOUND\tBOTH_RUN\t1\tsound/a.wav\n}\nLOWEREVENTS\n{\n}\n");
        Gla.Write(Path.Combine(dir, "b", "b.gla"), 6, new[] { 1, 2, 7, 8, 9 });
        File.WriteAllText(Path.Combine(dir, "b", "animation.cfg"), "BOTH_STAND1\t0\t2\t-1\t20\nBOTH_NEW\t2\t3\t0\t20\nBOTH_FAR\t3\t9\t0\t20\n");
        File.WriteAllText(Path.Combine(dir, "b", "animevents.cfg"), "UPPEREVENTS\n{\nAEV_SOUND\tBOTH_NEW\t1\tsound/b.wav\nAEV_SOUND\tBOTH_NEW\t2\tsound/c.wav\n}\nLOWEREVENTS\n{\nAEV_FOOTSTEP\tBOTH_NEW\t0\n}\n");
        string status = Module1.MergeFromWindow(Path.Combine(dir, "a", "a.gla"), Path.Combine(dir, "b", "b.gla"), Path.Combine(dir, "out", "c.gla"));
        Console.WriteLine(status);
        Console.WriteLine(File.ReadAllText(Path.Combine(dir, "out", "animation.cfg")));
        Console.WriteLine(File.ReadAllText(Path.Combine(dir, "out", "animevents.cfg")));
        Assert.StartsWith("Merged 1", status);
    }
}

internal static class Gla
{
    // a version 6 (or 4) file of two bones, one frame per pose; bone b of pose p is 14 bytes of p + b
    public static void Write(string path, int version, int[] poses)
    {
        MemoryStream file = new MemoryStream();
        BinaryWriter w = new BinaryWriter(file);
        int bones = 2, skeleton = 8 + 176 + 172;
        int ofsFrames = 100 + skeleton, indexSize = version == 6 ? 3 : 4;
        int ofsPool = ofsFrames + (poses.Length * bones * indexSize + 3 & ~3);
        w.Write(0x41474C32); w.Write(version); w.Write(new byte[64]); w.Write(1f);
        w.Write(poses.Length); w.Write(ofsFrames); w.Write(bones); w.Write(ofsPool); w.Write(100); w.Write(0);
        w.Write(8); w.Write(8 + 176);
        for (int b = 0; b < bones; b++)
        {
            byte[] name = new byte[64];
            name[0] = (byte)('a' + b);
            w.Write(name); w.Write(0); w.Write(b - 1); w.Write(new byte[96]);
            w.Write(1 - b);
            if (b == 0) w.Write(1);
        }
        for (int i = 0; i < poses.Length * bones; i++)
            w.Write(BitConverter.GetBytes(i), 0, indexSize);
        file.SetLength(ofsPool);
        file.Position = ofsPool;
        foreach (int p in poses)
            for (int b = 0; b < bones; b++)
                for (int k = 0; k < (version == 6 ? 14 : 24); k++) w.Write((byte)(p + b));
        file.Position = 96;
        w.Write((int)file.Length);
        File.WriteAllBytes(path, file.ToArray());
    }
}
