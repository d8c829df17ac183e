/*
 * Implements the string, vector, map and stream operations the rest of Module1 calls, over raw
 * 32-bit layouts reached through fixed byte offsets. Strings are 28-byte objects with size at +16
 * and capacity at +20. GetStringData picks inline or heap characters from the capacity,
 * ReserveString grows them, and the assign, find and compare routines build on those two. The
 * three maps share one red-black tree: InitTreeHead creates the head first, each map's lower-bound
 * search picks the spot, and LinkTreeNode with RotateTreeNode links and rebalances, discarding
 * duplicate keys. Stream helpers peek a FILE through ungetc and turn state bits into exceptions,
 * while lazy singletons, the standard-stream list and every _Mutex share one monitor.
 */
using System;
using System.Collections.Generic;
using System.Threading;

// The parts of the MSVC C++ library (string, vector, map, iostreams) that GLA-Merge
// was built with and calls, over the same 32-bit layouts.
internal partial class Module1
{
    /// <summary>
    /// Addresses of two lazily allocated objects, kept as ints like every pointer here; zero means
    /// not yet created, and both are set only under MutexLock.
    /// </summary>
    internal static int GlobalLocale, IostreamCategory;
    /// <summary>
    /// Holds the addresses of registered ios_base objects; a stream's position in this list, plus
    /// one, becomes the index written at its +4.
    /// </summary>
    internal static readonly List<int> StandardStreams = new List<int>();
    /// <summary>
    /// The one monitor behind the lazy singletons, the standard-stream list and every _Mutex passed
    /// to EnterMutex.
    /// </summary>
    internal static readonly object MutexLock = new object();

    // std::string: +0 inline characters, or their buffer once the capacity (+20) reaches 16; +16 size
    internal unsafe static sbyte* GetStringData(std.basic_string* c)
    {
        // Capacity 15 means the characters sit in the object's first 16 bytes (15 plus the
        // terminator); capacity 16 or more means those bytes hold a heap pointer instead.
        return 16u <= *(uint*)((IntPtr)c + 20) ? (sbyte*)(*(int*)c) : (sbyte*)c;
    }

    /// <summary>
    /// Only grows, never shrinks; size and contents, terminator included, are kept, and the caller
    /// writes past the old end.
    /// </summary>
    internal unsafe static void ReserveString(std.basic_string* c, uint _Newsize)
    {
        uint capacity = *(uint*)((IntPtr)c + 20);
        if (_Newsize <= capacity)
        {
            return;
        }
        // Takes the larger of rounding up to a multiple of 16 minus one and growing by half:
        // capacity 15 with a request for 20 gives max(31, 22) = 31, so 32 bytes are allocated to
        // hold the terminator.
        uint newCapacity = Math.Max(_Newsize | 15u, capacity + capacity / 2u);
        sbyte* buffer = (sbyte*)@new(newCapacity + 1u);
        // Copies size+1 bytes to carry the terminator. It reads through GetStringData while the
        // capacity field still holds the old value, which is what lets it find the old inline or
        // heap characters.
        memcpy(buffer, GetStringData(c), *(uint*)((IntPtr)c + 16) + 1u);
        // Only a heap buffer is freed; inline characters live inside the object itself.
        if (16u <= capacity)
        {
            delete((void*)(*(int*)c));
        }
        *(int*)c = (int)buffer;
        *(uint*)((IntPtr)c + 20) = newCapacity;
    }

    /// <summary>
    /// Frees a heap buffer only when the capacity shows one, then assigns zero characters through
    /// AssignStringRange.
    /// </summary>
    internal unsafe static void ReleaseString(std.basic_string* c)
    {
        if (16u <= *(uint*)((IntPtr)c + 20))
        {
            delete((void*)(*(int*)c));
        }
        AssignStringRange(c, null, 0u);
    }

    // append _Count characters
    internal unsafe static std.basic_string* AppendString(std.basic_string* c, sbyte* _Ptr, uint _Count)
    {
        uint size = *(uint*)((IntPtr)c + 16);
        // Reserves before taking the data pointer, because growing can move the characters from
        // the inline bytes to a new heap buffer.
        ReserveString(c, size + _Count);
        sbyte* text = GetStringData(c) + size;
        // Copies byte by byte in ascending order, then writes the terminator one past the new end;
        // with _Count 0 only the terminator is rewritten.
        for (uint i = 0u; i < _Count; i++)
        {
            text[i] = _Ptr[i];
        }
        text[_Count] = 0;
        *(uint*)((IntPtr)c + 16) = size + _Count;
        return c;
    }

    // assign _Count characters (they may lie in this string's own buffer)
    internal unsafe static std.basic_string* CopyCString(std.basic_string* c, sbyte* _Ptr, uint _Count)
    {
        *(int*)((IntPtr)c + 16) = 0;
        // Zeroing the size first makes the reserve ask only for _Count. When the source lies
        // inside this string, _Count is at most the old size and so at most the capacity, so
        // nothing is reallocated. AppendString's ascending copy then writes each byte at or before
        // the one it reads.
        return AppendString(c, _Ptr, _Count);
    }

    // assign _Count characters of _Right from _Roff
    internal unsafe static std.basic_string* CopyStringRange(std.basic_string* c, std.basic_string* _Right, uint _Roff, uint _Count)
    {
        uint size = *(uint*)((IntPtr)_Right + 16);
        // The count is clipped to what remains after _Roff: size 10, _Roff 4 and _Count
        // uint.MaxValue copy 6 characters.
        return CopyCString(c, GetStringData(_Right) + _Roff, Math.Min(_Count, size - _Roff));
    }

