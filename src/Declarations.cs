using System.Runtime.InteropServices;

// The types the first commit reaches through pointers, with the 32-bit MSVC
// sizes of shared/DESIGN.md; their fields are read by offset, so most hold none.

internal partial class Module1
{
    internal static int arf, ard, arb, cxa, cty, cug, cwo, cxy, cyg, cmk, cqk, cne, cvx, cqg, ctv, cvu, cyf, cuq,
        cyd, cnr, cyh, clh, cmi, ckv, cvq, com, clq, dcp, ddf, dcn, czg, dey, ddd, dbr, deg, buu, bvu,
        StateFieldA, StateFieldB, StateFieldC, StateFieldD, StateFieldE, InitialConversionState;

    internal static int dkg, drd, FillCharDefault;

    internal static double dad, dbd, dfu, dfx, djj, djt, dpo, dpr, dqt, dqx, dru, drx, PositiveInfinityValue,
        PositiveInfinityCopy;

    internal static vc_attributes.YesNoMaybe dbo, ddh, dce, dfl, dfq, dfo, dgc, dgi, dgg, dgr, dgw, dgu, dhf, dhk,
        dhi, dht, dhy, dhw, dkd, dlb, dkr, dpw, dqc, dqa, drc, dro, dri, dsc, dsi, dsg, YesNoMaybeYes,
        YesNoMaybeNo, YesNoMaybeMaybe;

    internal static vc_attributes.AccessType dbg, dcx, daf, dbj, dfh, dfp, dfg, dfj, dfy, dgh, dfv, dga, dgn, dgv,
        dgm, dgp, dhb, dhj, dha, dhd, dhp, dhx, dho, dhr, djz, dkz, djk, dkb, dps, dqb, dpp, dpu, dqy, drn, dqu,
        dra, dry, dsh, drv, dsa, AccessNone, AccessRead, AccessWrite, AccessReadWrite;
}

namespace vc_attributes
{
    internal enum YesNoMaybe { Unspecified, Yes, No, Maybe }

    internal enum AccessType { NoAccess, Read, Write, ReadWrite }
}

namespace io_errc
{
    internal enum io_errc { stream = 1 }
}

namespace a
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct rf
    {
        public float _11, _12, _13, _14, _21, _22, _23, _24, _31, _32, _33, _34;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ty
    {
        public float _11, _12, _13, _14, _21, _22, _23, _24, _31, _32, _33, _34;
    }
}

namespace Ghoul2
{
    [StructLayout(LayoutKind.Sequential, Size = 300)] internal struct GLAFile { }
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct AnimConfig { }
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct AnimEvent { }
    [StructLayout(LayoutKind.Sequential, Size = 184)] internal struct Bone_s { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Frame_s { }
}

[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct AnimEntry_s { }
[StructLayout(LayoutKind.Sequential, Size = 14)] internal struct mdxaCompQuatBone_t { }
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct _iobuf { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Collvec { }

namespace std
{
    // string, vectors, maps and their iterators
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct du { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ba { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct qg { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct qo { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct rx { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct rw { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct th { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct te { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct qh { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct qe { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct sg { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tq { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct qt { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pz { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pq { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qi { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pv { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ry { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ro { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ti { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct tc { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ts { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct sh { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qu { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct tj { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct fd { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct bd { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct qy { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct tu { }
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct tf { }
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct tg { }
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct tk { }
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct tw { }
    [StructLayout(LayoutKind.Sequential, Size = 100)] internal struct sa { }
    [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct qj { }
    [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct qx { }
    internal struct sf { internal struct _Node { } }
    internal struct tp { internal struct _Node { } }
    internal struct qs { internal struct _Node { } }

    // allocators, comparators and tags: nothing inside
    internal struct fb { }
    internal struct ex { }
    internal struct qm { }
    internal struct sc { }
    internal struct si { }
    internal struct sj { }
    internal struct rp { }
    internal struct tl { }
    internal struct tr { }
    internal struct tt { }
    internal struct qp { }
    internal struct qv { }
    internal struct px { }
    internal struct qw { }
    internal struct _Container_base0 { }
    internal struct _Nonscalar_ptr_iterator_tag { }
    internal struct random_access_iterator_tag { }
    internal struct ez { }
    internal struct of { }
    internal struct nt { }

    // streams and locale
    [StructLayout(LayoutKind.Sequential, Size = 88)]
    internal struct rz
    {
        internal enum _Initfl { _Newfl, _Openfl, _Closefl }
    }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct es { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct iw { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct jl { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct lp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ma { }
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
    internal struct ek { }
    internal struct eb { }
    internal struct ej { }
    internal struct el { }
    internal struct ql { }
    internal struct pc { }
    internal struct pd { }
    internal struct ph { }
    internal struct pj { }
    internal struct _Locinfo { }
    internal struct _Mutex { }
    internal struct _Bool_struct { }
    internal struct error_category { }
    internal struct system_error { }
}
