// Stand-in for the MSVC C runtime (msvcr) that GLA-Merge was linked against: outside code that
// cannot be had on Linux, given a small working replacement. It gives one heap below 2 GiB
// (new, delete, delete[], malloc, free), the mem functions, FILE over real files (fopen, fgetc,
// fputc, ungetc, setvbuf, fclose, _lock_file), errno, the C locale tables and the __crt string
// functions (CompareString and LCMapString over System.Globalization).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

internal partial class Module1
{
    // The heap: one 1 GiB region mapped below 0x80000000, as callers keep pointers in 4-byte ints.
    // A block: +0 rounded size, +8 next free block of its size; data at +16.
    private static readonly object CrtHeapLock = new object();
    private static long CrtHeapNext, CrtHeapEnd;
    private static readonly Dictionary<uint, int> CrtFreeLists = new Dictionary<uint, int>();
    // A FILE: +0 next char, +4 chars left to read (or room left to write), +8 buffer base, +12 buffer
    // size, +16 1 when the buffer was allocated here, +20 setvbuf mode, +28 the buffer of _IONBF.
    private static readonly ConcurrentDictionary<int, FileStream> CrtFiles = new ConcurrentDictionary<int, FileStream>();
    [ThreadStatic] private static unsafe int* CrtErrno;
    private static IntPtr CrtLocaleTable;

    [DllImport("libc")] private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
    [DllImport("libc")] private static extern int munmap(IntPtr addr, UIntPtr length);

    internal unsafe static void* malloc(uint size)
    {
        uint need = size > 0x3FFFFFF0u ? 0x40000000u : Math.Max((size + 15u) & ~15u, 16u);
        lock (CrtHeapLock)
        {
            // Mapped on first use, at the first hint that is free: PROT_READ|PROT_WRITE,
            // MAP_PRIVATE|MAP_ANONYMOUS|MAP_NORESERVE|MAP_FIXED_NOREPLACE.
            for (long hint = 0x10000000L; CrtHeapEnd == 0 && hint <= 0x40000000L; hint += 0x10000000L)
            {
                long at = (long)mmap((IntPtr)hint, (UIntPtr)0x40000000UL, 3, 0x02 | 0x20 | 0x4000 | 0x100000, -1, IntPtr.Zero);
                if (at > 0 && at <= 0x40000000L)
                {
                    CrtHeapNext = at;
                    CrtHeapEnd = at + 0x40000000L;
                }
                else if (at != -1)
                {
                    munmap((IntPtr)at, (UIntPtr)0x40000000UL);
                }
            }
            int block;
            if (CrtFreeLists.TryGetValue(need, out block) && block != 0)
            {
                CrtFreeLists[need] = *(int*)((IntPtr)block + 8);
            }
            else
            {
                if (CrtHeapEnd - CrtHeapNext < need + 16L)
                {
                    // A full or unmapped heap throws OutOfMemoryException here, whereas the C
                    // runtime's malloc returns NULL.
                    throw new OutOfMemoryException("the C runtime heap below 2 GiB is full or could not be mapped");
                }
                block = (int)CrtHeapNext;
                CrtHeapNext += need + 16L;
                *(uint*)(IntPtr)block = need;
            }
            return (void*)((IntPtr)block + 16);
        }
    }

    internal unsafe static void free(void* p)
    {
        IntPtr block = (IntPtr)p - 16;
        if (p != null)
        {
            lock (CrtHeapLock)
            {
                CrtFreeLists.TryGetValue(*(uint*)block, out int head);
                *(int*)((IntPtr)block + 8) = head;
                CrtFreeLists[*(uint*)block] = (int)block;
            }
        }
    }

    internal unsafe static void* @new(uint size) { return malloc(size); }
    internal unsafe static void delete(void* p) { free(p); }
    internal unsafe static void delete(uint p) { free((void*)p); }
    internal unsafe static void delete(void* p, void* place) { }
    internal unsafe static void delete_array(void* p) { free(p); }
    internal unsafe static void delete_array(int p) { free((void*)p); }