    /// <summary>
    /// A nonzero CompareBuffers result over the common length is returned as it is; otherwise the
    /// lengths decide. For example, "abc" against "ab" compares 2 equal bytes, then 3.CompareTo(2)
    /// gives 1.
    /// </summary>
    internal unsafe static int CompareStrings(std.basic_string* c, uint _Off, uint _N0, sbyte* _Ptr, uint _Count)
    {
        uint length = Math.Min(_N0, *(uint*)((IntPtr)c + 16) - _Off);
        int result = CompareBuffers(GetStringData(c) + _Off, _Ptr, Math.Min(length, _Count));
        return result != 0 ? result : length.CompareTo(_Count);
    }

    // find
    internal unsafe static uint FindSubstring(std.basic_string* c, sbyte* _Ptr, uint _Off, uint _Count)
    {
        uint size = *(uint*)((IntPtr)c + 16);
        // i <= size is tested first so size - i cannot wrap. With size 5 and _Count 2 the starts
        // tried run from _Off up to 3; a miss returns uint.MaxValue, the npos value.
        for (uint i = _Off; i <= size && _Count <= size - i; i++)
        {
            if (CompareBuffers(GetStringData(c) + i, _Ptr, _Count) == 0)
            {
                return i;
            }
        }
        return uint.MaxValue;
    }

    // rfind
    internal unsafe static uint ReverseFindSubstring(std.basic_string* c, sbyte* _Ptr, uint _Off, uint _Count)
    {
        uint size = *(uint*)((IntPtr)c + 16);
        // A pattern longer than the string cannot match, and without this test size - _Count would
        // wrap.
        if (_Count <= size)
        {
            // Starts at the last position where _Count characters still fit, or at _Off if that is
            // earlier, and walks down; decrementing past 0 wraps to uint.MaxValue, which ends the
            // loop. Size 5, _Count 2 and _Off uint.MaxValue try 3, 2, 1, 0.
            for (uint i = Math.Min(_Off, size - _Count); i != uint.MaxValue; i--)
            {
                if (CompareBuffers(GetStringData(c) + i, _Ptr, _Count) == 0)
                {
                    return i;
                }
            }
        }
        return uint.MaxValue;
    }

    // find_first_of
    internal unsafe static uint FindFirstOfChars(std.basic_string* c, sbyte* _Ptr, uint _Off, uint _Count)
    {
        // Each character from _Off on is looked up in the _Count-byte set; a non-null result from
        // FindCharInBuffer means it belongs to the set.
        for (uint i = _Off; i < *(uint*)((IntPtr)c + 16); i++)
        {
            if (FindCharInBuffer(_Ptr, _Count, GetStringData(c) + i) != null)
            {
                return i;
            }
        }
        return uint.MaxValue;
    }

    // find_last_of
    internal unsafe static uint FindLastOfChars(std.basic_string* c, sbyte* _Ptr, uint _Off, uint _Count)
    {
        uint size = *(uint*)((IntPtr)c + 16);
        // For an empty string size - 1 wraps to uint.MaxValue, so the size != 0 test stops the
        // loop before any read; otherwise the walk runs down to 0 and ends when the index wraps.
        for (uint i = Math.Min(_Off, size - 1u); size != 0u && i != uint.MaxValue; i--)
        {
            if (FindCharInBuffer(_Ptr, _Count, GetStringData(c) + i) != null)
            {
                return i;
            }
        }
        return uint.MaxValue;
    }

    // operator>>(istream&, string&): one word; the istream's basic_ios lies where its vbtable says
    internal unsafe static std.basic_istream* ReadWord(std.basic_istream* _Istr, std.basic_string* _Str)
    {
        // The istream's first word points at its virtual base table, whose entry at +4 is the
        // offset from the istream to its basic_ios.
        std.basic_ios* ios = (std.basic_ios*)((IntPtr)_Istr + *(int*)((IntPtr)(*(int*)_Istr) + 4));
        std.basic_streambuf* streambuf = GetStreamBuf(ios);
        // Characters are peeked through the streambuf but consumed with fgetc directly on the FILE
        // kept at its +84.
        _iobuf* file = (_iobuf*)(*(int*)((IntPtr)streambuf + 84));
        // Empties the target first, so a read that finds no word leaves an empty string.
        CopyCString(_Str, null, 0u);
        int ch;
        // Skips space and codes 9 to 13 (tab, newline, vertical tab, form feed, carriage return).
        // The unsigned test turns values below 9, including -1 at end of file, into huge numbers
        // that fail it.
        while ((ch = PeekStreamChar(streambuf)) == 32 || (uint)(ch - 9) < 5u)
        {
            fgetc(file);
        }
        // Takes one character at a time until end of file or the next whitespace, which stays
        // unread.
        for (; ch != -1 && ch != 32 && (uint)(ch - 9) >= 5u; ch = PeekStreamChar(streambuf))
        {
            sbyte value = (sbyte)ch;
            AppendString(_Str, &value, 1u);
            fgetc(file);
        }
        // In the bit values SetIosState names, 1 is eofbit and 2 is failbit. Input "ab" followed
        // by end of file sets 1; only whitespace before the end sets 3.
        SetIosStateWithReraise(ios, (ch == -1 ? 1 : 0) | (*(int*)((IntPtr)_Str + 16) == 0 ? 2 : 0), false);
        return _Istr;
    }

