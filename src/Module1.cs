using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal partial class Module1
{
    /// <summary>
    /// If the stream has no buffer (the pointer at offset 56 is zero), bit 4 is forced into the
    /// requested state. With the standard iostate values that is badbit, so clearing the state on a
    /// bufferless stream still leaves it bad.
    /// </summary>
    internal unsafe static void SetStreamState(std.basic_ios* c, int _State, [MarshalAs(UnmanagedType.U1)] bool _Reraise)
    {
        int newState;
        if (*(int*)((IntPtr)c + 56) == 0)
        {
            newState = _State | 4;
        }
        else
        {
            newState = _State;
        }
        SetIosState((std.ios_base*)c, newState, _Reraise);
    }

    /// <summary>
    /// The fill character sits at offset 64. InitStreamState sets it to the widened space character
    /// (32).
    /// </summary>
    internal unsafe static sbyte GetStreamFillChar(std.basic_ios* c)
    {
        return *(sbyte*)((IntPtr)c + 64);
    }

    /// <summary>
    /// The frame vector holds three pointers: first at 0, last at 4 and end of storage at 8. Each
    /// element is 12 bytes, so a span of 36 bytes is 3 elements.
    /// </summary>
    internal unsafe static uint GetElementCount(std.FrameVector* c)
    {
        return (uint)((*(int*)((IntPtr)c + 4) - *(int*)c) / 12);
    }

    /// <summary>
    /// All three pointers are zeroed after the delete. A second call, or a later growth, then sees
    /// an empty vector and frees nothing twice.
    /// </summary>
    internal unsafe static void ReleaseBuffer(std.FrameVector* c)
    {
        uint buffer = (uint)(*(int*)c);
        // An empty vector has a null first pointer. Delete is skipped then.
        if (buffer != 0u)
        {
            delete((void*)buffer);
        }
        *(int*)c = 0;
        *(int*)((IntPtr)c + 4) = 0;
        *(int*)((IntPtr)c + 8) = 0;
    }

    internal unsafe static std.FrameVector._Vector_val* InitEmptyVector(std.FrameVector._Vector_val* c, std.FrameVector.allocator_type* _Al)
    {
        *(int*)c = 0;
        *(int*)((IntPtr)c + 4) = 0;
        *(int*)((IntPtr)c + 8) = 0;
        return c;
    }

    internal unsafe static void NoOpVectorDispose(std.FrameVector._Vector_val* c)
    {
    }

    internal unsafe static std.FrameVector.allocator_type* GetAllocator(std.FrameVector.allocator_type* c)
    {
        return c;
    }

    [SpecialName]
    internal unsafe static std.FrameVector.allocator_type* AssignAllocator(std.FrameVector.allocator_type* c, std.FrameVector.allocator_type* other)
    {
        return c;
    }

    /// <summary>
    /// This stores the lower-bound node for the key. That node is the first one not less than the
    /// key, so it need not compare equal to it. The caller must check before treating it as a
    /// match.
    /// </summary>
    internal unsafe static std.BoneMap.iterator* LocateNodeByKey(std.BoneMap._Tree* c, std.BoneMap.iterator* _Pnode, mdxaCompQuatBone_t* _Keyval)
    {
        *(int*)_Pnode = (int)FindLowerBoundNode(c, _Keyval);
        return _Pnode;
    }

    /// <summary>
    /// The tree keeps a head node through the pointer at offset 4. The head's left link is the
    /// leftmost node, offset 4 holds the root and offset 8 the rightmost node.
    /// </summary>
    internal unsafe static std.BoneMap._Node** GetLeftmostLink(std.BoneMap._Tree* c)
    {
        return (std.BoneMap._Node**)(*(int*)((IntPtr)c + 4));
    }

    internal unsafe static void FreeMapHead(std.BoneMap._Tree_val* c)
    {
        delete((void*)(*(int*)((IntPtr)c + 4)));
    }

    /// <summary>
    /// Node layout: left link at 0, parent at 4, right at 8, the stored value from 12, the color
    /// byte at 32 and the is-nil byte at 33.
    /// </summary>
    internal unsafe static mdxaCompQuatBone_t* GetNodeValuePointer(std.BoneMap._Node* _Pnode)
    {
        return (mdxaCompQuatBone_t*)((IntPtr)_Pnode + 12);
    }

    internal unsafe static std.BoneMap.allocator_type* GetSelfAllocator(std.BoneMap.allocator_type* c)
    {
        return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsBoneLess(std.BoneLess* c, mdxaCompQuatBone_t* _Left, mdxaCompQuatBone_t* _Right)
    {
        return CompareQuatBoneLess(_Left, _Right);
    }

    internal unsafe static std.BoneMap.iterator* InitIteratorWithNode(std.BoneMap.iterator* _Ptr, std.BoneMap._Node* _Parg, std.BoneMap._Tree_val* _Plist)
    {
        *(int*)_Ptr = (int)_Parg;
        return _Ptr;
    }

    internal unsafe static std.BoneMap.iterator* ResetIterator(std.BoneMap.iterator* c)
    {
        ReleaseNodeIterator((std.BoneMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    internal unsafe static std.BoneMap.const_iterator* InitNullPair(std.BoneMap.const_iterator* c)
    {
        *(int*)c = 0;
        return c;
    }

    internal unsafe static std.BoneMap.value_type* GetPairValuePointer(std.BoneMap.const_iterator* c)
    {
        return (std.BoneMap.value_type*)(*(int*)c + 12);
    }

    internal unsafe static std.BoneMap._Node* GetIteratorNode(std.BoneMap._Tree_unchecked_const_iterator* c)
    {
        return (std.BoneMap._Node*)(*(int*)c);
    }

    internal unsafe static std.FrameVector.iterator* InitFramePointer(std.FrameVector.iterator* _Ptr, Ghoul2.Frame_s* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)_Ptr = (int)_Parg;
        return _Ptr;
    }

    internal unsafe static Ghoul2.Frame_s* GetFramePointer(std.FrameVector.iterator* c)
    {
        return (Ghoul2.Frame_s*)(*(int*)c);
    }

    internal unsafe static std.FrameVector.const_iterator* InitZeroIterator(std.FrameVector.const_iterator* c)
    {
        *(int*)c = 0;
        return c;
    }

    internal unsafe static std.FrameVector.const_iterator* IncrementIterator(std.FrameVector.const_iterator* c)
    {
        *(int*)c = *(int*)c + 12;
        return c;
    }

    internal unsafe static std.FrameVector.const_iterator* OffsetIterator(std.FrameVector.const_iterator* c, int _Off)
    {
        *(int*)c = *(int*)c + _Off * 12;
        return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsIteratorEqual(std.FrameVector.const_iterator* c, std.FrameVector.const_iterator* _Right)
    {
        return *(int*)c == *(int*)_Right;
    }

    internal unsafe static std.ostreambuf_iterator* InitOutputIterator(std.ostreambuf_iterator* _Ptr, std.basic_streambuf* _Sb)
    {
        *(sbyte*)_Ptr = 0;
        *(int*)((IntPtr)_Ptr + 4) = (int)_Sb;
        return _Ptr;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OutputIteratorFailed(std.ostreambuf_iterator* c)
    {
        return *(byte*)c != 0;
    }

    internal unsafe static long GetStreamPosition(std.fpos* c)
    {
        // Adds the 64-bit field at offset 0 to the field at offset 8. That second field passes
        // through int first.
        return (int)(*(long*)((IntPtr)c + 8)) + *(long*)c;
    }

    internal unsafe static std.basic_ostream* GetTiedStream(std.basic_ios* c)
    {
        return (std.basic_ostream*)(*(int*)((IntPtr)c + 60));
    }

    internal unsafe static uint GetCapacity(std.FrameVector* c)
    {
        return (uint)((*(int*)((IntPtr)c + 8) - *(int*)c) / 12);
    }

    /// <summary>
    /// This is 4294967295 / 12 rounded down, the most 12-byte frames whose byte size still fits in
    /// 32 bits (357913941 × 12 = 4294967292).
    /// </summary>
    internal unsafe static uint GetMaxVectorSize(std.FrameVector* c)
    {
        return 357913941u;
    }

    internal unsafe static void ReleaseRange(std.FrameVector* c, Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Last)
    {
    }

    /// <summary>
    /// Grows the capacity by half again, and falls back to the requested count when that is larger.
    /// Examples: capacity 10 with _Count 11 gives 15, capacity 10 with _Count 20 gives 20, and
    /// capacity 0 gives exactly _Count.
    /// </summary>
    internal unsafe static uint CalculateGrowth(std.FrameVector* c, uint _Count)
    {
        uint grown;
        uint capacity = (uint)((*(int*)((IntPtr)c + 8) - *(int*)c) / 12);
        uint half = capacity >> 1;
        // The test is written as max - half < capacity, not half + capacity > max, so the sum is
        // never formed when it could pass the maximum. In that case grown drops to 0 and the
        // _Count floor below decides.
        if (GetMaxVectorSize(c) - half < capacity)
        {
            grown = 0u;
        }
        else
        {
            grown = half + capacity;
        }
        if (grown < _Count)
        {
            grown = _Count;
        }
        return grown;
    }

    internal unsafe static void DeallocateBlock(std.FrameVector.allocator_type* c, Ghoul2.Frame_s* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal unsafe static std.BoneMap._Node** GetLeftLink(std.BoneMap._Node* _Pnode)
    {
        return (std.BoneMap._Node**)_Pnode;
    }

    internal unsafe static std.BoneMap.value_type* GetNodeValueRef(std.BoneMap._Node* _Pnode)
    {
        return (std.BoneMap.value_type*)((IntPtr)_Pnode + 12);
    }

    [SpecialName]
    internal unsafe static std.BoneMap.allocator_type* AssignSelfAllocator(std.BoneMap.allocator_type* c, std.BoneMap.allocator_type* other)
    {
        return c;
    }

    internal unsafe static void DeallocateNode(std.BoneMap._Node_allocator* c, std.BoneMap._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal unsafe static std.BoneMap.const_iterator* InitPairNodeLink(std.BoneMap.const_iterator* _Ptr, std.BoneMap._Node* _Pnode, std.BoneMap._Tree_val* _Plist)
    {
        *(int*)_Ptr = (int)_Pnode;
        return _Ptr;
    }

    internal unsafe static std.BoneMap.const_iterator* ResetPairIterator(std.BoneMap.const_iterator* c)
    {
        ReleaseNodeIterator((std.BoneMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    internal unsafe static std.BoneMap._Tree_unchecked_const_iterator* InitEmptyIterator(std.BoneMap._Tree_unchecked_const_iterator* c)
    {
        *(int*)c = 0;
        return c;
    }

    internal unsafe static std.FrameVector.const_iterator* InitIteratorFromFrame(std.FrameVector.const_iterator* _Ptr, Ghoul2.Frame_s* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)_Ptr = (int)_Parg;
        return _Ptr;
    }

    internal unsafe static Ghoul2.Frame_s* GetFrameValue(std.FrameVector.const_iterator* c)
    {
        return (Ghoul2.Frame_s*)(*(int*)c);
    }

    internal unsafe static void NoOpIteratorAssign(std.FrameVector.const_iterator* c, std.FrameVector.const_iterator* other)
    {
    }

    /// <summary>
    /// Maps the open-mode bits onto buffer flags. Mode bit 1 clear adds 4, bit 2 clear adds 2, bit
    /// 8 set adds 8 and bit 4 set adds 16. Example: mode 2 (write only) gives 4.
    /// </summary>
    internal unsafe static int GetStringBufState(std.basic_stringbuf* c, int _Mode)
    {
        int flags = 0;
        if ((_Mode & 1) == 0)
        {
            flags = 4;
        }
        if ((_Mode & 2) == 0)
        {
            flags |= 2;
        }
        if ((_Mode & 8) != 0)
        {
            flags |= 8;
        }
        if ((_Mode & 4) != 0)
        {
            flags |= 16;
        }
        return flags;
    }

    /// <summary>
    /// The base is initialised first. The buffer pointer, tie and fill are written after it.
    /// </summary>
    internal unsafe static void InitStreamState(std.basic_ios* c, std.basic_streambuf* _Strbuf, [MarshalAs(UnmanagedType.U1)] bool _Isstd)
    {
        InitIosBase((std.ios_base*)c);
        *(int*)((IntPtr)c + 56) = (int)_Strbuf;
        *(int*)((IntPtr)c + 60) = 0;
        *(sbyte*)((IntPtr)c + 64) = WidenChar(c, 32);
        // A stream built without a buffer starts with bit 4 set on top of whatever state the base
        // init left.
        if (*(int*)((IntPtr)c + 56) == 0)
        {
            int state = *(int*)((IntPtr)c + 12) | 4;
            SetIosState((std.ios_base*)c, state, false);
        }
        if (_Isstd)
        {
            AddStandardStream((std.ios_base*)c);
        }
    }

    internal unsafe static uint GetMaxAllocation(std.FrameVector.allocator_type* c)
    {
        return 357913941u;
    }

    /// <summary>
    /// The root is the parent link of the head node, at head + 4.
    /// </summary>
    internal unsafe static std.BoneMap._Node** GetRootLink(std.BoneMap._Tree* c)
    {
        return (std.BoneMap._Node**)(*(int*)((IntPtr)c + 4) + 4);
    }

    internal unsafe static sbyte* GetColorFlag(std.BoneMap._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 32);
    }

    internal unsafe static sbyte* GetIsNilFlag(std.BoneMap._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 33);
    }

    internal unsafe static std.BoneMap._Node** GetParentLink(std.BoneMap._Node* _Pnode)
    {
        return (std.BoneMap._Node**)((IntPtr)_Pnode + 4);
    }

    internal unsafe static std.BoneMap._Node** GetRightLink(std.BoneMap._Node* _Pnode)
    {
        return (std.BoneMap._Node**)((IntPtr)_Pnode + 8);
    }

    internal unsafe static std.BoneMap._Tree_nod* InitFromComparer(std.BoneMap._Tree_nod* _Ptr, std.BoneLess* _Parg, std.BoneMap.allocator_type* _Al)
    {
        return _Ptr;
    }

    internal unsafe static std.BoneMap._Tree_unchecked_const_iterator* InitIteratorToNode(std.BoneMap._Tree_unchecked_const_iterator* _Ptr, std.BoneMap._Node* _Pnode, std.BoneMap._Tree_val* _Plist)
    {
        *(int*)_Ptr = (int)_Pnode;
        return _Ptr;
    }

    /// <summary>
    /// Frees a subtree. Right children are handled by recursion and the left spine by the loop, so
    /// the recursion depth follows right-child depth only. Stops at the nil sentinel (byte 33
    /// non-zero). The head itself is never freed here.
    /// </summary>
    internal unsafe static void FreeTree(std.BoneMap._Tree* c, std.BoneMap._Node* _Rootnode)
    {
        std.BoneMap._Node* node = _Rootnode;
        // A nil root means an empty subtree, and nothing is freed.
        if (*(sbyte*)((IntPtr)_Rootnode + 33) == 0)
        {
            do
            {
                FreeTree(c, (std.BoneMap._Node*)(*(int*)((IntPtr)node + 8)));
                // The left link is read before the delete. Reading it after would touch freed
                // memory.
                node = (std.BoneMap._Node*)(*(int*)node);
                delete((void*)_Rootnode);
                _Rootnode = node;
            }
            while (*(sbyte*)((IntPtr)node + 33) == 0);
        }
    }

    internal unsafe static std.BoneMap._Node** GetRightmostLink(std.BoneMap._Tree* c)
    {
        return (std.BoneMap._Node**)(*(int*)((IntPtr)c + 4) + 8);
    }

    internal unsafe static std.BoneMap._Tmap_traits* GetIdentityComparer(std.BoneMap._Tmap_traits* c, std.BoneLess _Parg)
    {
        return c;
    }

    internal unsafe static std.BoneMap._Pairib* InsertValue(std.BoneMap._Tree* c, std.BoneMap._Pairib* _Ptr, std.BonePair* _Val)
    {
        InsertNode(c, _Ptr, CreateNode((std.BoneMap._Tree_val*)c, _Val), false);
        return _Ptr;
    }

    /// <summary>
    /// The result is written into _Ptr and that same pointer is returned, like the other iterator
    /// helpers here.
    /// </summary>
    internal unsafe static std.FrameVector.iterator* InsertAtPosition(std.FrameVector* c, std.FrameVector.iterator* _Ptr, std.FrameVector.const_iterator where, Ghoul2.Frame_s* _Val)
    {
        InsertFrameAt(c, _Ptr, where, _Val);
        return _Ptr;
    }

    internal unsafe static void FillRange(Ghoul2.Frame_s* _First, uint _Count, Ghoul2.Frame_s* _Pval, std.FrameVector.allocator_type* _Al)
    {
        std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
        FillRangeWithTag(_First, _Count, _Pval, _Al, null, iteratorTag);
    }

    internal unsafe static mdxaCompQuatBone_t* CastValuePointer(std.BoneMap.value_type* _Val)
    {
        return (mdxaCompQuatBone_t*)_Val;
    }

    internal unsafe static Ghoul2.Frame_s* MoveFrames(std.FrameVector* c, Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Last, Ghoul2.Frame_s* _Ptr)
    {
        std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
        // The allocator lives at offset 12 of the vector, just after the three storage pointers.
        return CopyRangeWithTag(_First, _Last, _Ptr, (std.FrameVector.allocator_type*)((IntPtr)c + 12), null, iteratorTag);
    }

    internal unsafe static void DestroyRange(Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Last, std.FrameVector.allocator_type* _Al)
    {
    }

    internal unsafe static void SwapBytes(sbyte* _Left, sbyte* _Right)
    {
        sbyte temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
    }

    internal unsafe static std.BoneMap.value_type* GetSelfValue(std.BoneMap.value_type* _Val)
    {
        return _Val;
    }

    internal unsafe static void DestroyElement(std.BoneMap.allocator_type* _Alval, std.BoneMap.value_type* _Pdest)
    {
    }

    internal unsafe static std.BoneMap._Node_allocator* GetSelfNode(std.BoneMap._Node_allocator* _Ptr, std.BoneMap.allocator_type* _Al)
    {
        return _Ptr;
    }

    /// <summary>
    /// Measures the C string by hand, then copies exactly that many bytes. An empty string gives a
    /// count of 0. _Str must not be null, since its first byte is read.
    /// </summary>
    internal unsafe static std.basic_string* AssignCString(std.basic_string* _Ptr, sbyte* _Str)
    {
        sbyte* end = _Str;
        if (*_Str != 0)
        {
            do
            {
                end = end + 1;
            }
            while (*end != 0);
        }
        int count = (int)(end - _Str);
        return CopyCString(_Ptr, _Str, (uint)count);
    }

    internal unsafe static void DestroyValue(std.BoneMap.allocator_type* _Alval, std.BoneMap.value_type* _Ptr)
    {
    }

    internal unsafe static std.basic_string* CopyCString(std.basic_string* _Ptr, sbyte* _Str)
    {
        sbyte* end = _Str;
        if (*_Str != 0)
        {
            do
            {
                end = end + 1;
            }
            while (*end != 0);
        }
        int count = (int)(end - _Str);
        return CopyCString(_Ptr, _Str, (uint)count);
    }

    internal unsafe static std.BoneMap.iterator* ClearIterator(std.BoneMap.iterator* c)
    {
        ReleaseNodeIterator((std.BoneMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    internal unsafe static uint GetMaxNodeCount(std.BoneMap._Tree* c)
    {
        return 214748364u;
    }

    internal unsafe static std.BoneMap.const_iterator* ClearPairIterator(std.BoneMap.const_iterator* c)
    {
        ReleaseNodeIterator((std.BoneMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    internal unsafe static uint GetMaxElementCount(std.BoneMap.allocator_type* c)
    {
        return 214748364u;
    }

    internal unsafe static void ResetStateA()
    {
        StateFieldA = 0;
    }

    internal unsafe static void ResetStateB()
    {
        StateFieldB = 0;
    }

    internal unsafe static void ResetStateC()
    {
        StateFieldC = 0;
    }

    internal unsafe static mdxaCompQuatBone_t* PassThroughBone(mdxaCompQuatBone_t* _Arg)
    {
        return _Arg;
    }

    internal unsafe static int* PassThroughInt(int* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.BonePair* PassThroughValue(std.BonePair* _Arg)
    {
        return _Arg;
    }

    internal unsafe static Ghoul2.Frame_s* PassThroughFrame(Ghoul2.Frame_s* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ResetStateD()
    {
        StateFieldD = 0;
    }

    internal unsafe static Ghoul2.Frame_s* GetNullFrame(Ghoul2.Frame_s* c)
    {
        return null;
    }

    internal unsafe static std._Nonscalar_ptr_iterator_tag GetDefaultIteratorTag(Ghoul2.Frame_s* c, Ghoul2.Frame_s* _Xarg)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal unsafe static void ResetStateE()
    {
        StateFieldE = 0;
    }

    internal unsafe static Ghoul2.Frame_s* CopyRange(Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Last, Ghoul2.Frame_s* _Dest, std.FrameVector.allocator_type* _Al)
    {
        std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
        return CopyRangeWithTag(_First, _Last, _Dest, _Al, null, iteratorTag);
    }

    internal unsafe static void DestroyRangeWithTag(Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Last, std.FrameVector.allocator_type* _Al, std._Nonscalar_ptr_iterator_tag tag)
    {
    }

    internal unsafe static sbyte* PassThroughString(sbyte* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void DestroyPointer(std.BoneMap.value_type* _Ptr)
    {
    }

    internal unsafe static std.BoneMap.iterator* PassThroughIterator(std.BoneMap.iterator* _Arg)
    {
        return _Arg;
    }

    internal unsafe static bool* PassThroughBool(bool* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Moves back by _Off frames, at 12 bytes each. A negative _Off moves forward.
    /// </summary>
    internal unsafe static std.FrameVector.iterator* OffsetIteratorBack(std.FrameVector.iterator* c, int _Off)
    {
        *(int*)c = *(int*)c + _Off * -12;
        return c;
    }

    internal unsafe static void DeallocateFrame(std.FrameVector.allocator_type* _Alval, Ghoul2.Frame_s* _Pdest)
    {
    }

    internal unsafe static Ghoul2.Frame_s* PassThroughFrameC(Ghoul2.Frame_s* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.BoneMap.iterator* PassThroughIteratorB(std.BoneMap.iterator* _Arg)
    {
        return _Arg;
    }

    internal unsafe static bool* PassThroughBoolB(bool* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void NoOpRangeCopy(std.FrameVector* c, Ghoul2.Frame_s* first, Ghoul2.Frame_s* last)
    {
    }

    internal unsafe static void DeallocateAt(std.FrameVector.allocator_type* c, Ghoul2.Frame_s* _Ptr)
    {
    }

    internal unsafe static std.random_access_iterator_tag* GetRandomAccessTag(std.random_access_iterator_tag* _Ptr, std.FrameVector.iterator* _Arg)
    {
        return _Ptr;
    }

    internal unsafe static void RotateRandomAccess(Ghoul2.Frame_s* _First, Ghoul2.Frame_s* _Mid, Ghoul2.Frame_s* _Last, std.random_access_iterator_tag tag)
    {
        RotateRange(_First, _Mid, _Last, null, null);
    }

    internal unsafe static void AdvanceIterator(std.FrameVector.iterator* _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 12;
    }

    internal unsafe static Ghoul2.Frame_s* PassThroughFrameB(Ghoul2.Frame_s* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void DestroyFrame(Ghoul2.Frame_s* _Ptr)
    {
    }

    internal unsafe static Ghoul2.Frame_s* GetFrameAtIterator(std.FrameVector.iterator* c)
    {
        return (Ghoul2.Frame_s*)(*(int*)c);
    }

    internal unsafe static int* GetNullIntPointer(Ghoul2.Frame_s* c)
    {
        return null;
    }

    internal unsafe static void AdvanceRandomAccess(std.FrameVector.iterator* _Where, int _Off, std.random_access_iterator_tag tag)
    {
        *(int*)_Where = *(int*)_Where + _Off * 12;
    }

    /// <summary>
    /// The element distance is the byte difference divided by 12. Both iterators must point into
    /// the same vector.
    /// </summary>
    internal unsafe static int GetIteratorDistance(std.FrameVector.iterator* c, std.FrameVector.const_iterator* _Right)
    {
        return (*(int*)c - *(int*)_Right) / 12;
    }

    internal unsafe static int GetPairIteratorDistance(std.FrameVector.const_iterator* c, std.FrameVector.const_iterator* _Right)
    {
        return (*(int*)c - *(int*)_Right) / 12;
    }

    internal unsafe static mdxaCompQuatBone_t* PassThroughBoneB(mdxaCompQuatBone_t* _Arg)
    {
        return _Arg;
    }

    internal unsafe static int* PassThroughIntB(int* _Arg)
    {
        return _Arg;
    }

    internal unsafe static Ghoul2.Frame_s* PassThroughFrameD(Ghoul2.Frame_s* _Arg)
    {
        return _Arg;
    }

    internal static void SetYesNoMaybeA()
    {
        YesNoMaybeYes = vc_attributes.YesNoMaybe.Yes;
    }

    internal static void SetYesNoMaybeB()
    {
        YesNoMaybeNo = vc_attributes.YesNoMaybe.No;
    }

    internal static void SetYesNoMaybeC()
    {
        YesNoMaybeMaybe = vc_attributes.YesNoMaybe.Maybe;
    }

    internal static void SetAccessTypeZero()
    {
        AccessNone = vc_attributes.AccessType.NoAccess;
    }

    internal static void SetAccessTypeOne()
    {
        AccessRead = vc_attributes.AccessType.Read;
    }

    internal static void SetAccessTypeTwo()
    {
        AccessWrite = vc_attributes.AccessType.Write;
    }

    internal static void SetAccessTypeThree()
    {
        AccessReadWrite = vc_attributes.AccessType.ReadWrite;
    }

    internal static void SetInfinity()
    {
        PositiveInfinityValue = double.PositiveInfinity;
    }

    internal static void CopyInfinity()
    {
        PositiveInfinityCopy = PositiveInfinityValue;
    }

    /// <summary>
    /// Compares bytes as unsigned values. The result is only -1, 0 or 1, never the byte difference.
    /// A count of 0 returns 0. Example: "ab\x90" against "ab\x10" returns 1, because 0x90 is read
    /// as 144, not as a negative number.
    /// </summary>
    internal unsafe static int CompareBuffers(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        uint remaining = _Count;
        sbyte* current = _First2;
        int result = 0;
        if (_Count != 0u)
        {
            byte left = *(byte*)_First1;
            byte right = *(byte*)_First2;
            // Only one pointer is advanced. The first buffer is reached through its fixed distance
            // from the second.
            int offset = (int)(_First1 - _First2);
            while (left == right)
            {
                // The final byte has already been checked, so equal buffers return 0 here and
                // never read past _Count.
                if (remaining == 1u)
                {
                    return result;
                }
                remaining -= 1u;
                current = current + 1;
                left = *(byte*)(current + offset);
                right = *(byte*)current;
            }
            result = left > right ? 1 : -1;
        }
        return result;
    }

    internal unsafe static sbyte* FindCharInBuffer(sbyte* _First, uint _Count, sbyte* _Ch)
    {
        return (sbyte*)memchr(_First, *_Ch, _Count);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IosIsEof(std.ios_base* c)
    {
        // Tests bit 1 of the state at offset 12, the eof bit in the standard iostate values.
        return (*(int*)((IntPtr)c + 12) & 1) != 0;
    }

    internal static void SetDefaultFill()
    {
        FillCharDefault = 32;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ReadByte(sbyte* _Byte, _iobuf* _File)
    {
        // fgetc returns every byte as a non-negative value. Only end of file or an error gives -1,
        // so a byte 0xFF is still read successfully.
        int value = fgetc(_File);
        if (value == -1)
        {
            return false;
        }
        *_Byte = (sbyte)value;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool WriteByte(sbyte _Byte, _iobuf* _File)
    {
        return fputc(_Byte, _File) != -1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool UngetByte(sbyte* _Byte, _iobuf* _File)
    {
        // The byte goes through byte first. A char of -1 then reaches ungetc as 255 and cannot be
        // mistaken for the end-of-file value, which ungetc would refuse.
        return ungetc((byte)(*_Byte), _File) != -1;
    }

    internal unsafe static void AddAnimEntry(Ghoul2.AnimConfig* c, AnimEntry_s* _Parg)
    {
        // Looks up, or creates, the map slot keyed by the entry's leading string, then assigns the
        // whole entry into it. The map is at offset 8 of the config.
        AssignAnimEntry(GetAnimEntrySlot((std.AnimEntryMap*)((IntPtr)c + 8), (std.basic_string*)_Parg), _Parg);
    }

    internal unsafe static void ClearAnimEntries(std.AnimEntryMap* c)
    {
        ClearMap((std.AnimEntryMap._Tree*)c);
    }

    internal unsafe static AnimEntry_s* FindAnimEntry(Ghoul2.AnimConfig* c, std.basic_string* _Keyval)
    {
        return GetAnimEntrySlot((std.AnimEntryMap*)((IntPtr)c + 8), _Keyval);
    }

    internal unsafe static std.StringVector* GetAnimNames(Ghoul2.AnimConfig* c)
    {
        return (std.StringVector*)((IntPtr)c + 24);
    }

    internal unsafe static std.basic_string* AppendCString(std.basic_string* _Ptr, sbyte* _Ptssx)
    {
        sbyte* end = _Ptssx;
        if (*_Ptssx != 0)
        {
            do
            {
                end = end + 1;
            }
            while (*end != 0);
        }
        int count = (int)(end - _Ptssx);
        return AppendString(_Ptr, _Ptssx, (uint)count);
    }

    internal unsafe static uint FindLastOfChars(std.basic_string* c, sbyte* _Ptr, uint _Off)
    {
        sbyte* end = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                end = end + 1;
            }
            while (*end != 0);
        }
        int length = (int)(end - _Ptr);
        return FindLastOfChars(c, _Ptr, _Off, (uint)length);
    }

    /// <summary>
    /// Strings of capacity 16 or more (offset 20) keep their text behind the pointer at offset 0.
    /// Shorter ones store it inline from offset 0. The length is at offset 16.
    /// </summary>
    internal unsafe static int CompareStrings(std.basic_string* c, std.basic_string* _Right)
    {
        sbyte* text;
        uint length = (uint)(*(int*)((IntPtr)_Right + 16));
        if (16u <= (uint)(*(int*)((IntPtr)_Right + 20)))
        {
            text = (sbyte*)(*(int*)_Right);
        }
        else
        {
            text = (sbyte*)_Right;
        }
        return CompareStrings(c, 0u, (uint)(*(int*)((IntPtr)c + 16)), text, length);
    }

    internal unsafe static std.AnimEntryMap.iterator* GetHeadIterator(std.AnimEntryMap._Tree* c, std.AnimEntryMap.iterator* _Pnode)
    {
        *(int*)_Pnode = *(int*)((IntPtr)c + 4);
        return _Pnode;
    }

    /// <summary>
    /// Appends a copy of *_Val, 28 bytes per string. _Val may point at an element of this same
    /// vector, and growth can move the storage.
    /// </summary>
    internal unsafe static void InsertStringElement(std.StringVector* c, std.basic_string* _Val)
    {
        uint last = (uint)(*(int*)((IntPtr)c + 4));
        bool isInside = (uint)_Val < last && (uint)(*(int*)c) <= (uint)_Val;
        if (isInside)
        {
            // For that case the position is saved as an index before growing. The source is
            // rebuilt from the new storage afterwards.
            int index = ((int)_Val - *(int*)c) / 28;
            if ((int)last == *(int*)((IntPtr)c + 8))
            {
                GrowStringVector(c, 1u);
            }
            // The source is computed only after the growth, so it points into the current buffer.
            std.basic_string* source = (std.basic_string*)(index * 28 + *(int*)c);
            std.basic_string* target = (std.basic_string*)(*(int*)((IntPtr)c + 4));
            bool constructed = false;
            try
            {
                if (target != null)
                {
                    *(int*)((IntPtr)target + 20) = 15;
                    *(int*)((IntPtr)target + 16) = 0;
                    *(sbyte*)target = 0;
                    CopyStringRange(target, source, 0u, uint.MaxValue);
                }
                // If the copy throws, constructed stays false and the end pointer is never
                // advanced. The size then never counts a half-built string.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)target, (void*)target);
                }
            }
            *(int*)((IntPtr)c + 4) = *(int*)((IntPtr)c + 4) + 28;
        }
        else
        {
            if ((int)last == *(int*)((IntPtr)c + 8))
            {
                GrowStringVector(c, 1u);
            }
            std.basic_string* target = (std.basic_string*)(*(int*)((IntPtr)c + 4));
            bool constructed = false;
            try
            {
                if (target != null)
                {
                    *(int*)((IntPtr)target + 20) = 15;
                    *(int*)((IntPtr)target + 16) = 0;
                    *(sbyte*)target = 0;
                    CopyStringRange(target, _Val, 0u, uint.MaxValue);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)target, (void*)target);
                }
            }
            *(int*)((IntPtr)c + 4) = *(int*)((IntPtr)c + 4) + 28;
        }
    }

    internal unsafe static void LockFile(std.basic_filebuf* c)
    {
        // The C file handle is at offset 84. Without an open file there is nothing to lock, and
        // the call does nothing.
        _iobuf* file = (_iobuf*)(*(int*)((IntPtr)c + 84));
        if (file != null)
        {
            _lock_file(file);
        }
    }

    internal unsafe static void UnlockFile(std.basic_filebuf* c)
    {
        _iobuf* file = (_iobuf*)(*(int*)((IntPtr)c + 84));
        if (file != null)
        {
            _unlock_file(file);
        }
    }

    internal unsafe static std.basic_streambuf* SetFileBuffer(std.basic_filebuf* c, sbyte* _Buffer, long _Count)
    {
        _iobuf* file = (_iobuf*)(*(int*)((IntPtr)c + 84));
        if (file != null)
        {
            int mode;
            // A null buffer with size 0 selects mode 4. Any other combination selects mode 0 with
            // the given buffer.
            if (_Buffer == null && _Count == 0L)
            {
                mode = 4;
            }
            else
            {
                mode = 0;
            }
            // The get and put pointers are reattached only when setvbuf succeeds, since they point
            // into the file's buffer fields. On failure, or with no file, the result is null.
            if (setvbuf(file, _Buffer, mode, (uint)_Count) == 0)
            {
                AttachFile(c, (_iobuf*)(*(int*)((IntPtr)c + 84)), std.basic_filebuf._Initfl._Openfl);
                return (std.basic_streambuf*)c;
            }
        }
        return null;
    }

    internal unsafe static std.AnimEntryMap.iterator* InitEmptyIterator(std.AnimEntryMap.iterator* c)
    {
        *(int*)c = 0;
        return c;
    }

    internal unsafe static std.AnimEntryMap.value_type* GetIteratorValue(std.AnimEntryMap.iterator* c)
    {
        return (std.AnimEntryMap.value_type*)(*(int*)c + 12);
    }

    internal unsafe static std.AnimEntryMap.iterator* ResetIteratorList(std.AnimEntryMap.iterator* _Ptr)
    {
        ReleaseNodeIterator((std.AnimEntryMap._Tree_unchecked_const_iterator*)_Ptr);
        return _Ptr;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsNotEqual(std.AnimEntryMap.const_iterator* c, std.AnimEntryMap.const_iterator* _Right)
    {
        return *(int*)c != *(int*)_Right;
    }

    internal unsafe static std.AnimEntryMap.iterator* FindStringKey(std.AnimEntryMap._Tree* c, std.AnimEntryMap.iterator* _Pnode, std.basic_string* _Keyval)
    {
        *(int*)_Pnode = (int)FindLowerBoundString(c, _Keyval);
        return _Pnode;
    }

    internal unsafe static std.AnimEntryMap._Node** GetLeftmostLink(std.AnimEntryMap._Tree* c)
    {
        return (std.AnimEntryMap._Node**)(*(int*)((IntPtr)c + 4));
    }

    internal unsafe static std.AnimEntryMap._Node** GetRightmostLink(std.AnimEntryMap._Tree* c)
    {
        return (std.AnimEntryMap._Node**)(*(int*)((IntPtr)c + 4) + 8);
    }

    internal unsafe static std.AnimEntryMap._Node** GetRootLink(std.AnimEntryMap._Tree* c)
    {
        return (std.AnimEntryMap._Node**)(*(int*)((IntPtr)c + 4) + 4);
    }

    internal unsafe static void FreeMapHead(std.AnimEntryMap._Tree_val* c)
    {
        delete((void*)(*(int*)((IntPtr)c + 4)));
    }

    internal unsafe static std.basic_string* GetNodeKey(std.AnimEntryMap._Node* _Pnode)
    {
        return (std.basic_string*)((IntPtr)_Pnode + 12);
    }

    internal unsafe static std.AnimEntryMap.allocator_type* GetSelfAllocator(std.AnimEntryMap.allocator_type* c)
    {
        return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsLessString(std.StringLess* c, std.basic_string* _Left, std.basic_string* _Right)
    {
        sbyte* text;
        uint length = (uint)(*(int*)((IntPtr)_Right + 16));
        if (16u <= (uint)(*(int*)((IntPtr)_Right + 20)))
        {
            text = (sbyte*)(*(int*)_Right);
        }
        else
        {
            text = (sbyte*)_Right;
        }
        // A strict less-than: equal strings return false, as the map ordering requires.
        return CompareStrings(_Left, 0u, (uint)(*(int*)((IntPtr)_Left + 16)), text, length) < 0;
    }

    /// <summary>
    /// Returns null when no file was open, when finishing pending output fails, or when fclose
    /// fails. fclose is still attempted after a failed EndWrite.
    /// </summary>
    internal unsafe static std.basic_filebuf* CloseFile(std.basic_filebuf* c)
    {
        std.basic_filebuf* result = c;
        if (*(int*)((IntPtr)c + 84) == 0)
        {
            result = null;
        }
        else
        {
            if (!EndWrite(c))
            {
                result = null;
            }
            if (fclose((_iobuf*)(*(int*)((IntPtr)c + 84))) != 0)
            {
                result = null;
            }
        }
        *(sbyte*)((IntPtr)c + 80) = 0;
        *(sbyte*)((IntPtr)c + 73) = 0;
        ResetStreamPointers((std.basic_streambuf*)c);
        *(int*)((IntPtr)c + 84) = 0;
        *(int*)((IntPtr)c + 76) = InitialConversionState;
        *(int*)((IntPtr)c + 68) = 0;
        return result;
    }

    /// <summary>
    /// Only _Openfl sets the flag at offset 80. CloseFile clears it again.
    /// </summary>
    internal unsafe static void AttachFile(std.basic_filebuf* c, _iobuf* _File, std.basic_filebuf._Initfl _Which)
    {
        int closeOnExit = (_Which == std.basic_filebuf._Initfl._Openfl) ? 1 : 0;
        *(sbyte*)((IntPtr)c + 80) = (sbyte)closeOnExit;
        *(sbyte*)((IntPtr)c + 73) = 0;
        ResetStreamPointers((std.basic_streambuf*)c);
        // The get and put pointers are aimed at the FILE's own buffer fields (offset 8 for the
        // next position, 4 for the count). Reading and writing then move through the C runtime
        // buffer directly. With a null file they stay reset.
        if (_File != null)
        {
            sbyte** bufferBase = (sbyte**)((IntPtr)_File + 8);
            *(int*)((IntPtr)c + 16) = (int)bufferBase;
            *(int*)((IntPtr)c + 20) = (int)bufferBase;
            *(int*)((IntPtr)c + 32) = (int)_File;
            *(int*)((IntPtr)c + 36) = (int)_File;
            _iobuf* bufferCount = (_iobuf*)((IntPtr)_File + 4);
            *(int*)((IntPtr)c + 48) = (int)bufferCount;
            *(int*)((IntPtr)c + 52) = (int)bufferCount;
        }
        *(int*)((IntPtr)c + 84) = (int)_File;
        *(int*)((IntPtr)c + 76) = InitialConversionState;
        *(int*)((IntPtr)c + 68) = 0;
    }

    internal unsafe static std.AnimEntryMap.iterator* InitWithNodeIter(std.AnimEntryMap.iterator* c, std.AnimEntryMap._Node* _Pnode, std.AnimEntryMap._Tree_val* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.AnimEntryMap.value_type* GetIteratorValueAlt(std.AnimEntryMap.iterator* c)
    {
        return (std.AnimEntryMap.value_type*)(*(int*)c + 12);
    }

    internal unsafe static std.AnimEntryMap.const_iterator* InitEmptyConstIterator(std.AnimEntryMap.const_iterator* c)
    {
        *(int*)c = 0;
        return c;
    }

    internal unsafe static std.AnimEntryMap.const_iterator* ResetConstIterator(std.AnimEntryMap.const_iterator* _Ptr)
    {
        ReleaseNodeIterator((std.AnimEntryMap._Tree_unchecked_const_iterator*)_Ptr);
        return _Ptr;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEqualConstIterator(std.AnimEntryMap.const_iterator* c, std.AnimEntryMap.const_iterator* _Right)
    {
        return *(int*)c == *(int*)_Right;
    }

    internal unsafe static std.AnimEntryMap._Node* GetIteratorNode(std.AnimEntryMap._Tree_unchecked_const_iterator* c)
    {
        return (std.AnimEntryMap._Node*)(*(int*)c);
    }

    /// <summary>
    /// The byte at offset 4 marks end of stream. A null buffer gives an iterator already at its
    /// end.
    /// </summary>
    internal unsafe static std.istreambuf_iterator* InitInputIterator(std.istreambuf_iterator* _Ptr, std.basic_streambuf* _Sb)
    {
        *(int*)_Ptr = (int)_Sb;
        *(sbyte*)((IntPtr)_Ptr + 4) = (sbyte)(_Sb == null ? 1 : 0);
        return _Ptr;
    }

    /// <summary>
    /// The 64-bit field at offset 0 starts at 0. The file position goes at offset 8 and the
    /// conversion state at 16.
    /// </summary>
    internal unsafe static std.fpos* InitFpos(std.fpos* c, int _State, long _Fileposition)
    {
        *(long*)c = 0L;
        *(long*)((IntPtr)c + 8) = _Fileposition;
        *(int*)((IntPtr)c + 16) = _State;
        return c;
    }

    internal unsafe static int GetFposState(std.fpos* c)
    {
        return *(int*)((IntPtr)c + 16);
    }

    internal unsafe static long GetFposOffset(std.fpos* c)
    {
        return *(long*)((IntPtr)c + 8);
    }

    /// <summary>
    /// The offsets pair up as get and put: first at 16 and 20, next at 32 and 36, count at 48 and
    /// 52.
    /// </summary>
    internal unsafe static void SetStreamPointers(std.basic_streambuf* c, sbyte** _Gf, sbyte** _Gn, int* _Gc, sbyte** _Pf, sbyte** _Pn, int* _Pc)
    {
        *(int*)((IntPtr)c + 16) = (int)_Gf;
        *(int*)((IntPtr)c + 20) = (int)_Pf;
        *(int*)((IntPtr)c + 32) = (int)_Gn;
        *(int*)((IntPtr)c + 36) = (int)_Pn;
        *(int*)((IntPtr)c + 48) = (int)_Gc;
        *(int*)((IntPtr)c + 52) = (int)_Pc;
    }

    /// <summary>
    /// Nodes in this map carry a larger value, so the is-nil byte sits at 113. The link layout is
    /// the same as in the bone map.
    /// </summary>
    internal unsafe static sbyte* GetIsNilFlag(std.AnimEntryMap._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 113);
    }

    internal unsafe static std.AnimEntryMap._Node** GetLeftLink(std.AnimEntryMap._Node* _Pnode)
    {
        return (std.AnimEntryMap._Node**)_Pnode;
    }

    internal unsafe static std.AnimEntryMap._Node** GetParentLink(std.AnimEntryMap._Node* _Pnode)
    {
        return (std.AnimEntryMap._Node**)((IntPtr)_Pnode + 4);
    }

    internal unsafe static std.AnimEntryMap._Node** GetRightLink(std.AnimEntryMap._Node* _Pnode)
    {
        return (std.AnimEntryMap._Node**)((IntPtr)_Pnode + 8);
    }

    internal unsafe static std.AnimEntryMap.value_type* GetNodeValueView(std.AnimEntryMap._Node* _Pnode)
    {
        return (std.AnimEntryMap.value_type*)((IntPtr)_Pnode + 12);
    }

    [SpecialName]
    internal unsafe static std.AnimEntryMap.allocator_type* AssignSelfAllocator(std.AnimEntryMap.allocator_type* c, std.AnimEntryMap.allocator_type* other)
    {
        return c;
    }

    // the GLA-Merge window: base GLA, GLA to merge in, output GLA, a Merge button and a status line
    [STAThread]
    internal static void Main()
    {
        Application.EnableVisualStyles();
        // The window has a fixed border and no maximize box because every control uses fixed pixel
        // positions.
        Form form = new Form { Text = "GLA-Merge", Width = 540, Height = 235, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false };
        string[] captions = { "Base GLA", "GLA to merge in", "Output GLA" };
        TextBox[] paths = new TextBox[3];
        // Rows are 30 pixels apart. Each label sits 3 pixels lower than its text box so the
        // captions line up with the text.
        for (int i = 0; i < 3; i++)
        {
            form.Controls.Add(new Label { Text = captions[i], Left = 12, Top = 15 + i * 30, Width = 110 });
            paths[i] = new TextBox { Left = 125, Top = 12 + i * 30, Width = 385 };
            form.Controls.Add(paths[i]);
        }
        Label status = new Label { Left = 12, Top = 140, Width = 500, Height = 45, Text = "Choose the files, then Merge." };
        Button merge = new Button { Text = "Merge", Left = 435, Top = 102 };
        // Whatever string MergeFromWindow returns is shown as is in the status line. The three
        // boxes are read at click time, not when the window is built.
        merge.Click += (sender, e) => status.Text = MergeFromWindow(paths[0].Text, paths[1].Text, paths[2].Text);
        form.Controls.Add(merge);
        form.Controls.Add(status);
        Application.Run(form);
    }
}
