/*
 * MergeFromWindow hands three paths to MergeGLAFiles. That method loads two zero-filled 300-byte
 * GLAFile blocks with LoadGLAFile and stops if their bone counts differ; otherwise it appends the
 * second file's animations to the first with MergeAnimations and writes the first with
 * SaveGLAFile. Each GLAFile keeps its state in native memory at fixed offsets that the loader,
 * merger, saver and ReleaseGLAFile all share: frame count +80, bone count +84, root bone +88,
 * frame vector +276, config +292, events +296. Each frame is a separate heap buffer of 14 bytes
 * per bone, owned by the file whose vector holds it. Read and write failures are raised as
 * IOException and turned into the returned message, and both blocks are released on every path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

// GLA-Merge's own work: load a Ghoul2 animation file (.gla) with its animation.cfg and
// animevents.cfg, merge the animations of one into another, save the result as version 6.
internal partial class Module1
{
    // config and event files keep their bytes as they are
    internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

    // the two frames (addresses of Frame_s) hold the same bones
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool FramesMatch(Ghoul2.GLAFile* c, int otherFrame, int otherNumBones, int frame, int numBones)
    {
        // Bone counts are compared first, so CompareBuffers only runs over equal lengths. Each int
        // argument is a Frame_s address whose first word is its bone buffer; 53 bones means 53 *
        // 14 = 742 bytes compared.
        return otherNumBones == numBones && CompareBuffers((sbyte*)(*(int*)otherFrame), (sbyte*)(*(int*)frame), (uint)numBones * 14u) == 0;
    }

    // the config holds that animation
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasAnimEntry(int animConfig, std.basic_string* name)
    {
        // The tree at config+8 gives the first node whose key is not less than name.
        std.AnimEntryMap._Node* node = FindLowerBoundString((std.AnimEntryMap._Tree*)((IntPtr)animConfig + 8), name);
        // Getting the head node at config+12 means every key is smaller. Otherwise the node
        // matches only if name is also not less than its key, that is, when the two are equal.
        return (int)node != *(int*)((IntPtr)animConfig + 12) && !IsLessString(null, name, GetNodeKey(node));
    }

    // writes animation.cfg: name, first frame, frame count, loop frames, fps and the rest, in file order
    internal unsafe static void WriteAnimConfig(uint animConfig, std.basic_string* fname)
    {
        // Mode "w" truncates the file, and OpenFileBuf throws IOException when it cannot open it.
        std.basic_filebuf* file = OpenFileBuf(GetStringData(fname), "w");
        std.StringVector* names = GetAnimNames((Ghoul2.AnimConfig*)animConfig);
        // Entries are written in the order of the names vector, not in the map's order.
        for (int name = *(int*)names; name != *(int*)((IntPtr)names + 4); name += 28)
        {
            AnimEntry_s* entry = FindAnimEntry((Ghoul2.AnimConfig*)animConfig, (std.basic_string*)name);
            int first = *(int*)((IntPtr)entry + 32);
            string rest = ManagedText((std.basic_string*)((IntPtr)entry + 44));
            // The count is rebuilt from the inclusive range: first 100 and last 149 write 50. The
            // fps at +28 comes after the loop value, and the tab before the kept comment is
            // written only when that comment is not empty.
            WriteText(file, ManagedText((std.basic_string*)entry) + "\t" + first + "\t" + (*(int*)((IntPtr)entry + 36) - first + 1) + "\t" + *(int*)((IntPtr)entry + 40) + "\t" + *(int*)((IntPtr)entry + 28) + (rest.Length == 0 ? "" : "\t" + rest) + "\n");
        }
        CloseFileBuf(file);
    }

    // fills a section's map: each line under its animation, the event's second field; one animation's lines joined by '\n'
    internal unsafe static void FillEventMap(Ghoul2.AnimEvent* c, std.StringMap* events, std.StringVector* lines)
    {
        // One key string is reused for every line and deleted at the end.
        std.basic_string* key = NewString();
        for (int line = *(int*)lines; line != *(int*)((IntPtr)lines + 4); line += 28)
        {
            sbyte* text = GetStringData((std.basic_string*)line);
            uint size = *(uint*)((IntPtr)line + 16);
            uint start = 0u;
            // Skips the first field. A line that starts with a space or tab skips nothing here, so
            // its first field becomes the key instead.
            for (; start < size && text[start] != 32 && text[start] != 9; start++)
            {
            }
            for (; start < size && (text[start] == 32 || text[start] == 9); start++)
            {
            }
            uint end = start;
            // The key ends at the next space, tab or line end, so "0 ATTACK 5" gives "ATTACK". A
            // line with only one field gives an empty key.
            for (; end < size && text[end] != 32 && text[end] != 9; end++)
            {
            }
            CopyCString(key, text + start, end - start);
            std.StringMap.iterator found;
            FindStringMapKey((std.StringMap._Tree*)events, &found, key);
            // An iterator equal to the head at events+4 means the key is absent.
            if (*(int*)&found == *(int*)((IntPtr)events + 4))
            {
                // The 56-byte pair is built from the key and the whole line, inserted, then
                // released and freed here.
                std.StringPair* pair = (std.StringPair*)@new(56u);
                InitStringPair(pair, key, (std.basic_string*)line);
                std.StringMap._Pairib inserted;
                InsertStringPair((std.StringMap._Tree*)events, &inserted, pair);
                ReleaseStringPair(pair);
                delete(pair);
            }
            else
            {
                // A later line with the same key is joined to the stored value at node+40, after a
                // '\n'.
                sbyte newline = 10;
                std.basic_string* value = (std.basic_string*)(*(int*)&found + 40);
                AppendString(value, &newline, 1u);
                AppendString(value, text, size);
            }
        }
        DeleteString(key);
    }

    // the window's Merge button: the three paths as const char*, then load, merge and save
    internal unsafe static string MergeFromWindow(string basePath, string mergePath, string outputPath)
    {
        // The char buffers made by marshal_as belong to context and stay valid only until the
        // using block ends, which is after MergeGLAFiles returns.
        using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
        {
            return MergeGLAFiles(context.marshal_as(basePath), context.marshal_as(mergePath), context.marshal_as(outputPath));
        }
    }

    internal unsafe static string MergeGLAFiles(sbyte* basePath, sbyte* mergePath, sbyte* outputPath)
    {
        // Both blocks start zeroed, so ReleaseGLAFile in finally can run even when a load throws
        // partway through.
        Ghoul2.GLAFile* gla = NewGLAFile();
        Ghoul2.GLAFile* other = NewGLAFile();
        try
        {
            LoadGLAFile(gla, basePath);
            LoadGLAFile(other, mergePath);
            // The bone counts at +84 must agree, because merged frames are copied with the base
            // file's bones-per-frame size.
            if (*(int*)((IntPtr)gla + 84) != *(int*)((IntPtr)other + 84))
            {
                return "Nothing written: the skeletons differ (" + *(int*)((IntPtr)gla + 84) + " and " + *(int*)((IntPtr)other + 84) + " bones).";
            }
            // Output is written only after the merge. An IOException from loading or saving
            // returns its message instead; other exceptions pass on after finally runs.
            int[] counts = MergeAnimations(gla, other);
            SaveGLAFile(gla, outputPath);
            return "Merged " + counts[0] + " animations; skipped " + counts[1] + " identical and " + counts[2] + " out of range.";
        }
        catch (IOException e)
        {
            return "Nothing written: " + e.Message;
        }
        finally
        {
            ReleaseGLAFile(gla);
            ReleaseGLAFile(other);
        }
    }

    // B's animations, in its file order, appended to A: returns how many were merged, identical, out of range
    internal unsafe static int[] MergeAnimations(Ghoul2.GLAFile* c, Ghoul2.GLAFile* other)
    {
        // counts[0] is merged, counts[1] identical, counts[2] out of range.
        int[] counts = new int[3];
        Ghoul2.AnimConfig* config = GetAnimConfig(c);
        std.StringVector* names = GetAnimNames(GetAnimConfig(other));
        // If only the merge file has events, the base gets an empty event block so ReplaceEvents
        // has maps to write into.
        if (GetAnimEvents(other) != null && GetAnimEvents(c) == null)
        {
            *(int*)((IntPtr)c + 296) = (int)NewAnimEvent();
        }
        // entry and frame are reused for every animation and freed after the loop.
        AnimEntry_s* entry = NewAnimEntry();
        Ghoul2.Frame_s* frame = (Ghoul2.Frame_s*)@new(12u);
        // Sized with the base's bone count, which equals the merge file's after the check in
        // MergeGLAFiles.
        uint boneBytes = (uint)*(int*)((IntPtr)c + 84) * 14u;
        for (int name = *(int*)names; name != *(int*)((IntPtr)names + 4); name += 28)
        {
            // The range check comes first, so an animation that is both out of range and identical
            // counts as out of range.
            if (!IsAnimInRange(other, (std.basic_string*)name))
            {
                counts[2]++;
                continue;
            }
            if (AnimationsMatch(c, other, (std.basic_string*)name))
            {
                counts[1]++;
                continue;
            }
            AssignAnimEntry(entry, FindAnimEntry(GetAnimConfig(other), (std.basic_string*)name));
            // The base's frame count before appending is the index the first copied frame will
            // take.
            int first = *(int*)((IntPtr)c + 80);
            // Copies frames first to last inclusive, then refreshes the frame count and shifts the
            // range. With 500 base frames and a range of 20..29, last becomes 29 + 500 - 20 = 509
            // and first becomes 500. last is set first because it needs the old first.
            for (int index = *(int*)((IntPtr)entry + 32); index <= *(int*)((IntPtr)entry + 36); index++)
            {
                // Each frame gets its own copy, because ReleaseGLAFile frees every frame buffer of
                // both files.
                void* bones = @new(boneBytes);
                memcpy(bones, (void*)(*(int*)GetFrameAt((std.FrameVector*)((IntPtr)other + 276), (uint)index)), boneBytes);
                *(int*)frame = (int)bones;
                AppendFrame(c, frame);
            }
            *(int*)((IntPtr)c + 80) = (int)GetElementCount((std.FrameVector*)((IntPtr)c + 276));
            *(int*)((IntPtr)entry + 36) += first - *(int*)((IntPtr)entry + 32);
            *(int*)((IntPtr)entry + 32) = first;
            // The name joins the names list only when it is new, so a name merged again keeps its
            // old position. AddAnimEntry still receives the shifted range.
            if (!HasAnimEntry((int)config, (std.basic_string*)name))
            {
                InsertStringElement(GetAnimNames(config), (std.basic_string*)name);
            }
            AddAnimEntry(config, entry);
            // Sections +8 and +24 are the upper and lower event maps. The loop does nothing when
            // the merge file has no events.
            for (int section = 8; section <= 24 && GetAnimEvents(other) != null; section += 16)
            {
                ReplaceEvents((std.StringMap._Tree*)((IntPtr)GetAnimEvents(c) + section), (std.StringMap._Tree*)((IntPtr)GetAnimEvents(other) + section), (std.basic_string*)name);
            }
            counts[0]++;
        }
        DeleteAnimEntry(entry);
        delete(frame);
        return counts;
    }

    // an animation's events in B, where it has some, take the place of A's
    internal unsafe static void ReplaceEvents(std.StringMap._Tree* c, std.StringMap._Tree* other, std.basic_string* name)
    {
        // Both lookups give the head, found at +4 of their tree, when the name is absent.
        std.StringMap.iterator found, own;
        FindStringMapKey(other, &found, name);
        // If the merge file has no events for this name, the base's stay as they are.
        if (*(int*)&found == *(int*)((IntPtr)other + 4))
        {
            return;
        }
        FindStringMapKey(c, &own, name);
        if (*(int*)&own == *(int*)((IntPtr)c + 4))
        {
            std.StringMap._Pairib inserted;
            // The merge node's pair starts at +12.
            InsertStringPair(c, &inserted, (std.StringPair*)(*(int*)&found + 12));
        }
        else
        {
            // Passes the merge value at node+40 with position 0 and count uint.MaxValue to fill
            // the base's value.
            CopyStringRange((std.basic_string*)(*(int*)&own + 40), (std.basic_string*)(*(int*)&found + 40), 0u, uint.MaxValue);
        }
    }

    internal unsafe static void AppendFrame(Ghoul2.GLAFile* c, Ghoul2.Frame_s* frame)
    {
        std.FrameVector.iterator end, inserted;
        GetEndIterator((std.FrameVector*)((IntPtr)c + 276), &end);
        // Inserting at the end iterator appends. Callers reuse and free frame after this call, and
        // ReleaseGLAFile later frees the buffer through the vector element.
        InsertAtPosition((std.FrameVector*)((IntPtr)c + 276), &inserted, *(std.FrameVector.const_iterator*)&end, frame);
    }

    internal unsafe static Ghoul2.GLAFile* NewGLAFile()
    {
        Ghoul2.GLAFile* c = (Ghoul2.GLAFile*)@new(300u);
        // All 300 bytes are cleared in 4-byte steps. Counts start at 0, and the config and event
        // pointers at +292 and +296 start null, which ReleaseGLAFile checks.
        for (int field = 0; field < 300; field += 4)
        {
            *(int*)((IntPtr)c + field) = 0;
        }
        return c;
    }

    internal unsafe static Ghoul2.AnimConfig* NewAnimConfig()
    {
        Ghoul2.AnimConfig* c = (Ghoul2.AnimConfig*)@new(40u);
        // The map tree is at +8 and the names vector at +24.
        InitTreeHead((void*)((IntPtr)c + 8), 116u, 112);
        InitEmptyVector((std.FrameVector._Vector_val*)((IntPtr)c + 24), null);
        return c;
    }

    internal unsafe static Ghoul2.AnimEvent* NewAnimEvent()
    {
        Ghoul2.AnimEvent* c = (Ghoul2.AnimEvent*)@new(56u);
        // The upper map is at +8, the lower map at +24 and the kept lines at +40.
        InitTreeHead((void*)((IntPtr)c + 8), 72u, 68);
        InitTreeHead((void*)((IntPtr)c + 24), 72u, 68);
        InitEmptyVector((std.FrameVector._Vector_val*)((IntPtr)c + 40), null);
        return c;
    }

    internal unsafe static void ReleaseGLAFile(Ghoul2.GLAFile* c)
    {
        // Child bones hang from the root Bone_s at +88.
        FreeBoneChildren(c, (Ghoul2.Bone_s*)((IntPtr)c + 88));
        // Frame buffers are freed through the vector before the vector itself is released.
        for (uint frame = 0u; frame < GetElementCount((std.FrameVector*)((IntPtr)c + 276)); frame++)
        {
            delete_array(*(int*)GetFrameAt((std.FrameVector*)((IntPtr)c + 276), frame));
        }
        ReleaseFrameVector((std.FrameVector*)((IntPtr)c + 276));
        Ghoul2.AnimConfig* config = GetAnimConfig(c);
        if (config != null)
        {
            // Entries are cleared first, then the map head is freed, then the names vector, then
            // the block.
            ClearAnimEntries((std.AnimEntryMap*)((IntPtr)config + 8));
            FreeMapHead((std.AnimEntryMap._Tree_val*)((IntPtr)config + 8));
            ReleaseStringVector(GetAnimNames(config));
            delete(config);
        }
        Ghoul2.AnimEvent* events = GetAnimEvents(c);
        if (events != null)
        {
            // Both event maps, at +8 and at +24.
            for (int section = 8; section <= 24; section += 16)
            {
                ClearMapTree((std.StringMap*)((IntPtr)events + section));
                FreeMapHead((std.StringMap._Tree_val*)((IntPtr)events + section));
            }
            ReleaseStringVector((std.StringVector*)((IntPtr)events + 40));
            delete(events);
        }
        delete(c);
    }

    // a .gla of version 6, or of version 4 whose 24-byte bones become the 14-byte form, then its configs
    internal unsafe static void LoadGLAFile(Ghoul2.GLAFile* c, sbyte* fname)
    {
        string path = new string(fname);
        byte[] data;
        try
        {
            // Any SystemException from reading becomes an IOException, so MergeGLAFiles reports
            // it.
            data = File.ReadAllBytes(path);
        }
        catch (SystemException)
        {
            throw new IOException("cannot read " + path);
        }
        fixed (byte* file = data)
        {
            // Files shorter than the 100-byte header, or without the expected first word, read as
            // version 0 and are refused.
            int version = data.Length < 100 || *(int*)file != 0x41474C32 ? 0 : *(int*)(file + 4);
            if (version != 6 && version != 4)
            {
                throw new IOException("cannot read " + path + ": not a GLA of version 6 or 4");
            }
            // The first 76 header bytes are kept unchanged, and SaveGLAFile copies them back out.
            memcpy(c, file, 76u);
            // Header fields used: frame count at 76, frame table offset at 80, bone count at 84,
            // pool offset at 88, skeleton offset at 92.
            int numFrames = *(int*)(file + 76);
            int numBones = *(int*)(file + 84);
            *(int*)((IntPtr)c + 80) = numFrames;
            *(int*)((IntPtr)c + 84) = numBones;
            // The skeleton begins with one int offset per bone, counted from the skeleton's start.
            byte* skeleton = file + *(int*)(file + 92);
            int roots = 0;
            // The first pass counts bones whose parent at +68 is -1, to size the root's children
            // array at 184 bytes each.
            for (int bone = 0; bone < numBones; bone++)
            {
                roots += *(int*)(skeleton + *(int*)(skeleton + bone * 4) + 68) == -1 ? 1 : 0;
            }
            Ghoul2.Bone_s* root = (Ghoul2.Bone_s*)((IntPtr)c + 88);
            *(int*)((IntPtr)root + 168) = roots;
            *(int*)((IntPtr)root + 172) = (int)@new((uint)roots * 184u);
            // The second pass loads those roots in index order, each with its subtree.
            for (int bone = 0, child = 0; bone < numBones; bone++)
            {
                if (*(int*)(skeleton + *(int*)(skeleton + bone * 4) + 68) == -1)
                {
                    LoadBone((Ghoul2.Bone_s*)(*(int*)((IntPtr)root + 172) + child++ * 184), skeleton, bone);
                }
            }
            // Version 6 uses 3-byte pool indices and 14-byte bones; version 4 uses 4-byte indices
            // and 24-byte bones.
            int indexSize = version == 6 ? 3 : 4;
            int boneSize = version == 6 ? 14 : 24;
            byte* frames = file + *(int*)(file + 80);
            byte* pool = file + *(int*)(file + 88);
            Ghoul2.Frame_s* frame = (Ghoul2.Frame_s*)@new(12u);
            for (int index = 0; index < numFrames; index++)
            {
                // Whatever the version, each frame buffer holds 14 bytes per bone.
                byte* bones = (byte*)@new((uint)numBones * 14u);
                for (int bone = 0; bone < numBones; bone++)
                {
                    byte* at = frames + (index * numBones + bone) * indexSize;
                    // The index is little-endian and is multiplied by the bone size. Bytes 05 01
                    // 00 give 261, so a version 6 bone lies 261 * 14 = 3654 bytes into the pool.
                    byte* source = pool + (at[0] | at[1] << 8 | at[2] << 16 | (indexSize == 4 ? at[3] << 24 : 0)) * boneSize;
                    if (version == 6)
                    {
                        memcpy(bones + bone * 14, source, 14u);
                    }
                    else
                    {
                        CompressBone(bones + bone * 14, source);
                    }
                }
                *(int*)frame = (int)bones;
                AppendFrame(c, frame);
            }
            delete(frame);
        }
        // The configs come from the .gla's folder: animation.cfg must open, while animevents.cfg
        // is read only if it exists.
        string folder = Path.GetDirectoryName(Path.GetFullPath(path));
        LoadAnimConfig(c, Path.Combine(folder, "animation.cfg"));
        if (File.Exists(Path.Combine(folder, "animevents.cfg")))
        {
            LoadAnimEvents(c, Path.Combine(folder, "animevents.cfg"));
        }
    }

    // a bone as in the file (name .. numChildren, 172 bytes), its index at +176 and its children below it
    internal unsafe static void LoadBone(Ghoul2.Bone_s* bone, byte* skeleton, int index)
    {
        // Copies bytes 0 to 171, up to and including the child count at +168; +172 is then
        // replaced by the children array pointer.
        byte* source = skeleton + *(int*)(skeleton + index * 4);
        memcpy(bone, source, 172u);
        *(int*)((IntPtr)bone + 176) = index;
        int children = *(int*)(source + 168);
        *(int*)((IntPtr)bone + 172) = children == 0 ? 0 : (int)@new((uint)children * 184u);
        for (int child = 0; child < children; child++)
        {
            LoadBone((Ghoul2.Bone_s*)(*(int*)((IntPtr)bone + 172) + child * 184), skeleton, *(int*)(source + 172 + child * 4));
        }
    }

    // the 24-byte bone of version 4 to the 14-byte form that MC_UnCompressQuat reads back
    internal unsafe static void CompressBone(byte* comp, byte* source)
    {
        mdxaBone_t mat;
        float* quat = stackalloc float[4];
        MC_UnCompress(&mat, source);
        MC_MatToQuat(&mat, quat);
        MC_NormalizeQuat(quat);
        // The order is w, x, y, z (quat[3], then quat[0..2]), then the matrix's last column.
        float[] values = { quat[3], quat[0], quat[1], quat[2], mat._14, mat._24, mat._34 };
        // Quaternion parts map by (v + 2) * 16383, so 1.0 gives 49149 and -1.0 gives 16383. The
        // other three map by (v + 512) * 64, so 0 gives 32768.
        for (int i = 0; i < 7; i++)
        {
            *(ushort*)(comp + i * 2) = (ushort)(i < 4 ? (values[i] + 2f) * 16383f : (values[i] + 512f) * 64f);
        }
    }

    internal unsafe static void LoadAnimConfig(Ghoul2.GLAFile* c, string path)
    {
        using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
        {
            // OpenFileBuf throws if the file cannot be opened, which happens before any config is
            // created.
            std.basic_filebuf* file = OpenFileBuf(context.marshal_as(path), "r");
            // The config is attached at +292 straight away, so ReleaseGLAFile frees it.
            Ghoul2.AnimConfig* config = NewAnimConfig();
            *(int*)((IntPtr)c + 292) = (int)config;
            std.basic_string* line = NewString();
            AnimEntry_s* entry = NewAnimEntry();
            while (ReadLine(file, line))
            {
                string text = ManagedText(line);
                // Everything from the first "//" onward, slashes included, is kept as the entry's
                // trailing text.
                int comment = text.IndexOf("//", StringComparison.Ordinal);
                // A null separator array splits on whitespace, and empty fields are dropped.
                string[] fields = (comment < 0 ? text : text.Substring(0, comment)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                int first, count, loop, fps;
                // Lines with fewer than five fields, or with a non-integer in fields 1 to 4, are
                // skipped. "WALK 100 50 0 20 // x" stores first 100, last 149, loop 0, fps 20 and
                // "// x".
                if (fields.Length < 5 || !int.TryParse(fields[1], out first) || !int.TryParse(fields[2], out count) || !int.TryParse(fields[3], out loop) || !int.TryParse(fields[4], out fps))
                {
                    continue;
                }
                AssignManaged((std.basic_string*)entry, fields[0]);
                AssignManaged((std.basic_string*)((IntPtr)entry + 44), comment < 0 ? "" : text.Substring(comment));
                *(int*)((IntPtr)entry + 28) = fps;
                *(int*)((IntPtr)entry + 32) = first;
                *(int*)((IntPtr)entry + 36) = first + count - 1;
                *(int*)((IntPtr)entry + 40) = loop;
                // A repeated name is not added to the names list again, but its entry is passed to
                // AddAnimEntry once more.
                if (!HasAnimEntry((int)config, (std.basic_string*)entry))
                {
                    InsertStringElement(GetAnimNames(config), (std.basic_string*)entry);
                }
                AddAnimEntry(config, entry);
            }
            DeleteAnimEntry(entry);
            DeleteString(line);
            CloseFileBuf(file);
        }
    }

    // UPPEREVENTS and LOWEREVENTS, each a braced section of event lines; the file's other lines kept at +40
    internal unsafe static void LoadAnimEvents(Ghoul2.GLAFile* c, string path)
    {
        using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
        {
            std.basic_filebuf* file = OpenFileBuf(context.marshal_as(path), "r");
            Ghoul2.AnimEvent* events = NewAnimEvent();
            *(int*)((IntPtr)c + 296) = (int)events;
            // Two 16-byte vectors sit side by side, upper at 0 and lower at +16; the section
            // values 0 and 16 select between them.
            std.StringVector* sections = (std.StringVector*)@new(32u);
            InitEmptyVector((std.FrameVector._Vector_val*)sections, null);
            InitEmptyVector((std.FrameVector._Vector_val*)((IntPtr)sections + 16), null);
            std.basic_string* line = NewString();
            // -1 means no section header is pending.
            int section = -1;
            bool inside = false;
            while (ReadLine(file, line))
            {
                string text = ManagedText(line).Trim();
                // Headers count only outside braces, and the line is compared after trimming.
                if (!inside && (text == "UPPEREVENTS" || text == "LOWEREVENTS"))
                {
                    section = text == "UPPEREVENTS" ? 0 : 16;
                }
                else if (!inside && section >= 0 && text == "{")
                {
                    // A brace opens a section only after a header.
                    inside = true;
                }
                else if (inside && text == "}")
                {
                    inside = false;
                    section = -1;
                }
                else if (!inside || text.Length != 0)
                {
                    // Lines outside braces go untrimmed to the kept vector at +40, including blank
                    // lines and stray braces. Blank lines inside a section are dropped.
                    InsertStringElement((std.StringVector*)(inside ? (IntPtr)sections + section : (IntPtr)events + 40), line);
                }
            }
            // Both section vectors are handed over here, then released and freed.
            FillAnimEvents(events, sections, (std.StringVector*)((IntPtr)sections + 16));
            ReleaseStringVector(sections);
            ReleaseStringVector((std.StringVector*)((IntPtr)sections + 16));
            delete(sections);
            DeleteString(line);
            CloseFileBuf(file);
        }
    }

    // version 6: equal bones stored once in the pool, through the bone -> index map; the configs beside it
    internal unsafe static void SaveGLAFile(Ghoul2.GLAFile* c, sbyte* fname)
    {
        string path = new string(fname);
        // The counts at +80 and +84 already include any merged frames.
        int numFrames = *(int*)((IntPtr)c + 80);
        int numBones = *(int*)((IntPtr)c + 84);
        // The skeleton, frame table and pool are built in memory before the file is opened.
        MemoryStream skeleton = new MemoryStream(), frames = new MemoryStream(), pool = new MemoryStream();
        WriteBones(skeleton, (Ghoul2.Bone_s*)((IntPtr)c + 88), numBones);
        // Maps each 14-byte bone value to a pool index, so every distinct bone is stored once.
        std.BoneMap._Tree* map = (std.BoneMap._Tree*)@new(16u);
        InitTreeHead(map, 36u, 32);
        std.BoneMap.iterator head;
        // The head iterator serves as the not-found result.
        CopyHeadIterator(map, &head);
        std.BonePair* pair = (std.BonePair*)@new(20u);
        byte[] bytes = new byte[14];
        for (uint index = 0u; index < (uint)numFrames; index++)
        {
            int bones = *(int*)GetFrameAt((std.FrameVector*)((IntPtr)c + 276), index);
            for (int bone = 0; bone < numBones; bone++)
            {
                mdxaCompQuatBone_t* key = (mdxaCompQuatBone_t*)(bones + bone * 14);
                std.BoneMap.iterator found;
                LocateNodeByKey(map, &found, key);
                // A new bone gets the map's size as its index, so indices run 0, 1, 2 in
                // first-seen order. Bones A, B, A give the pool [A, B] and the indices 0, 1, 0.
                int poolIndex = (int)GetBoneMapSize(map);
                // Treated as absent when the search gave the head or a node whose key compares
                // greater than this bone.
                if (*(int*)&found == *(int*)&head || CompareQuatBoneLess(key, (mdxaCompQuatBone_t*)GetIteratorElement(&found)))
                {
                    memcpy(pair, key, 14u);
                    *(int*)((IntPtr)pair + 16) = poolIndex;
                    std.BoneMap._Pairib inserted;
                    InsertValue(map, &inserted, pair);
                    Marshal.Copy((IntPtr)key, bytes, 0, 14);
                    pool.Write(bytes, 0, 14);
                }
                else
                {
                    poolIndex = *(int*)((IntPtr)GetIteratorElement(&found) + 16);
                }
                // Writes the three low bytes of the little-endian index, matching the loader's
                // 3-byte read; three bytes hold values up to 16777215.
                frames.Write(BitConverter.GetBytes(poolIndex), 0, 3);
            }
        }
        ReleaseBoneMap((std.BoneMap*)map);
        delete(map);
        delete(pair);
        // The skeleton starts right after the 100-byte header.
        int ofsFrames = 100 + (int)skeleton.Length;
        // The frame table is padded to a multiple of 4: 53 bones over 10 frames give 1590 bytes,
        // rounded up to 1592.
        int ofsPool = ofsFrames + ((int)frames.Length + 3 & ~3);
        byte[] header = new byte[100];
        Marshal.Copy((IntPtr)c, header, 0, 76);
        // The version goes to byte 4. The other six fields go to 76, 80, 84, 88, 92 and 96: frame
        // count, frame table offset, bone count, pool offset, skeleton offset 100, and end of
        // file.
        int[] fields = { 6, numFrames, ofsFrames, numBones, ofsPool, 100, ofsPool + (int)pool.Length };
        for (int field = 0; field < 7; field++)
        {
            BitConverter.GetBytes(fields[field]).CopyTo(header, field == 0 ? 4 : 72 + field * 4);
        }
        try
        {
            // FileMode.Create replaces any existing file.
            using (FileStream output = new FileStream(path, FileMode.Create))
            {
                output.Write(header, 0, 100);
                skeleton.WriteTo(output);
                // Extending the stream adds the zero padding that ofsPool already counts.
                frames.SetLength(ofsPool - ofsFrames);
                frames.WriteTo(output);
                pool.WriteTo(output);
            }
        }
        catch (SystemException)
        {
            throw new IOException("cannot write " + path);
        }
        // The configs are written beside the output .gla.
        string folder = Path.GetDirectoryName(Path.GetFullPath(path));
        using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
        {
            std.basic_string* name = NewString();
            AssignCString(name, context.marshal_as(Path.Combine(folder, "animation.cfg")));
            SaveAnimConfig(c, name);
            DeleteString(name);
            if (GetAnimEvents(c) != null)
            {
                SaveAnimEvents(c, context.marshal_as(Path.Combine(folder, "animevents.cfg")));
            }
        }
    }

    // the skeleton's offsets (from its start) and its bones by index; parentless bones hang from the root
    internal unsafe static void WriteBones(MemoryStream skeleton, Ghoul2.Bone_s* root, int numBones)
    {
        // Array slots follow each bone's stored index, as CollectBones fills them.
        Ghoul2.Bone_s*[] bones = new Ghoul2.Bone_s*[numBones];
        CollectBones(root, bones);
        BinaryWriter writer = new BinaryWriter(skeleton);
        // Offsets start just past the table and grow by 172 plus 4 per child. Two bones, the first
        // with one child, get 8 and 184.
        int offset = numBones * 4;
        for (int bone = 0; bone < numBones; bone++)
        {
            writer.Write(offset);
            offset += 172 + *(int*)((IntPtr)bones[bone] + 168) * 4;
        }
        byte[] bytes = new byte[172];
        foreach (Ghoul2.Bone_s* bone in bones)
        {
            Marshal.Copy((IntPtr)bone, bytes, 0, 172);
            writer.Write(bytes);
            for (int child = 0; child < *(int*)((IntPtr)bone + 168); child++)
            {
                // Each child is written as its index, taken from +176.
                writer.Write(*(int*)(*(int*)((IntPtr)bone + 172) + child * 184 + 176));
            }
        }
        writer.Flush();
    }

    internal unsafe static void CollectBones(Ghoul2.Bone_s* bone, Ghoul2.Bone_s*[] bones)
    {
        // Depth-first. The root container is not stored, only the bones below it.
        for (int child = 0; child < *(int*)((IntPtr)bone + 168); child++)
        {
            Ghoul2.Bone_s* node = (Ghoul2.Bone_s*)(*(int*)((IntPtr)bone + 172) + child * 184);
            bones[*(int*)((IntPtr)node + 176)] = node;
            CollectBones(node, bones);
        }
    }

    // the kept lines, then both sections in the order of their maps
    internal unsafe static void SaveAnimEvents(Ghoul2.GLAFile* c, sbyte* fname)
    {
        Ghoul2.AnimEvent* events = GetAnimEvents(c);
        std.basic_filebuf* file = OpenFileBuf(fname, "w");
        std.StringVector* kept = (std.StringVector*)@new(16u);
        // The lines kept from outside the sections are written first.
        CopyAnimEventBase(events, kept);
        for (int line = *(int*)kept; line != *(int*)((IntPtr)kept + 4); line += 28)
        {
            WriteText(file, ManagedText((std.basic_string*)line) + "\n");
        }
        ReleaseStringVector(kept);
        delete(kept);
        for (int section = 8; section <= 24; section += 16)
        {
            WriteText(file, (section == 8 ? "UPPEREVENTS" : "LOWEREVENTS") + "\n{\n");
            // head is the tree's head node, and its word at +4 is where WriteEventNodes starts.
            int head = *(int*)((IntPtr)events + section + 4);
            WriteEventNodes(file, *(int*)(head + 4), head);
            WriteText(file, "}\n");
        }
        CloseFileBuf(file);
    }

    internal unsafe static void WriteEventNodes(std.basic_filebuf* file, int node, int head)
    {
        if (node != head)
        {
            // Writes the subtree at +0, then this node's value at +40, then the subtree at +8,
            // stopping at head. A value may hold several joined lines.
            WriteEventNodes(file, *(int*)node, head);
            WriteText(file, ManagedText((std.basic_string*)(node + 40)) + "\n");
            WriteEventNodes(file, *(int*)(node + 8), head);
        }
    }

    // text files through a filebuf over the C runtime's FILE
    internal unsafe static std.basic_filebuf* OpenFileBuf(sbyte* fname, string mode)
    {
        _iobuf* stream;
        // fopen needs the mode as a zero-terminated byte string.
        fixed (byte* flags = Encoding.ASCII.GetBytes(mode + "\0"))
        {
            stream = fopen(fname, (sbyte*)flags);
        }
        if (stream == null)
        {
            throw new IOException("cannot " + (mode == "r" ? "read " : "write ") + new string(fname));
        }
        // The 88-byte filebuf keeps the FILE at +84, which ReadLine and WriteText use directly.
        std.basic_filebuf* file = (std.basic_filebuf*)@new(88u);
        AttachFile(file, stream, std.basic_filebuf._Initfl._Openfl);
        return file;
    }

    internal unsafe static void CloseFileBuf(std.basic_filebuf* file)
    {
        // The filebuf is closed before its memory is freed.
        CloseFile(file);
        delete(file);
    }

    // one line without its end; false at the end of the file
    internal unsafe static bool ReadLine(std.basic_filebuf* file, std.basic_string* line)
    {
        // The line is cleared first.
        CopyCString(line, null, 0u);
        bool any = false;
        sbyte ch;
        // any becomes true on every byte read, '\n' included, so an empty line returns true with
        // an empty string. Only a read with no bytes at all returns false. A '\r' is dropped
        // wherever it appears, so "a\r\n" gives "a".
        while (ReadByte(&ch, (_iobuf*)(*(int*)((IntPtr)file + 84))) && (any = true) && ch != 10)
        {
            if (ch != 13)
            {
                AppendString(line, &ch, 1u);
            }
        }
        return any;
    }

    internal unsafe static void WriteText(std.basic_filebuf* file, string text)
    {
        // Each char becomes one byte through Latin1.
        foreach (byte value in Latin1.GetBytes(text))
        {
            WriteByte((sbyte)value, (_iobuf*)(*(int*)((IntPtr)file + 84)));
        }
    }

    internal unsafe static string ManagedText(std.basic_string* c)
    {
        // The length comes from +16, and the bytes are decoded through Latin1.
        return new string(GetStringData(c), 0, *(int*)((IntPtr)c + 16), Latin1);
    }

    internal unsafe static void AssignManaged(std.basic_string* c, string text)
    {
        fixed (byte* bytes = Latin1.GetBytes(text + "\0"))
        {
            // text.Length is also the byte count, because Latin1 writes one byte per char; the
            // appended zero is not counted.
            CopyCString(c, (sbyte*)bytes, (uint)text.Length);
        }
    }

    // an AnimEntry_s with empty name and rest
    internal unsafe static AnimEntry_s* NewAnimEntry()
    {
        // Only the two strings are set; the ints at +28 to +40 are left for callers to fill.
        AnimEntry_s* c = (AnimEntry_s*)@new(72u);
        AssignStringRange((std.basic_string*)c, null, 0u);
        AssignStringRange((std.basic_string*)((IntPtr)c + 44), null, 0u);
        return c;
    }

    internal unsafe static void DeleteAnimEntry(AnimEntry_s* c)
    {
        // Both strings are released before the block is freed.
        ReleaseString((std.basic_string*)c);
        ReleaseString((std.basic_string*)((IntPtr)c + 44));
        delete(c);
    }

    internal unsafe static std.basic_string* NewString()
    {
        // A 28-byte string, set to empty.
        return AssignStringRange((std.basic_string*)@new(28u), null, 0u);
    }

    internal unsafe static void DeleteString(std.basic_string* c)
    {
        ReleaseString(c);
        delete(c);
    }
}