    // basic_streambuf::sgetc over this program's filebufs: the next character of their FILE, left in place
    internal unsafe static int PeekStreamChar(std.basic_streambuf* c)
    {
        // A null streambuf or FILE counts as end of file.
        _iobuf* file = c == null ? null : (_iobuf*)(*(int*)((IntPtr)c + 84));
        int ch = file == null ? -1 : fgetc(file);
        // ungetc pushes the character back and returns it, so the stream position is unchanged; a
        // failed push-back also yields -1.
        return ch == -1 ? -1 : ungetc(ch, file);
    }

    // istreambuf_iterator<char>::_Peek: +0 streambuf, null at the end; +4 got; +5 the character
    internal unsafe static void PeekNarrowChar(std.istreambuf_iterator* c)
    {
        // Reaching end of file drops the streambuf, so later peeks see no stream. The byte at +5
        // then holds (sbyte)-1, and the flag at +4 is set in both cases.
        int ch = PeekStreamChar((std.basic_streambuf*)(*(int*)c));
        if (ch == -1)
        {
            *(int*)c = 0;
        }
        *(sbyte*)((IntPtr)c + 5) = (sbyte)ch;
        *(sbyte*)((IntPtr)c + 4) = 1;
    }

    // istreambuf_iterator<wchar_t>::_Peek: the character at +6
    internal unsafe static void PeekWideChar(std.istreambuf_iterator_wchar* c)
    {
        // Casting through byte keeps bytes 0x80 to 0xFF as 128 to 255 instead of sign-extending
        // them; at end of file the stored character is 0xFF, and the null streambuf marks the end.
        int ch = PeekStreamChar((std.basic_streambuf*)(*(int*)c));
        if (ch == -1)
        {
            *(int*)c = 0;
        }
        *(char*)((IntPtr)c + 6) = (char)(byte)ch;
        *(sbyte*)((IntPtr)c + 4) = 1;
    }

    // ios_base::clear: the state at +12, the exception mask at +16
    internal unsafe static void SetIosState(std.ios_base* c, int _State, bool _Reraise)
    {
        *(int*)((IntPtr)c + 12) = _State & 23;
        // Only bits in 23 (1, 2, 4 and 16) are kept, and the state is stored before any throw, so
        // it stays set even if the exception is caught. State 3 with mask 2 gives failing 2 and
        // the failbit message.
        int failing = _State & 23 & *(int*)((IntPtr)c + 16);
        if (failing != 0)
        {
            // When several bits fail, badbit (4) wins over failbit (2), which wins over eofbit
            // (1).
            throw new System.IO.IOException((failing & 4) != 0 ? "ios_base::badbit set" : (failing & 2) != 0 ? "ios_base::failbit set" : "ios_base::eofbit set");
        }
    }

    /// <summary>
    /// Returns the byte unchanged; no locale is consulted.
    /// </summary>
    internal unsafe static sbyte WidenChar(std.basic_ios* c, sbyte _Byte)
    {
        return _Byte;
    }

    // ios_base::_Addstd: its index among the standard streams at +4
    internal unsafe static void AddStandardStream(std.ios_base* c)
    {
        // Registering the same stream again finds it already listed and keeps its first index. The
        // first stream registered gets 1.
        lock (MutexLock)
        {
            if (!StandardStreams.Contains((int)c))
            {
                StandardStreams.Add((int)c);
            }
            *(int*)((IntPtr)c + 4) = StandardStreams.IndexOf((int)c) + 1;
        }
    }

    // basic_streambuf::_Init: the indirect pointers (+16..+52) at its own slots (+8..+44), all empty
    internal unsafe static void ResetStreamPointers(std.basic_streambuf* c)
    {
        // Each of the six slots is zeroed and the pointer 8 bytes after it is aimed at it. Every
        // indirect pointer (+16, +20, +32, +36, +48, +52) therefore reads through to a null buffer
        // pointer.
        foreach (int slot in new int[] { 8, 12, 24, 28, 40, 44 })
        {
            *(int*)((IntPtr)c + slot) = 0;
            *(int*)((IntPtr)c + slot + 8) = (int)((IntPtr)c + slot);
        }
    }

    // basic_filebuf::_Endwrite: without a codecvt (+68 stays 0 here) there is nothing to unshift
    internal unsafe static bool EndWrite(std.basic_filebuf* c)
    {
        *(sbyte*)((IntPtr)c + 73) = 0;
        // Clears the byte at +73 and reports success in every case.
        return true;
    }

    // the global locale: one _Locimp, a facet with its reference count at +4
    internal unsafe static int InitGlobalLocale()
    {
        // The lock makes concurrent first calls create a single object; every later call returns
        // the same address.
        lock (MutexLock)
        {
            if (GlobalLocale == 0)
            {
                // Eight bytes with a starting reference count of 1 at +4.
                GlobalLocale = (int)@new(8u);
                *(int*)((IntPtr)GlobalLocale + 4) = 1;
            }
            return GlobalLocale;
        }
    }

    internal unsafe static std.locale.facet* GetGlobalLocale()
    {
        // Goes through InitGlobalLocale, so the first call allocates.
        return (std.locale.facet*)InitGlobalLocale();
    }

    internal unsafe static void AddFacetReference(std.locale.facet* c)
    {
        // Atomic, so references can be added from several threads without taking MutexLock.
        Interlocked.Increment(ref *(int*)((IntPtr)c + 4));
    }

