/*
 * Checks the merge's rules on GLAFiles assembled in memory. Build writes the bone count at +84,
 * appends one frame per pose with 14 bytes per bone, stores the frame count at +80 and hangs a new
 * AnimConfig at +292 filled with entries from NewEntry. NewEntry sets fps, first frame, last frame
 * and a zero at +28 to +40, and the trailing text at +44. Text wraps a managed string in a native
 * string. Each test calls one routine and reads its result or the structures' fields at fixed
 * offsets.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Module1;

// The rules the merge rests on, over GLAFiles built in the C runtime stand-in's heap.
public unsafe class RuleTests
{
    // frames of `bones` bones; bone b of pose p is 14 bytes of p + b; anims: name, first, last, fps
    internal static Ghoul2.GLAFile* Build(int bones, int[] poses, params object[] anims)
    {
        Ghoul2.GLAFile* c = NewGLAFile();
        *(int*)((IntPtr)c + 84) = bones;
        // One Frame_s serves every pose, and only its data pointer is set before each AppendFrame
        // call.
        Ghoul2.Frame_s* frame = (Ghoul2.Frame_s*)@new(12u);
        foreach (int pose in poses)
        {
            byte* data = (byte*)@new((uint)bones * 14u);
            for (int k = 0; k < bones * 14; k++)
            {
                // Bone b holds pose + b. Example: with pose 5, bytes 0–13 are 5 and bytes 14–27
                // are 6.
                data[k] = (byte)(pose + k / 14);
            }
            *(int*)frame = (int)data;
            AppendFrame(c, frame);
        }
        *(int*)((IntPtr)c + 80) = poses.Length;
        Ghoul2.AnimConfig* config = NewAnimConfig();
        *(int*)((IntPtr)c + 292) = (int)config;
        for (int i = 0; i < anims.Length; i += 4)
        {
            AnimEntry_s* entry = NewEntry((string)anims[i], (int)anims[i + 1], (int)anims[i + 2], (int)anims[i + 3], "");
            InsertStringElement(GetAnimNames(config), (std.basic_string*)entry);
            AddAnimEntry(config, entry);
        }
        return c;
    }

    internal static AnimEntry_s* NewEntry(string name, int first, int last, int fps, string rest)
    {
        AnimEntry_s* entry = NewAnimEntry();
        AssignManaged((std.basic_string*)entry, name);
        AssignManaged((std.basic_string*)((IntPtr)entry + 44), rest);
        int[] fields = { fps, first, last, 0 };
        for (int i = 0; i < 4; i++)
        {
            *(int*)((IntPtr)entry + 28 + i * 4) = fields[i];
        }
        return entry;
    }

    internal static std.basic_string* Text(string text)
    {
        std.basic_string* c = NewString();
        AssignManaged(c, text);
        return c;
    }

    [Fact]
    public void AnimationsMatchComparesTheFramesOfBothConfigs()
    {
        // gla's frames are 1,2,3,4,5,6,9 and other's are 9,1,2,3,7,8,3,2,1,4,5,7. SAME gives 1,2,3
        // in both. OTHER gives 4,5,6 against 7,8,3. LAST, added to gla only as an entry, gives
        // 4,5,6 against 4,5,7. REVERSED gives gla's 1,2,3 at negative fps against other's 3,2,1 at
        // positive fps, which matches. ONLYHERE has no entry in gla.
        Ghoul2.GLAFile* gla = Build(2, new[] { 1, 2, 3, 4, 5, 6, 9 }, "SAME", 0, 2, 20, "OTHER", 3, 5, 20, "REVERSED", 0, 2, -20);
        Ghoul2.GLAFile* other = Build(2, new[] { 9, 1, 2, 3, 7, 8, 3, 2, 1, 4, 5, 7 }, "SAME", 1, 3, 20, "OTHER", 4, 6, 20, "REVERSED", 6, 8, 20, "ONLYHERE", 1, 3, 20, "LAST", 9, 11, 20);
        AddAnimEntry(GetAnimConfig(gla), NewEntry("LAST", 3, 5, 20, ""));
        Assert.True(AnimationsMatch(gla, other, Text("SAME")));
        Assert.False(AnimationsMatch(gla, other, Text("OTHER")));
        Assert.False(AnimationsMatch(gla, other, Text("LAST")));
        Assert.True(AnimationsMatch(gla, other, Text("REVERSED")));
        Assert.False(AnimationsMatch(gla, other, Text("ONLYHERE")));
        ReleaseGLAFile(gla);
        ReleaseGLAFile(other);
    }

    [Fact]
    public void IsAnimInRangeWantsFirstAndLastInsideTheFrames()
    {
        // With three frames, 0..2 fits, a last frame of 3 is past the end, and a first frame after
        // the last is refused.
        Ghoul2.GLAFile* gla = Build(1, new[] { 1, 2, 3 }, "INSIDE", 0, 2, 20, "PAST", 1, 3, 20, "BACKWARDS", 2, 1, 20);
        Assert.True(IsAnimInRange(gla, Text("INSIDE")));
        Assert.False(IsAnimInRange(gla, Text("PAST")));
        Assert.False(IsAnimInRange(gla, Text("BACKWARDS")));
        ReleaseGLAFile(gla);
    }

    [Fact]
    public void AnimConfigFindsEveryEntryAddedInAnyOrder()
    {
        Ghoul2.GLAFile* gla = Build(1, new int[0]);
        Ghoul2.AnimConfig* config = GetAnimConfig(gla);
        // 7919 and 300 share no factor, so this is a permutation of 0..299. The first 50 are then
        // added again, and the count at +16 stays 300.
        int[] order = Enumerable.Range(0, 300).OrderBy(i => (i * 7919) % 300).ToArray();
        foreach (int i in order.Concat(order.Take(50)))
        {
            AddAnimEntry(config, NewEntry("BOTH_" + i, i, i + 1, 20, ""));
        }
        Assert.Equal(300, *(int*)((IntPtr)config + 16));
        for (int i = 0; i < 300; i++)
        {
            Assert.True(HasAnimEntry((int)config, Text("BOTH_" + i)));
            // +32 is the first frame, which NewEntry set to i.
            Assert.Equal(i, *(int*)((IntPtr)FindAnimEntry(config, Text("BOTH_" + i)) + 32));
        }
        Assert.False(HasAnimEntry((int)config, Text("BOTH_300")));
        ReleaseGLAFile(gla);
    }

    [Fact]
    public void InsertAtPositionMovesTheTailOfAFullVector()
    {
        Ghoul2.GLAFile* gla = Build(1, new[] { 10, 11, 12, 13 });
        std.FrameVector* frames = (std.FrameVector*)((IntPtr)gla + 276);
        // The vector is full, so inserting must grow it and move the tail.
        Assert.Equal(GetCapacity(frames), GetElementCount(frames));
        Ghoul2.Frame_s* frame = (Ghoul2.Frame_s*)@new(12u);
        *(int*)frame = (int)@new(14u);
        *(byte*)(*(int*)frame) = 99;
        std.FrameVector.iterator where, inserted;
        GetBeginIterator(frames, &where);
        OffsetFrameIterator(&where, 2);
        InsertAtPosition(frames, &inserted, *(std.FrameVector.const_iterator*)&where, frame);
        Assert.Equal(new byte[] { 10, 11, 99, 12, 13 }, Enumerable.Range(0, 5).Select(i => *(byte*)(*(int*)GetFrameAt(frames, (uint)i))));
        // The returned iterator points at the new element, index 2.
        Assert.Equal((int)GetFrameAt(frames, 2u), *(int*)&inserted);
        ReleaseGLAFile(gla);
    }

    [Fact]
    public void AnimationConfigIsWrittenInFileOrder()
    {
        Ghoul2.GLAFile* gla = Build(1, new[] { 1, 2, 3 }, "BOTH_WALK", 1, 2, -20, "BOTH_STAND", 0, 0, 20);
        AddAnimEntry(GetAnimConfig(gla), NewEntry("BOTH_STAND", 0, 0, 20, "// idle"));
        string path = Path.GetTempFileName();
        SaveAnimConfig(gla, Text(path));
        // Entries keep first and last frames, while the file gets first and last − first + 1: WALK
        // 1..2 is written "1 2" and STAND 0..0 is written "0 1". The second STAND replaced the
        // first in its place, bringing "// idle".
        Assert.Equal("BOTH_WALK\t1\t2\t0\t-20\nBOTH_STAND\t0\t1\t0\t20\t// idle\n", File.ReadAllText(path));
        ReleaseGLAFile(gla);
    }

    [Fact]
    public void EventsOfOneAnimationAreKeptTogether()
    {
        Ghoul2.AnimEvent* events = NewAnimEvent();
        std.StringVector* lines = (std.StringVector*)@new(16u);
        InitEmptyVector((std.FrameVector._Vector_val*)lines, null);
        // BOTH_B's line separates BOTH_A's two lines, and that line uses spaces rather than tabs.
        foreach (string line in new[] { "AEV_SOUND\tBOTH_A\t1\ta.wav", "AEV_SOUND  BOTH_B 2 b.wav", "AEV_EFFECT\t\tBOTH_A\t3" })
        {
            InsertStringElement(lines, Text(line));
        }
        FillAnimEvents(events, lines, (std.StringVector*)((IntPtr)events + 40));
        std.StringMap.iterator found;
        FindStringMapKey((std.StringMap._Tree*)((IntPtr)events + 8), &found, Text("BOTH_A"));
        // BOTH_A's lines come back in input order, joined by a newline, with their own spacing
        // kept. The int at +16 counts two names.
        Assert.Equal("AEV_SOUND\tBOTH_A\t1\ta.wav\nAEV_EFFECT\t\tBOTH_A\t3", ManagedText((std.basic_string*)(*(int*)&found + 40)));
        Assert.Equal(2, *(int*)((IntPtr)events + 16));
        Assert.Equal(0, *(int*)((IntPtr)events + 32));
    }

    [Fact]
    public void DisposingMarshaledTextTwiceFreesItOnce()
    {
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        context.marshal_as("abc");
        context.Dispose();
        context.Dispose();
        using (msclr.interop.marshal_context next = new msclr.interop.marshal_context())
        {
            // If "abc" were freed twice, its 16-byte block would sit twice on that size's free
            // list. "def" and "ghi", each needing 4 bytes rounded up to 16, would then get the
            // same address.
            Assert.NotEqual((IntPtr)next.marshal_as("def"), (IntPtr)next.marshal_as("ghi"));
        }
        char* text;
        msclr.interop.MarshaledString wide = new msclr.interop.MarshaledString(&text, "abc");
        wide.Dispose();
        // The second call finds the pointer zeroed and frees nothing.
        wide.Dispose();
    }
}