    internal unsafe static void* memcpy(void* dst, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dst, count, count);
        return dst;
    }

    internal unsafe static int memcmp(sbyte* a, sbyte* b, uint count)
    {
        uint i = 0;
        for (; i < count && a[i] == b[i]; i++) { }
        return i == count ? 0 : (byte)a[i] < (byte)b[i] ? -1 : 1;
    }

    internal unsafe static void* memchr(sbyte* p, int ch, uint count)
    {
        uint i = 0;
        for (; i < count && (byte)p[i] != (byte)ch; i++) { }
        return i == count ? null : p + i;
    }

    internal unsafe static _iobuf* fopen(sbyte* filename, sbyte* mode)
    {
        string name = new string(filename, 0, (int)((sbyte*)memchr(filename, 0, int.MaxValue) - filename), Encoding.Default);
        // "r", "rb", "w", "wb", "a"; anything else is FileMode 0, which FileStream refuses.
        FileMode how = mode[0] == 'r' ? FileMode.Open : mode[0] == 'w' ? FileMode.Create : mode[0] == 'a' ? FileMode.Append : 0;
        FileStream fs;
        try
        {
            // Every stream is binary and one-way here: "r" opens read-only, and "w" or "a"
            // write-only, even with "+". The C runtime opens "r+" and "w+" for both reading and
            // writing and, without "b", uses text mode, which translates CRLF.
            fs = new FileStream(name, how, how == FileMode.Open ? FileAccess.Read : FileAccess.Write, FileShare.Read);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
        {
            *_errno() = 2;
            // errno was set to 2 (ENOENT) for every failure, whereas the C runtime sets a code
            // matching the cause, such as EACCES for a denied file.
            return null;
        }
        _iobuf* f = (_iobuf*)@new(32u);
        Marshal.Copy(new byte[32], 0, (IntPtr)f, 32);
        CrtFiles[(int)f] = fs;
        setvbuf(f, null, 0, 4096u);
        return f;
    }

    // Also the flush: hands what was written to the file, or gives back what was not read, then
    // installs the buffer (fopen, fputc and fclose come here too).
    internal unsafe static int setvbuf(_iobuf* f, sbyte* buf, int mode, uint size)
    {
        IntPtr pf = (IntPtr)f;
        if (!CrtFiles.TryGetValue((int)f, out FileStream fs) || (mode != 0 && mode != 4 && mode != 64) || (mode != 4 && (size < 2 || size > int.MaxValue)))
        {
            return -1;
        }
        lock (fs)
        {
            sbyte* next = (sbyte*)*(int*)pf, start = (sbyte*)*(int*)(pf + 8);
            try
            {
                if (fs.CanWrite && next > start)
                {
                    byte[] chunk = new byte[next - start];
                    Marshal.Copy((IntPtr)start, chunk, 0, chunk.Length);
                    fs.Write(chunk, 0, chunk.Length);
                    fs.Flush();
                }
                else if (fs.CanRead)
                {
                    fs.Seek(-*(int*)(pf + 4), SeekOrigin.Current);
                }
            }
            catch (IOException)
            {
                return -1;
            }
            bool owned = *(int*)(pf + 16) != 0 && start == buf && mode != 4;
            if (*(int*)(pf + 16) != 0 && !owned)
            {
                free(start);
            }
            owned |= mode != 4 && buf == null;
            buf = mode == 4 ? (sbyte*)(pf + 28) : buf == null ? (sbyte*)malloc(size) : buf;
            *(int*)pf = (int)buf;
            *(int*)(pf + 4) = fs.CanWrite ? (mode == 4 ? 1 : (int)size) : 0;
            *(int*)(pf + 8) = (int)buf;
            *(int*)(pf + 12) = mode == 4 ? 1 : (int)size;
            *(int*)(pf + 16) = owned ? 1 : 0;
            *(int*)(pf + 20) = mode;
        }
        return 0;
    }

    internal unsafe static int fgetc(_iobuf* f)
    {
        IntPtr pf = (IntPtr)f;
        if (!CrtFiles.TryGetValue((int)f, out FileStream fs) || !fs.CanRead)
        {
            return -1;
        }
        lock (fs)
        {
            if (*(int*)(pf + 4) <= 0)
            {
                byte[] chunk = new byte[*(int*)(pf + 12)];
                *(int*)pf = *(int*)(pf + 8);
                *(int*)(pf + 4) = fs.Read(chunk, 0, chunk.Length);
                Marshal.Copy(chunk, 0, (IntPtr)(*(int*)pf), *(int*)(pf + 4));
                if (*(int*)(pf + 4) == 0)
                {
                    return -1;
                }
            }
            byte* next = (byte*)*(int*)pf;
            *(int*)pf = (int)(next + 1);
            *(int*)(pf + 4) -= 1;
            return *next;
        }
    }

    internal unsafe static int fputc(int c, _iobuf* f)
    {
        IntPtr pf = (IntPtr)f;
        if (!CrtFiles.TryGetValue((int)f, out FileStream fs) || !fs.CanWrite)
        {
            return -1;
        }
        lock (fs)
        {
            sbyte* buf = (sbyte*)*(int*)(pf + 8);
            int mode = *(int*)(pf + 20);
            uint size = (uint)*(int*)(pf + 12);
            if (*(int*)(pf + 4) <= 0 && setvbuf(f, buf, mode, size) != 0)
            {
                return -1;
            }
            byte* next = (byte*)*(int*)pf;
            *next = (byte)c;
            *(int*)pf = (int)(next + 1);
            // Mode 64 (_IOLBF) flushes at each newline here, whereas the Windows C runtime treats
            // _IOLBF as full buffering.
            bool flush = --*(int*)(pf + 4) == 0 || (mode == 64 && (byte)c == '\n');
            return flush && setvbuf(f, buf, mode, size) != 0 ? -1 : (byte)c;
        }
    }

    internal unsafe static int ungetc(int c, _iobuf* f)
    {
        IntPtr pf = (IntPtr)f;
        if (c == -1 || !CrtFiles.TryGetValue((int)f, out FileStream fs) || !fs.CanRead)
        {
            return -1;
        }
        lock (fs)
        {
            byte* next = (byte*)*(int*)pf, start = (byte*)*(int*)(pf + 8);
            int left = *(int*)(pf + 4);
            if (next == start && left != 0)
            {
                return -1;
            }
            next = next == start ? next + 1 : next; // an empty buffer takes it at its base
            *--next = (byte)c;
            *(int*)pf = (int)next;
            *(int*)(pf + 4) = left + 1;
            return (byte)c;
        }
    }

    internal unsafe static int fclose(_iobuf* f)
    {
        if (!CrtFiles.TryGetValue((int)f, out FileStream fs))
        {
            return -1;
        }
        int result;
        lock (fs)
        {
            result = setvbuf(f, null, 4, 0u);
            fs.Dispose();
            CrtFiles.TryRemove((int)f, out _);
        }
        delete(f);
        return result;
    }

    internal unsafe static void _lock_file(_iobuf* f) { Monitor.Enter(CrtFiles[(int)f]); }
    internal unsafe static void _unlock_file(_iobuf* f) { Monitor.Exit(CrtFiles[(int)f]); }

    internal unsafe static int* _errno()
    {
        if (CrtErrno == null)
        {
            CrtErrno = (int*)malloc(4u);
            *CrtErrno = 0;
        }
        return CrtErrno;
    }

    // The handles of LC_ALL, LC_COLLATE, LC_CTYPE, LC_MONETARY, LC_NUMERIC, LC_TIME: 0 is the "C" locale.
    internal unsafe static uint* ___lc_handle_func()
    {
        lock (CrtHeapLock)
        {
            if (CrtLocaleTable == IntPtr.Zero)
            {
                CrtLocaleTable = (IntPtr)malloc(24u);
                Marshal.Copy(new byte[24], 0, CrtLocaleTable, 24);
            }
            return (uint*)CrtLocaleTable;
        }
    }

    internal static uint ___lc_collate_cp_func()
    {
        uint lcid;
        unsafe
        {
            lcid = ___lc_handle_func()[1];
        }
        return lcid == 0 ? 0u : (uint)CultureInfo.GetCultureInfo((int)lcid).TextInfo.ANSICodePage;
    }

    internal unsafe static int __crtCompareStringA(void* plocinfo, uint lcid, uint flags, sbyte* s1, int n1, sbyte* s2, int n2, int codePage)
    {
        try
        {
            Encoding encoding = codePage == 0 ? Encoding.Default : Encoding.GetEncoding(codePage);
            string a = new string(s1, 0, n1, encoding), b = new string(s2, 0, n2, encoding);
            fixed (char* p = a, q = b)
            {
                return __crtCompareStringW(lcid, flags, p, a.Length, q, b.Length);
            }
        }
        catch (Exception e) when (e is ArgumentException || e is NotSupportedException)
        {
            return 0;
        }
    }

    // 4096 is SORT_STRINGSORT
    internal unsafe static int __crtCompareStringW(uint lcid, uint flags, char* s1, int n1, char* s2, int n2)
    {
        try
        {
            // Only SORT_STRINGSORT is read from flags. Others, such as NORM_IGNORECASE (1), are
            // ignored here, whereas CompareString honours them.
            CompareOptions options = (flags & 4096) != 0 ? CompareOptions.StringSort : CompareOptions.None;
            return Math.Sign(CultureInfo.GetCultureInfo((int)lcid).CompareInfo.Compare(new string(s1, 0, n1), new string(s2, 0, n2), options)) + 2;
        }
        catch (ArgumentException)
        {
            return 0;
        }
    }

    internal unsafe static int __crtLCMapStringA(void* plocinfo, uint lcid, uint flags, sbyte* src, int n, sbyte* dst, int dstCount, int codePage, int bError)
    {
        try
        {
            string text = new string(src, 0, n, codePage == 0 ? Encoding.Default : Encoding.GetEncoding(codePage));
            fixed (char* p = text)
            {
                return __crtLCMapStringW(lcid, flags, p, text.Length, (char*)dst, dstCount);
            }
        }
        catch (Exception e) when (e is ArgumentException || e is NotSupportedException)
        {
            return 0;
        }
    }

    // LCMAP_SORTKEY (1024): the key's bytes and the 0 that ends it, counted in bytes; a dstCount of 0
    // asks for the count only, a smaller one fails
    internal unsafe static int __crtLCMapStringW(uint lcid, uint flags, char* src, int n, char* dst, int dstCount)
    {
        try
        {
            // Only LCMAP_SORTKEY is served. Any other mapping, such as LCMAP_LOWERCASE or
            // LCMAP_UPPERCASE, returns 0 here, whereas LCMapString performs it.
            if ((flags & 1024) == 0)
            {
                return 0;
            }
            byte[] key = CultureInfo.GetCultureInfo((int)lcid).CompareInfo.GetSortKey(new string(src, 0, n)).KeyData;
            if (dstCount > key.Length)
            {
                Marshal.Copy(key, 0, (IntPtr)dst, key.Length);
                ((byte*)dst)[key.Length] = 0;
            }
            return dstCount == 0 || dstCount > key.Length ? key.Length + 1 : 0;
        }
        catch (ArgumentException)
        {
            return 0;
        }
    }
}