    internal unsafe static std.error_category* GetIostreamCategory()
    {
        lock (MutexLock)
        {
            if (IostreamCategory == 0)
            {
                // Same once-only pattern as the locale: four zeroed bytes, created on first
                // request.
                IostreamCategory = (int)@new(4u);
                *(int*)IostreamCategory = 0;
            }
            return (std.error_category*)IostreamCategory;
        }
    }

    /// <summary>
    /// Every _Mutex maps onto the single MutexLock, whatever c points at, so they all exclude one
    /// another. Monitor is reentrant, and each Enter must be matched by a Monitor.Exit on the same
    /// thread.
    /// </summary>
    internal unsafe static void EnterMutex(std._Mutex* c)
    {
        Monitor.Enter(MutexLock);
    }

    // vector<string>: +0 first, +4 last, +8 end of storage; strings move bitwise
    internal unsafe static void GrowStringVector(std.StringVector* c, uint _Count)
    {
        // Counts in 28-byte elements, taken from the byte distances between first, last and end of
        // storage.
        uint size = (uint)((*(int*)((IntPtr)c + 4) - *(int*)c) / 28);
        uint capacity = (uint)((*(int*)((IntPtr)c + 8) - *(int*)c) / 28);
        if (size + _Count <= capacity)
        {
            return;
        }
        // Takes the larger of what is needed and one and a half times the old capacity: 4 elements
        // with capacity 4 and a request for 1 more give max(5, 6) = 6.
        capacity = Math.Max(size + _Count, capacity + capacity / 2u);
        void* array = @new(capacity * 28u);
        if (*(int*)c != 0)
        {
            // A bitwise copy works as a move because GetStringData recomputes the inline address
            // from the object each time, so no string points at its own bytes. The old block is
            // then freed without releasing the strings, whose buffers now belong to the copies.
            // Last keeps the same element count, so the new room lies past it, unconstructed.
            memcpy(array, (void*)(*(int*)c), size * 28u);
            delete((void*)(*(int*)c));
        }
        *(int*)c = (int)array;
        *(int*)((IntPtr)c + 4) = (int)array + (int)size * 28;
        *(int*)((IntPtr)c + 8) = (int)array + (int)capacity * 28;
    }

    internal unsafe static void CopyStringVector(std.StringVector* dst, std.StringVector* src)
    {
        // Capacity is set to exactly the source's byte size; an empty source allocates nothing.
        int bytes = *(int*)((IntPtr)src + 4) - *(int*)src;
        void* array = bytes == 0 ? null : @new((uint)bytes);
        *(int*)dst = (int)array;
        *(int*)((IntPtr)dst + 4) = (int)CopyRangeWithAllocator(dst, (std.basic_string*)(*(int*)src), (std.basic_string*)(*(int*)((IntPtr)src + 4)), (std.basic_string*)array);
        *(int*)((IntPtr)dst + 8) = (int)array + bytes;
    }

    internal unsafe static std.basic_string* ConstructStringCopies(std.basic_string* _First, std.basic_string* _Last, std.basic_string* _Dest, std.StringVector.allocator_type* _Al, std._Nonscalar_ptr_iterator_tag _Tag)
    {
        // Advances both pointers by 28 bytes per string and returns the destination end, one past
        // the last string built.
        for (; _First != _Last; _First = (std.basic_string*)((IntPtr)_First + 28), _Dest = (std.basic_string*)((IntPtr)_Dest + 28))
        {
            ConstructStringInPlace(_Dest, _First);
        }
        return _Dest;
    }

    internal unsafe static void ReleaseStringVector(std.StringVector* c)
    {
        // Releases each string before the block is freed, since freeing the block alone would
        // leave long strings' heap buffers allocated.
        for (int text = *(int*)c; text != *(int*)((IntPtr)c + 4); text += 28)
        {
            ReleaseString((std.basic_string*)text);
        }
        delete((void*)(*(int*)c));
        InitEmptyVector((std.FrameVector._Vector_val*)c, null);
    }

    // vector<Frame_s>, 12-byte elements
    internal unsafe static void InsertFrameAt(std.FrameVector* c, std.FrameVector.iterator* _Ptr, std.FrameVector.const_iterator _Where, Ghoul2.Frame_s* _Val)
    {
        // Turns the position into an index before any reallocation, because _Where points into the
        // old block that ReleaseBuffer gives up.
        uint index = (uint)((*(int*)&_Where - *(int*)c) / 12);
        // Copies the value first, since _Val may point into the vector itself.
        Ghoul2.Frame_s value = *_Val;
        uint size = GetElementCount(c);
        // A full vector moves to a block of CalculateGrowth's size, and its 12-byte frames are
        // copied bitwise.
        if (size == GetCapacity(c))
        {
            uint capacity = CalculateGrowth(c, size + 1u);
            Ghoul2.Frame_s* array = (Ghoul2.Frame_s*)@new(capacity * 12u);
            Ghoul2.Frame_s* last = CopyRange(GetFrameAt(c, 0u), GetFrameAt(c, size), array, (std.FrameVector.allocator_type*)((IntPtr)c + 12));
            ReleaseBuffer(c);
            *(int*)c = (int)array;
            *(int*)((IntPtr)c + 4) = (int)last;
            *(int*)((IntPtr)c + 8) = (int)array + (int)capacity * 12;
        }
        // The new frame is built at the end, then rotated into place. Inserting at index 1 into 3
        // frames appends at 3; rotating [1,3) with [3,4) puts it at 1 and shifts old frames 1 and
        // 2 to 2 and 3.
        FillRange(GetFrameAt(c, size), 1u, &value, (std.FrameVector.allocator_type*)((IntPtr)c + 12));
        *(int*)((IntPtr)c + 4) += 12;
        RotateRange(GetFrameAt(c, index), GetFrameAt(c, size), GetFrameAt(c, size + 1u), null, null);
        *(int*)_Ptr = (int)GetFrameAt(c, index);
    }

