/*
 * Gives each native type a fixed byte size through StructLayout Size, so sizeof and pointer steps
 * agree with the allocations and offsets in Ghoul2.cs. GLAFile matches the 300 bytes NewGLAFile
 * allocates and zeroes, and Bone_s matches the 184-byte stride between sibling bones. AnimEntry_s
 * matches the 72-byte entries. Types that are only named as pointer targets or as nested parts
 * stay empty. Module1 also gets groups of static fields, and a few small enums are numbered by the
 * order of their members.
 */
using System.Runtime.InteropServices;

// The types GLA-Merge reaches through pointers, with their 32-bit MSVC sizes;
// their fields are read by offset, so most hold none.

internal partial class Module1
{
    /// <summary>
    /// Each of these ints starts at zero and is a single copy shared by all code in the process.
    /// </summary>
    internal static int arf, ard, arb, cxa, cty, cug, cwo, cxy, cyg, cmk, cqk, cne, cvx, cqg, ctv, cvu, cyf, cuq,
        cyd, cnr, cyh, clh, cmi, ckv, cvq, com, clq, dcp, ddf, dcn, czg, dey, ddd, dbr, deg, buu, bvu,
        StateFieldA, StateFieldB, StateFieldC, StateFieldD, StateFieldE, InitialConversionState;

    internal static int dkg, drd, FillCharDefault;

    internal static double dad, dbd, dfu, dfx, djj, djt, dpo, dpr, dqt, dqx, dru, drx, PositiveInfinityValue,
        PositiveInfinityCopy;

    /// <summary>
    /// Until assigned, each of these holds YesNoMaybe.Unspecified, the member with value 0.
    /// </summary>
    internal static vc_attributes.YesNoMaybe dbo, ddh, dce, dfl, dfq, dfo, dgc, dgi, dgg, dgr, dgw, dgu, dhf, dhk,
        dhi, dht, dhy, dhw, dkd, dlb, dkr, dpw, dqc, dqa, drc, dro, dri, dsc, dsi, dsg, YesNoMaybeYes,
        YesNoMaybeNo, YesNoMaybeMaybe;

    internal static vc_attributes.AccessType dbg, dcx, daf, dbj, dfh, dfp, dfg, dfj, dfy, dgh, dfv, dga, dgn, dgv,
        dgm, dgp, dhb, dhj, dha, dhd, dhp, dhx, dho, dhr, djz, dkz, djk, dkb, dps, dqb, dpp, dpu, dqy, drn, dqu,
        dra, dry, dsh, drv, dsa, AccessNone, AccessRead, AccessWrite, AccessReadWrite;
}

namespace vc_attributes
{
    /// <summary>
    /// Members are numbered by position: Unspecified 0, Yes 1, No 2, Maybe 3.
    /// </summary>
    internal enum YesNoMaybe { Unspecified, Yes, No, Maybe }

    internal enum AccessType { NoAccess, Read, Write, ReadWrite }
}

namespace io_errc
{
    /// <summary>
    /// stream is set to 1, so a default io_errc of 0 matches no named member.
    /// </summary>
    internal enum io_errc { stream = 1 }
}

namespace Ghoul2
{
    /// <summary>
    /// Ghoul2.cs lays it out as follows: the first 76 bytes are the file header, +80 holds the
    /// frame count and +84 the bone count. A 184-byte root Bone_s sits at +88 and a 16-byte
    /// FrameVector at +276. The AnimConfig pointer is at +292 and the AnimEvent pointer at +296,
    /// which ends exactly at 300.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 300)] internal struct GLAFile { }
    /// <summary>
    /// The AnimEntryMap tree is at +8 and the vector of animation names at +24, 16 bytes each; 24 +
    /// 16 = 40.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct AnimConfig { }
    /// <summary>
    /// The upper event map is at +8 and the lower one at +24. The vector of lines kept from outside
    /// both sections is at +40; 40 + 16 = 56.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct AnimEvent { }
    /// <summary>
    /// The first 172 bytes are copied from the file, with the child count at +168. +172 then holds
    /// a pointer to the children array and +176 the bone's index.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 184)] internal struct Bone_s { }
    /// <summary>
    /// Only the first word is used: the address of a frame's buffer, which holds 14 bytes per bone.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Frame_s { }
}

/// <summary>
/// Layout: name string at 0, fps at +28, first frame at +32, last frame (inclusive) at +36, loop
/// frames at +40, trailing comment string at +44; 44 + 28 = 72.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct AnimEntry_s { }
/// <summary>
/// Seven 16-bit values, as CompressBone writes them: four quaternion parts, then three matrix
/// values.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 14)] internal struct mdxaCompQuatBone_t { }