    internal unsafe static void FillRangeWithTag(Ghoul2.Frame_s* _First, uint _Count, Ghoul2.Frame_s* _Val, std.FrameVector.allocator_type* _Al, Ghoul2.Frame_s* _Valty, std._Nonscalar_ptr_iterator_tag _Tag)
    {
        // Writes _Count bitwise copies of the 12-byte value.
        for (uint i = 0u; i < _Count; i++)
        {
            memcpy((void*)((IntPtr)_First + (int)i * 12), _Val, 12u);
        }
    }

    internal unsafe static Ghoul2.Frame_s* CopyRangeWithTag(Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Last, Ghoul2.Frame_s* _Dest, std.FrameVector.allocator_type* _Al, Ghoul2.Frame_s* _Valty, std._Nonscalar_ptr_iterator_tag _Tag)
    {
        // Copies forward, so overlapping ranges work only when _Dest lies at or before _First;
        // returns the destination end.
        for (; _First != _Last; _First = (Ghoul2.Frame_s*)((IntPtr)_First + 12), _Dest = (Ghoul2.Frame_s*)((IntPtr)_Dest + 12))
        {
            memcpy(_Dest, _First, 12u);
        }
        return _Dest;
    }

    // std::rotate: [_Mid, _Last) moves to _First, [_First, _Mid) after it
    internal unsafe static void RotateRange(Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Mid, Ghoul2.Frame_s* _Last, int* _Dist, Ghoul2.Frame_s* _Valty)
    {
        // Measures the head in bytes; an empty head or tail needs no work.
        int head = (int)((byte*)_Mid - (byte*)_First);
        if (head == 0 || _Mid == _Last)
        {
            return;
        }
        // The head goes to a temporary block, the tail slides down to _First (a forward copy,
        // which works since the destination lies before the source), and the head follows the
        // tail's new end. Frames A B C D with _Mid at C become C D A B.
        Ghoul2.Frame_s* saved = (Ghoul2.Frame_s*)@new((uint)head);
        CopyRange(_First, _Mid, saved, null);
        CopyRange(saved, (Ghoul2.Frame_s*)((IntPtr)saved + head), CopyRange(_Mid, _Last, _First, null), null);
        delete(saved);
    }

    // std::map's red-black tree: nodes +0 left, +4 parent, +8 right, +12 value, a colour byte
    // (0 red, 1 black) at colorAt and the is-nil byte after it; nil links point at the head node,
    // whose parent is the root, left the leftmost and right the rightmost node
    internal unsafe static void InitTreeHead(void* map, uint nodeSize, int colorAt)
    {
        // The head is marked black and nil. Its black colour stops the insert fix-up when it
        // climbs to the root, because the root's parent is the head.
        IntPtr head = (IntPtr)@new(nodeSize);
        *(sbyte*)(head + colorAt) = 1;
        *(sbyte*)(head + colorAt + 1) = 1;
        *(int*)((IntPtr)map + 4) = (int)head;
        // The map keeps the head at +4 and its element count at +8.
        ResetTreeHead(map);
    }

    internal unsafe static void ResetTreeHead(void* map)
    {
        // Pointing all three head links at the head itself is the empty-tree state.
        int head = *(int*)((IntPtr)map + 4);
        *(int*)head = head;
        *(int*)(head + 4) = head;
        *(int*)(head + 8) = head;
        *(int*)((IntPtr)map + 8) = 0;
    }

    // links node in just before where (a lower bound of its key) and rebalances
    internal unsafe static IntPtr LinkTreeNode(void* map, IntPtr where, IntPtr node, int colorAt)
    {
        IntPtr head = (IntPtr)(*(int*)((IntPtr)map + 4));
        IntPtr parent = where;
        bool addLeft = true;
        // In an empty tree the node becomes the root under the head.
        if (*(int*)(head + 4) == (int)head)
        {
            parent = head;
        }
        else if (where == head)
        {
            // Inserting past the largest key makes the node the right child of the rightmost node.
            parent = (IntPtr)(*(int*)(head + 8));
            addLeft = false;
        }
        else if (*(int*)where != (int)head)
        {
            // When where has a left subtree, its in-order predecessor (the rightmost node of that
            // subtree) has a free right link, so the node goes there; otherwise it becomes where's
            // left child.
            for (parent = (IntPtr)(*(int*)where); *(int*)(parent + 8) != (int)head; parent = (IntPtr)(*(int*)(parent + 8)))
            {
            }
            addLeft = false;
        }
        *(int*)node = (int)head;
        *(int*)(node + 4) = (int)parent;
        *(int*)(node + 8) = (int)head;
        *(short*)(node + colorAt) = 0;
        // The short write above clears both the colour and the is-nil byte, making the node red
        // and real. Without a root the node becomes root, leftmost and rightmost at once.
        // Otherwise it takes the chosen link and replaces the head's leftmost or rightmost entry
        // when its parent held that place on the joining side.
        if (parent == head)
        {
            *(int*)head = *(int*)(head + 4) = *(int*)(head + 8) = (int)node;
        }
        else
        {
            *(int*)(parent + (addLeft ? 0 : 8)) = (int)node;
            if (*(int*)(head + (addLeft ? 0 : 8)) == (int)parent)
            {
                *(int*)(head + (addLeft ? 0 : 8)) = (int)node;
            }
        }
        *(int*)((IntPtr)map + 8) += 1;
        // Fix-up runs while the parent is red; the head is black, so it stops at a node whose
        // parent is the head.
        for (IntPtr x = node; *(sbyte*)((IntPtr)(*(int*)(x + 4)) + colorAt) == 0;)
        {
            IntPtr up = (IntPtr)(*(int*)(x + 4));
            IntPtr grand = (IntPtr)(*(int*)(up + 4));
            bool upLeft = *(int*)grand == (int)up;
            // The uncle may be the head standing for a missing child; its black colour sends that
            // case to the rotations.
            IntPtr uncle = (IntPtr)(*(int*)(grand + (upLeft ? 8 : 0)));
            // With a red uncle, parent and uncle turn black and the grandparent red, and the check
            // moves two levels up.
            if (*(sbyte*)(uncle + colorAt) == 0)
            {
                *(sbyte*)(up + colorAt) = 1;
                *(sbyte*)(uncle + colorAt) = 1;
                *(sbyte*)(grand + colorAt) = 0;
                x = grand;
                continue;
            }
            // An inner grandchild (a right child of a left parent, or the reverse) is first
            // rotated outward, so one rotation at the grandparent finishes the job.
            if (*(int*)(up + (upLeft ? 8 : 0)) == (int)x)
            {
                x = up;
                RotateTreeNode(head, x, upLeft);
            }
            up = (IntPtr)(*(int*)(x + 4));
            grand = (IntPtr)(*(int*)(up + 4));
            *(sbyte*)(up + colorAt) = 1;
            *(sbyte*)(grand + colorAt) = 0;
            // After this the subtree's top is black, so the loop ends.
            RotateTreeNode(head, grand, !upLeft);
        }
        *(sbyte*)((IntPtr)(*(int*)(head + 4)) + colorAt) = 1;
        // The root is made black after every insert, which also covers recolouring that reached
        // it.
        return node;
    }

    // a left rotation lifts x's right child into its place, a right rotation its left child
    internal unsafe static void RotateTreeNode(IntPtr head, IntPtr x, bool left)
    {
        // near is the link y comes from and far the opposite one. With left true, y is x's right
        // child, and y's left subtree becomes x's new right subtree.
        int near = left ? 8 : 0;
        int far = left ? 0 : 8;
        IntPtr y = (IntPtr)(*(int*)(x + near));
        IntPtr inner = (IntPtr)(*(int*)(y + far));
        *(int*)(x + near) = (int)inner;
        // The head stands for a missing child and must not receive a parent link.
        if (inner != head)
        {
            *(int*)(inner + 4) = (int)x;
        }
        IntPtr parent = (IntPtr)(*(int*)(x + 4));
        *(int*)(y + 4) = (int)parent;
        // When x was the root the head's parent link moves to y; otherwise x's parent points at y
        // on the same side. In-order order is unchanged, so leftmost and rightmost stay valid.
        if (*(int*)(head + 4) == (int)x)
        {
            *(int*)(head + 4) = (int)y;
        }
        else
        {
            *(int*)(parent + (*(int*)parent == (int)x ? 0 : 8)) = (int)y;
        }
        *(int*)(y + far) = (int)x;
        *(int*)(x + 4) = (int)y;
    }

    // map<string, AnimEntry_s>: nodes of 116 bytes, colour at +112; also serves the
    // lower bound of map<string, string>, whose keys stand at +12 too
    internal unsafe static std.AnimEntryMap._Node* FindLowerBoundString(std.AnimEntryMap._Tree* c, std.basic_string* _Keyval)
    {
        // Descends from the root. A node whose key is not less than _Keyval becomes the candidate
        // and the search goes left; otherwise it goes right. The last candidate is the first key
        // not below _Keyval, or the head when every key is smaller.
        IntPtr head = (IntPtr)(*(int*)((IntPtr)c + 4));
        IntPtr where = head;
        for (IntPtr node = (IntPtr)(*(int*)(head + 4)); node != head;)
        {
            bool less = IsLessString(null, (std.basic_string*)(node + 12), _Keyval);
            where = less ? where : node;
            node = (IntPtr)(*(int*)(node + (less ? 8 : 0)));
        }
        return (std.AnimEntryMap._Node*)where;
    }

    // map::operator[]: the entry of that name, a default one added when absent
    internal unsafe static AnimEntry_s* GetAnimEntrySlot(std.AnimEntryMap* c, std.basic_string* _Keyval)
    {
        std.AnimEntryMap.iterator where;
        FindStringKey((std.AnimEntryMap._Tree*)c, &where, _Keyval);
        // The entry is absent when the search ends at the head or at a larger key.
        if (*(int*)&where == *(int*)((IntPtr)c + 4) || IsLessString(null, _Keyval, (std.basic_string*)(*(int*)&where + 12)))
        {
            // A temporary 100-byte pair: the key string at +0, strings at +28 and +72, and the
            // four ints from +56 to +68 zeroed.
            std.AnimEntryMap.value_type* pair = (std.AnimEntryMap.value_type*)@new(100u);
            AssignStringCopy((std.basic_string*)pair, _Keyval);
            AssignStringRange((std.basic_string*)((IntPtr)pair + 28), null, 0u);
            AssignStringRange((std.basic_string*)((IntPtr)pair + 72), null, 0u);
            for (int field = 56; field < 72; field += 4)
            {
                *(int*)((IntPtr)pair + field) = 0;
            }
            // where serves as both hint and output iterator, so afterwards it refers to the entry
            // in the map, new or existing.
            InsertValueAtPosition((std.AnimEntryMap._Tree*)c, &where, *(std.AnimEntryMap.const_iterator*)&where, pair);
            // The temporary's strings are released and its block freed once the insert returns.
            ReleaseAnimEntryPair(pair);
            delete(pair);
        }
        // The value starts 28 bytes into the pair, after the key, and the pair starts at +12 of
        // the node, giving +40.
        return (AnimEntry_s*)(*(int*)&where + 40);
    }