// a 3x4 matrix, rows of four
[StructLayout(LayoutKind.Sequential)]
internal struct mdxaBone_t
{
    /// <summary>
    /// Twelve floats, 48 bytes in all; CompressBone takes _14, _24 and _34 from the last column.
    /// </summary>
    public float _11, _12, _13, _14, _21, _22, _23, _24, _31, _32, _33, _34;
}
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct _iobuf { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Collvec { }

namespace std
{
    // string, vectors, maps and their iterators
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct basic_string
    {
        /// <summary>
        /// basic_string spans 28 bytes, and ManagedText and FillEventMap read its length from +16.
        /// </summary>
        internal struct allocator_type { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct iterator { }
    }

    /// <summary>
    /// The first word points at the first 28-byte element and the word at +4 just past the last.
    /// Ghoul2.cs walks from one to the other in 28-byte steps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct StringVector
    {
        internal struct allocator_type { }
    }

    /// <summary>
    /// GLAFile holds one of these at +276, and the first word of each element is the address of a
    /// frame's bone buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct FrameVector
    {
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Vector_val { }
        internal struct allocator_type { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct const_iterator { }
    }

    // map<string, AnimEntry_s>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct AnimEntryMap
    {
        /// <summary>
        /// The tree sits at AnimConfig+8. Its word at +4 is the head node, which HasAnimEntry
        /// treats as the not-found result.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Tree { }
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Tree_val { }
        internal struct _Tree_nod { }
        internal struct _Node { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct const_iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Tree_unchecked_const_iterator { }
        /// <summary>
        /// 100 bytes: a 28-byte string key followed by a 72-byte AnimEntry_s.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 100)] internal struct value_type { }
        internal struct allocator_type { }
        internal struct _Node_allocator { }
        internal struct _Tmap_traits { }
    }

    // map<string, string>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct StringMap
    {
        /// <summary>
        /// Used at AnimEvent+8 and +24. In each node the key string starts at +12 and the value
        /// string at +40, where ReplaceEvents reads them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Tree { }
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Tree_val { }
        internal struct _Tree_nod { }
        internal struct _Node { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct const_iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Tree_unchecked_const_iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct value_type { }
        [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct _Pair_base { }
        internal struct allocator_type { }
        internal struct _Node_allocator { }
        internal struct _Tmap_traits { }
        [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Pairib { }
    }

    // pair<string, string>
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    internal struct StringPair
    {
        [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct _Pair_base { }
    }

    // map<mdxaCompQuatBone_t, int>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct BoneMap
    {
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Tree { }
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Tree_val { }
        internal struct _Tree_nod { }
        internal struct _Node { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct const_iterator { }
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Tree_unchecked_const_iterator { }
        /// <summary>
        /// A 14-byte bone key, two bytes of alignment, then the int pool index at +16 that
        /// SaveGLAFile writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct value_type { }
        internal struct allocator_type { }
        internal struct _Node_allocator { }
        internal struct _Tmap_traits { }
        [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Pairib { }
    }

    // pair<mdxaCompQuatBone_t, int>
    [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct BonePair { }

    // comparators, tags and the types whose part the code does not show: nothing inside
    internal struct StringLess { }
    internal struct BoneLess { }
    internal struct _Container_base0 { }
    internal struct _Nonscalar_ptr_iterator_tag { }
    internal struct random_access_iterator_tag { }
    internal struct ez { }
    internal struct of { }
    internal struct nt { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct bd { }

    // streams and locale
    [StructLayout(LayoutKind.Sequential, Size = 88)]
    internal struct basic_filebuf
    {
        /// <summary>
        /// OpenFileBuf passes _Openfl when it attaches an opened FILE. In the 88-byte filebuf the
        /// FILE pointer sits at +84, where ReadLine and WriteText take it.
        /// </summary>
        internal enum _Initfl { _Newfl, _Openfl, _Closefl }
    }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct fpos { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ostreambuf_iterator { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct istreambuf_iterator { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct istreambuf_iterator_wchar { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct error_code { }
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct locale
    {
        internal struct facet { }
    }
    internal struct time_base
    {
        internal enum dateorder { no_order, dmy, mdy, ymd, ydm }
    }
    internal struct ios_base { }
    internal struct basic_ios { }
    internal struct basic_istream { }
    internal struct basic_ostream { }
    internal struct basic_streambuf { }
    internal struct basic_stringbuf { }
    internal struct collate { }
    internal struct messages { }
    internal struct _Mpunct { }
    internal struct time_get { }
    internal struct _Locinfo { }
    internal struct _Mutex { }
    internal struct _Bool_struct { }
    internal struct error_category { }
    internal struct system_error { }
}