    internal unsafe static void ReleaseAnimEntryPair(std.AnimEntryMap.value_type* c)
    {
        // Only the three strings own memory; this does not free the block itself.
        ReleaseString((std.basic_string*)c);
        ReleaseString((std.basic_string*)((IntPtr)c + 28));
        ReleaseString((std.basic_string*)((IntPtr)c + 72));
    }

    internal unsafe static std.AnimEntryMap._Node* CreateAnimEntryNode(std.AnimEntryMap._Tree_val* c, std.AnimEntryMap.value_type* _Val)
    {
        // 116 bytes: 12 of links, the 100-byte pair, then the colour and is-nil bytes at +112 and
        // +113.
        std.AnimEntryMap._Node* node = (std.AnimEntryMap._Node*)@new(116u);
        ConstructValueFromSource(null, GetNodeValueView(node), _Val);
        return node;
    }

    // insert with a hint: the hint only saves a search, so the node goes where its key belongs
    internal unsafe static void InsertAnimEntryNode(std.AnimEntryMap._Tree* c, std.AnimEntryMap.iterator* e, std.AnimEntryMap.const_iterator _Where, std.AnimEntryMap._Node* _Node)
    {
        IntPtr head = (IntPtr)(*(int*)((IntPtr)c + 4));
        IntPtr where = (IntPtr)FindLowerBoundString(c, GetNodeKey(_Node));
        // A node whose key equals an existing one is discarded, its value released and its memory
        // freed, and e returns the entry already present.
        if (where != head && !IsLessString(null, GetNodeKey(_Node), (std.basic_string*)(where + 12)))
        {
            ReleaseAnimEntryPair(GetNodeValueView(_Node));
            delete(_Node);
        }
        else
        {
            where = LinkTreeNode(c, where, (IntPtr)_Node, 112);
        }
        *(int*)e = (int)where;
    }

    internal unsafe static void CopyAnimEntryPair(std.AnimEntryMap.value_type* dst, std.AnimEntryMap.value_type* src)
    {
        // Copies the key, sets the value's two strings empty, then lets AssignAnimEntry copy the
        // value from +28 of the source.
        AssignStringCopy((std.basic_string*)dst, (std.basic_string*)src);
        AssignStringRange((std.basic_string*)((IntPtr)dst + 28), null, 0u);
        AssignStringRange((std.basic_string*)((IntPtr)dst + 72), null, 0u);
        AssignAnimEntry((AnimEntry_s*)((IntPtr)dst + 28), (AnimEntry_s*)((IntPtr)src + 28));
    }

    internal unsafe static void ClearMap(std.AnimEntryMap._Tree* c)
    {
        // Frees every node from the root down, then resets the head so the map reads as empty with
        // count 0.
        EraseAnimEntryNodes(c, (std.AnimEntryMap._Node*)(*(int*)GetRootLink(c)));
        ResetTreeHead(c);
    }

    internal unsafe static void EraseAnimEntryNodes(std.AnimEntryMap._Tree* c, std.AnimEntryMap._Node* _Rootnode)
    {
        // Recurses into each right subtree but walks left subtrees in the loop, so recursion depth
        // follows right links only.
        while ((int)_Rootnode != *(int*)((IntPtr)c + 4))
        {
            EraseAnimEntryNodes(c, (std.AnimEntryMap._Node*)(*(int*)((IntPtr)_Rootnode + 8)));
            // Saves the left child before the node is freed.
            std.AnimEntryMap._Node* left = (std.AnimEntryMap._Node*)(*(int*)_Rootnode);
            ReleaseAnimEntryPair(GetNodeValueView(_Rootnode));
            delete(_Rootnode);
            _Rootnode = left;
        }
    }

    // iterators hold nothing to release in a release build
    internal unsafe static void ReleaseNodeIterator(std.AnimEntryMap._Tree_unchecked_const_iterator* c)
    {
    }

    /// <summary>
    /// A no-op for the string map's iterators as well.
    /// </summary>
    internal unsafe static void ReleaseNodeIterator(std.StringMap._Tree_unchecked_const_iterator* c)
    {
    }

    internal unsafe static void ReleaseNodeIterator(std.BoneMap._Tree_unchecked_const_iterator* c)
    {
    }

    // map<string, string>: nodes of 72 bytes, colour at +68
    internal unsafe static void ClearStringMap(std.StringMap._Tree* c)
    {
        DestroyTreeSubtree(c, (std.StringMap._Node*)(*(int*)GetRootLink(c)));
        ResetTreeHead(c);
    }

    /// <summary>
    /// Key at +0 and value at +28, each a 28-byte string.
    /// </summary>
    internal unsafe static void ReleaseStringPairBase(std.StringPair._Pair_base* c)
    {
        ReleaseString((std.basic_string*)c);
        ReleaseString((std.basic_string*)((IntPtr)c + 28));
    }

    internal unsafe static void InitStringPairBase(std.StringPair._Pair_base* c, std.basic_string* _Val1, std.basic_string* _Val2)
    {
        AssignStringCopy((std.basic_string*)c, _Val1);
        AssignStringCopy((std.basic_string*)((IntPtr)c + 28), _Val2);
    }

    /// <summary>
    /// The map's value and the pair share one layout, so releasing simply delegates.
    /// </summary>
    internal unsafe static void ReleaseStringMapValue(std.StringMap._Pair_base* c)
    {
        ReleaseStringPairBase((std.StringPair._Pair_base*)c);
    }

    internal unsafe static void InitStringMapValue(std.StringMap.value_type* c, std.StringPair* _Val)
    {
        InitStringPairBase((std.StringPair._Pair_base*)c, (std.basic_string*)_Val, (std.basic_string*)((IntPtr)_Val + 28));
    }

    internal unsafe static std.StringMap._Node* CreateStringMapNode(std.StringMap._Tree_val* c, std.StringPair* _Val)
    {
        // 72 bytes: 12 of links, the 56-byte pair of two strings, and the colour at +68.
        std.StringMap._Node* node = (std.StringMap._Node*)@new(72u);
        ConstructTreeValueFromSource(null, GetTreeNodeValueAddress(node), _Val);
        return node;
    }

    internal unsafe static void InsertStringMapNode(std.StringMap._Tree* c, std.StringMap._Pairib* e, std.StringMap._Node* _Node, bool _Leftish)
    {
        // Reuses the AnimEntryMap lower bound, which works because this map's keys also lie at +12
        // of its nodes.
        IntPtr where = (IntPtr)FindLowerBoundString((std.AnimEntryMap._Tree*)c, GetTreeNodeValue(_Node));
        // Counts as inserted when the search reached the head or stopped at a strictly larger key.
        bool inserted = where == (IntPtr)(*(int*)((IntPtr)c + 4)) || IsLessString(null, GetTreeNodeValue(_Node), (std.basic_string*)(where + 12));
        if (inserted)
        {
            where = LinkTreeNode(c, where, (IntPtr)_Node, 68);
        }
        else
        {
            // For a duplicate, the value is destroyed and the node freed; e gets the existing
            // entry, with false at +4.
            DestroyTreeValueOnly(GetTreeNodeValueAddress(_Node));
            delete(_Node);
        }
        *(int*)e = (int)where;
        *(bool*)((IntPtr)e + 4) = inserted;
    }

    // find: the head node when absent
    internal unsafe static void FindInStringMap(std.StringMap._Tree* c, std.StringMap.iterator* e, std.basic_string* _Keyval)
    {
        IntPtr where = (IntPtr)FindLowerBoundString((std.AnimEntryMap._Tree*)c, _Keyval);
        // Only an equal key counts as found; a strictly larger one means absent.
        if (where != (IntPtr)(*(int*)((IntPtr)c + 4)) && IsLessString(null, _Keyval, (std.basic_string*)(where + 12)))
        {
            where = (IntPtr)(*(int*)((IntPtr)c + 4));
        }
        *(int*)e = (int)where;
    }

    // map<mdxaCompQuatBone_t, int>: nodes of 36 bytes, colour at +32
    internal unsafe static std.BoneMap._Node* FindLowerBoundNode(std.BoneMap._Tree* c, mdxaCompQuatBone_t* _Keyval)
    {
        // Same lower-bound descent, ordered by CompareQuatBoneLess.
        IntPtr head = (IntPtr)(*(int*)((IntPtr)c + 4));
        IntPtr where = head;
        for (IntPtr node = (IntPtr)(*(int*)(head + 4)); node != head;)
        {
            bool less = CompareQuatBoneLess((mdxaCompQuatBone_t*)(node + 12), _Keyval);
            where = less ? where : node;
            node = (IntPtr)(*(int*)(node + (less ? 8 : 0)));
        }
        return (std.BoneMap._Node*)where;
    }

    internal unsafe static std.BoneMap._Node* CreateNode(std.BoneMap._Tree_val* c, std.BonePair* _Val)
    {
        // 36 bytes: 12 of links, the 20-byte pair copied bitwise, and the colour at +32.
        std.BoneMap._Node* node = (std.BoneMap._Node*)@new(36u);
        memcpy(GetNodeValueRef(node), _Val, 20u);
        return node;
    }

    internal unsafe static void InsertNode(std.BoneMap._Tree* c, std.BoneMap._Pairib* e, std.BoneMap._Node* _Node, bool _Leftish)
    {
        IntPtr where = (IntPtr)FindLowerBoundNode(c, GetNodeValuePointer(_Node));
        bool inserted = where == (IntPtr)(*(int*)((IntPtr)c + 4)) || CompareQuatBoneLess(GetNodeValuePointer(_Node), (mdxaCompQuatBone_t*)(where + 12));
        if (inserted)
        {
            where = LinkTreeNode(c, where, (IntPtr)_Node, 32);
        }
        else
        {
            // The value was copied bitwise and owns nothing, so freeing the node is enough.
            delete(_Node);
        }
        *(int*)e = (int)where;
        *(bool*)((IntPtr)e + 4) = inserted;
    }

    internal unsafe static void ReleaseBoneTree(std.BoneMap._Tree* c)
    {
        // Frees all nodes below the root, then the head.
        FreeTree(c, (std.BoneMap._Node*)(*(int*)GetRootLink(c)));
        FreeMapHead((std.BoneMap._Tree_val*)c);
    }
}
