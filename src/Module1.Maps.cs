/*
 * Provides raw-memory helpers for two string-keyed tree maps (AnimEntryMap and StringMap), for the
 * strings and string arrays they hold, and for decoding packed bone matrices. Everything works
 * through untyped pointers at fixed byte offsets. A tree keeps its head node pointer at offset 4
 * and its element count at offset 8. A node keeps its left, parent and right links at 0, 4 and 8
 * and its value at 12. An iterator is a single 32-bit node pointer, so every pointer cast through
 * int assumes a 32-bit process. Construct helpers reset a string to an empty inline form before
 * copying into it, and destroy helpers release a node's value before freeing the node.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Frees the node's memory directly; the allocator and count arguments are not read.
    /// </summary>
    internal unsafe static void FreeNode(std.AnimEntryMap._Node_allocator* c, std.AnimEntryMap._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// An iterator is just the node address stored as its first 32-bit word, so the tree argument
    /// is ignored.
    /// </summary>
    internal unsafe static std.AnimEntryMap.const_iterator* InitIteratorAtNode(std.AnimEntryMap.const_iterator* c, std.AnimEntryMap._Node* _Pnode, std.AnimEntryMap._Tree_val* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    /// <summary>
    /// Node values start 12 bytes into a node, after the left, parent and right links, so the value
    /// address is the stored node pointer plus 12.
    /// </summary>
    internal unsafe static std.AnimEntryMap.value_type* GetConstIteratorValue(std.AnimEntryMap.const_iterator* c)
    {
        return (std.AnimEntryMap.value_type*)(*(int*)c + 12);
    }

    /// <summary>
    /// Writing zero leaves the iterator pointing at no node.
    /// </summary>
    internal unsafe static std.AnimEntryMap._Tree_unchecked_const_iterator* ClearIterator(std.AnimEntryMap._Tree_unchecked_const_iterator* c)
    {
        *(int*)c = 0;
        return c;
    }

    /// <summary>
    /// In an AnimEntryMap node the color byte is at offset 112, unlike the StringMap node where it
    /// sits at 68.
    /// </summary>
    internal unsafe static sbyte* GetColorFlag(std.AnimEntryMap._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 112);
    }

    /// <summary>
    /// Returns the storage untouched; neither the comparator nor the allocator is stored.
    /// </summary>
    internal unsafe static std.AnimEntryMap._Tree_nod* ConstructFromArgument(std.AnimEntryMap._Tree_nod* c, std.StringLess* _Parg, std.AnimEntryMap.allocator_type* _Al)
    {
        return c;
    }

    internal unsafe static std.AnimEntryMap._Tree_unchecked_const_iterator* InitIteratorToNode(std.AnimEntryMap._Tree_unchecked_const_iterator* c, std.AnimEntryMap._Node* _Pnode, std.AnimEntryMap._Tree_val* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.AnimEntryMap._Tmap_traits* PassThroughArgument(std.AnimEntryMap._Tmap_traits* c, std.StringLess _Parg)
    {
        return c;
    }

    internal unsafe static std.basic_istream* ExtractWord(std.basic_istream* _Istr, std.basic_string* _Str)
    {
        return ReadWord(_Istr, _Str);
    }

    /// <summary>
    /// The node is built from the value first, so InsertAnimEntryNode receives a finished node, and
    /// its result is written through e, which is also returned.
    /// </summary>
    internal unsafe static std.AnimEntryMap.iterator* InsertValueAtPosition(std.AnimEntryMap._Tree* c, std.AnimEntryMap.iterator* e, std.AnimEntryMap.const_iterator _Where, std.AnimEntryMap.value_type* _Val)
    {
        InsertAnimEntryNode(c, e, _Where, CreateAnimEntryNode((std.AnimEntryMap._Tree_val*)c, _Val));
        return e;
    }

    internal unsafe static std.basic_string* PassThroughString(std.basic_string* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Builds a copy of _Src in the uninitialized string at _Pdest; a null _Pdest skips
    /// construction but still counts as success.
    /// </summary>
    internal unsafe static void ConstructStringFromSource(std.StringVector.allocator_type* _Alval, std.basic_string* _Pdest, std.basic_string* _Src)
    {
        bool _Success = false;
        try
        {
            // The capacity at offset 20 is set to 15, the size at offset 16 to 0, and the first
            // byte to a terminator, which makes a valid empty inline string before anything is
            // copied into it.
            if (_Pdest != null)
            {
                *(int*)((IntPtr)_Pdest + 20) = 15;
                *(int*)((IntPtr)_Pdest + 16) = 0;
                *(sbyte*)_Pdest = 0;
                // Copies from offset 0 with the largest count a uint holds.
                CopyStringRange(_Pdest, _Src, 0, uint.MaxValue);
            }
            _Success = true;
        }
        finally
        {
            // If the copy throws, _Success stays false, and the destination is passed to the
            // two-argument delete before the exception continues.
            if (!_Success)
                delete((void*)_Pdest, (void*)_Pdest);
        }
    }

    /// <summary>
    /// Same steps as ConstructStringFromSource: reset to empty inline form, copy, and pass the
    /// destination to delete if the copy throws.
    /// </summary>
    internal unsafe static void ConstructStringFromSourceAlt(std.StringVector.allocator_type* _Alval, std.basic_string* _Pdest, std.basic_string* _Src)
    {
        bool _Success = false;
        try
        {
            if (_Pdest != null)
            {
                *(int*)((IntPtr)_Pdest + 20) = 15;
                *(int*)((IntPtr)_Pdest + 16) = 0;
                *(sbyte*)_Pdest = 0;
                CopyStringRange(_Pdest, _Src, 0, uint.MaxValue);
            }
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Pdest, (void*)_Pdest);
        }
    }

    internal unsafe static std.AnimEntryMap.value_type* PassThroughValue(std.AnimEntryMap.value_type* _Val)
    {
        return _Val;
    }

    internal unsafe static std.basic_string* CastToStringPointer(std.AnimEntryMap.value_type* _Val)
    {
        return (std.basic_string*)_Val;
    }

    /// <summary>
    /// Returns true only when the left string orders before the right one, that is, when
    /// CompareStrings gives a negative result for the full left string against the right string's
    /// characters.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsLessThanString(std.basic_string* _Left, std.basic_string* _Right)
    {
        sbyte* _Rptr;

        // The right string's length is read from offset 16.
        uint _Rsize = (uint)(*(int*)((IntPtr)_Right + 16));
        // A capacity of 16 or more means the characters live in a separate buffer whose address is
        // the first word; below that they sit inline at the start of the object. For example,
        // capacity 15 reads inline and capacity 31 follows the pointer.
        if (16u <= (uint)(*(int*)((IntPtr)_Right + 20)))
            _Rptr = (sbyte*)(*(int*)_Right);
        else
            _Rptr = (sbyte*)_Right;
        return CompareStrings(_Left, 0u, (uint)(*(int*)((IntPtr)_Left + 16)), _Rptr, _Rsize) < 0;
    }

    internal unsafe static AnimEntry_s* PassThroughAnimEntry(AnimEntry_s* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.AnimEntryMap._Node_allocator* PassThroughAllocator(std.AnimEntryMap._Node_allocator* c, std.AnimEntryMap.allocator_type* e)
    {
        return c;
    }

    /// <summary>
    /// Same construct-then-copy pattern as ConstructStringFromSource; the allocator argument is not
    /// used.
    /// </summary>
    internal unsafe static void ConstructStringCopyInPlace(std.StringVector.allocator_type* c, std.basic_string* _Ptr, std.basic_string* _Val)
    {
        bool _Success = false;
        try
        {
            if (_Ptr != null)
            {
                *(int*)((IntPtr)_Ptr + 20) = 15;
                *(int*)((IntPtr)_Ptr + 16) = 0;
                *(sbyte*)_Ptr = 0;
                CopyStringRange(_Ptr, _Val, 0, uint.MaxValue);
            }
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Ptr, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Reads the element count kept at offset 8 of the tree.
    /// </summary>
    internal unsafe static uint GetNodeCount(std.AnimEntryMap._Tree* c)
    {
        return (uint)(*(int*)((IntPtr)c + 8));
    }

    internal unsafe static std.AnimEntryMap.const_iterator* ResetIteratorState(std.AnimEntryMap.const_iterator* c)
    {
        ReleaseNodeIterator((std.AnimEntryMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    /// <summary>
    /// Returns a fixed limit whatever the tree holds; GetMaxAllocatorSize returns the same value.
    /// </summary>
    internal unsafe static uint GetMaxSize(std.AnimEntryMap._Tree* c)
    {
        return 42949672U;
    }

    internal unsafe static std.AnimEntryMap.iterator* ResetInsertIterator(std.AnimEntryMap.iterator* c)
    {
        ReleaseNodeIterator((std.AnimEntryMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    internal unsafe static uint GetMaxAllocatorSize(std.AnimEntryMap.allocator_type* c)
    {
        return 42949672U;
    }

    internal unsafe static std.basic_istream* PassThroughStringArg(std.basic_istream* _Arg)
    {
        return _Arg;
    }

    internal static void ResetBuu()
    {
        buu = 0;
    }

    internal unsafe static std.AnimEntryMap.value_type* PassThroughValueArg(std.AnimEntryMap.value_type* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.basic_string* PassThroughStringPtr(std.basic_string* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same construct-then-copy pattern, with cleanup through delete if the copy throws.
    /// </summary>
    internal unsafe static void ConstructStringFromCopy(std.StringVector.allocator_type* c, std.basic_string* _Ptr, std.basic_string* _Val)
    {
        bool _Success = false;
        try
        {
            if (_Ptr != null)
            {
                *(int*)((IntPtr)_Ptr + 20) = 15;
                *(int*)((IntPtr)_Ptr + 16) = 0;
                *(sbyte*)_Ptr = 0;
                CopyStringRange(_Ptr, _Val, 0, uint.MaxValue);
            }
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Ptr, (void*)_Ptr);
        }
    }

    internal unsafe static std.basic_string* PassThroughStringArgAlt(std.basic_string* _Arg)
    {
        return _Arg;
    }

    internal static void ResetBvu()
    {
        bvu = 0;
    }

    /// <summary>
    /// Same construct-then-copy pattern, with no allocator parameter.
    /// </summary>
    internal unsafe static void ConstructStringInPlace(std.basic_string* _Ptr, std.basic_string* _Val)
    {
        bool _Success = false;
        try
        {
            if (_Ptr != null)
            {
                *(int*)((IntPtr)_Ptr + 20) = 15;
                *(int*)((IntPtr)_Ptr + 16) = 0;
                *(sbyte*)_Ptr = 0;
                CopyStringRange(_Ptr, _Val, 0, uint.MaxValue);
            }
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Ptr, (void*)_Ptr);
        }
    }

    internal unsafe static std.AnimEntryMap.iterator* PassThroughInsertIterator(std.AnimEntryMap.iterator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies a whole key/value pair into uninitialized storage through CopyAnimEntryPair; if that
    /// throws, the destination is passed to delete.
    /// </summary>
    internal unsafe static void ConstructValueFromSource(std.AnimEntryMap.allocator_type* _Alval, std.AnimEntryMap.value_type* _Pdest, std.AnimEntryMap.value_type* _Src)
    {
        bool _Success = false;
        try
        {
            if (_Pdest != null)
                CopyAnimEntryPair(_Pdest, _Src);
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Pdest, (void*)_Pdest);
        }
    }

    internal unsafe static std.AnimEntryMap.iterator* PassThroughInsertIteratorAlt(std.AnimEntryMap.iterator* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ConstructValueInPlace(std.AnimEntryMap.allocator_type* c, std.AnimEntryMap.value_type* _Ptr, std.AnimEntryMap.value_type* _Val)
    {
        bool _Success = false;
        try
        {
            if (_Ptr != null)
                CopyAnimEntryPair(_Ptr, _Val);
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Ptr, (void*)_Ptr);
        }
    }

    internal unsafe static std.basic_string* PassThroughStringArgThird(std.basic_string* _Arg)
    {
        return _Arg;
    }

    internal unsafe static AnimEntry_s* PassThroughAnimEntryAlt(AnimEntry_s* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.basic_string* PassThroughStringArgFourth(std.basic_string* _Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// Each of these Init methods stores one fixed enum value into its static field and reads no
    /// input.
    /// </summary>
    internal static void InitYesNoMaybeValueOne()
    {
        dpw = vc_attributes.YesNoMaybe.Yes;
    }

    internal static void InitYesNoMaybeValueTwo()
    {
        dqc = vc_attributes.YesNoMaybe.No;
    }

    internal static void InitYesNoMaybeValueThree()
    {
        dqa = vc_attributes.YesNoMaybe.Maybe;
    }

    internal static void InitAccessTypeZero()
    {
        dps = vc_attributes.AccessType.NoAccess;
    }

    internal static void InitAccessTypeOne()
    {
        dqb = vc_attributes.AccessType.Read;
    }

    internal static void InitAccessTypeTwo()
    {
        dpp = vc_attributes.AccessType.Write;
    }

    internal static void InitAccessTypeThree()
    {
        dpu = vc_attributes.AccessType.ReadWrite;
    }

    internal static void InitInfinityDouble()
    {
        dpo = double.PositiveInfinity;
    }

    /// <summary>
    /// Copies whatever dpo holds at the time of the call, so dpr becomes positive infinity only if
    /// InitInfinityDouble has already run.
    /// </summary>
    internal static void CopyInfinityDouble()
    {
        dpr = dpo;
    }
    /// <summary>
    /// Measures the null-terminated pattern and delegates to the overload that takes an explicit
    /// count. For "abc" the count is 3; an empty pattern gives 0.
    /// </summary>
    internal unsafe static uint FindSubstring(std.basic_string* c, sbyte* _Ptr, uint _Off)
    {
        sbyte* _Endptr = _Ptr;
        // The first byte is checked before the loop, so an empty string leaves _Endptr at _Ptr.
        if (*_Ptr != 0)
            do
                ++_Endptr; while (*_Endptr != 0);
        int _Count = (int)(_Endptr - _Ptr);
        return FindSubstring(c, _Ptr, _Off, (uint)_Count);
    }

    /// <summary>
    /// Same length scan as FindSubstring, delegating to the counted reverse search.
    /// </summary>
    internal unsafe static uint ReverseFindSubstring(std.basic_string* c, sbyte* _Ptr, uint _Off)
    {
        sbyte* _Endptr = _Ptr;
        if (*_Ptr != 0)
            do
                ++_Endptr; while (*_Endptr != 0);
        int _Count = (int)(_Endptr - _Ptr);
        return ReverseFindSubstring(c, _Ptr, _Off, (uint)_Count);
    }

    /// <summary>
    /// Same length scan, delegating to the counted search for any of the given characters.
    /// </summary>
    internal unsafe static uint FindFirstOfChars(std.basic_string* c, sbyte* _Ptr, uint _Off)
    {
        sbyte* _Endptr = _Ptr;
        if (*_Ptr != 0)
            do
                ++_Endptr; while (*_Endptr != 0);
        int _Count = (int)(_Endptr - _Ptr);
        return FindFirstOfChars(c, _Ptr, _Off, (uint)_Count);
    }

    /// <summary>
    /// Unlike the construct helpers above, this has no null check and no cleanup on failure; it
    /// resets c to an empty inline string and copies _Count characters from _Roff. The allocator is
    /// not read.
    /// </summary>
    internal unsafe static std.basic_string* ConstructStringWithAllocator(std.basic_string* c, std.basic_string* _Right, uint _Roff, uint _Count, std.basic_string.allocator_type* _Al)
    {
        *(int*)((IntPtr)c + 20) = 15;
        *(int*)((IntPtr)c + 16) = 0;
        *(sbyte*)c = 0;
        CopyStringRange(c, _Right, _Roff, _Count);
        return c;
    }

    /// <summary>
    /// Returns the pointer whose target holds the larger int, and _Left on a tie. For example, with
    /// values 3 and 3 it returns _Left, and with 2 and 5 it returns _Right.
    /// </summary>
    internal unsafe static int* SelectLargerPointer(int* _Left, int* _Right)
    {
        int* c;
        if (*_Left < *_Right)
            c = _Right;
        else
            c = _Left;
        return c;
    }

    internal static void InitYesNoMaybeValueFour()
    {
        drc = vc_attributes.YesNoMaybe.Yes;
    }

    internal static void InitYesNoMaybeValueFive()
    {
        dro = vc_attributes.YesNoMaybe.No;
    }

    internal static void InitYesNoMaybeValueSix()
    {
        dri = vc_attributes.YesNoMaybe.Maybe;
    }

    internal static void InitAccessTypeFour()
    {
        dqy = vc_attributes.AccessType.NoAccess;
    }

    internal static void InitAccessTypeFive()
    {
        drn = vc_attributes.AccessType.Read;
    }

    internal static void InitAccessTypeSix()
    {
        dqu = vc_attributes.AccessType.Write;
    }

    internal static void InitAccessTypeSeven()
    {
        dra = vc_attributes.AccessType.ReadWrite;
    }

    internal static void InitInfinityDoubleAlt()
    {
        dqt = double.PositiveInfinity;
    }

    internal static void CopyInfinityDoubleAlt()
    {
        dqx = dqt;
    }

    /// <summary>
    /// Stores the fixed value 32 in drd.
    /// </summary>
    internal static void SetThirtyTwoConstant()
    {
        drd = 32;
    }

    internal unsafe static void ClearMapTree(std.StringMap* c)
    {
        ClearStringMap((std.StringMap._Tree*)c);
    }

    /// <summary>
    /// Copies the string vector held at offset 40 of the event into dst and returns dst.
    /// </summary>
    internal unsafe static std.StringVector* CopyAnimEventBase(Ghoul2.AnimEvent* c, std.StringVector* dst)
    {
        CopyStringVector(dst, (std.StringVector*)((IntPtr)c + 40));
        return dst;
    }

    internal unsafe static void ReleaseStringPair(std.StringPair* c)
    {
        ReleaseStringPairBase((std.StringPair._Pair_base*)c);
    }

    /// <summary>
    /// Fills the map at offset 8 from upper and the map at offset 24 from lower, in that order.
    /// </summary>
    internal unsafe static void FillAnimEvents(Ghoul2.AnimEvent* c, std.StringVector* upper, std.StringVector* lower)
    {
        FillEventMap(c, (std.StringMap*)((IntPtr)c + 8), upper);
        FillEventMap(c, (std.StringMap*)((IntPtr)c + 24), lower);
    }

    /// <summary>
    /// Sets e to the tree's head node, the position used as the end iterator.
    /// </summary>
    internal unsafe static std.StringMap.iterator* GetTreeHeadPointer(std.StringMap._Tree* c, std.StringMap.iterator* e)
    {
        *(int*)e = *(int*)((IntPtr)c + 4);
        return e;
    }

    internal unsafe static uint GetTreeSize(std.StringMap._Tree* c)
    {
        return (uint)(*(int*)((IntPtr)c + 8));
    }

    internal unsafe static std.StringMap.iterator* FindStringMapKey(std.StringMap._Tree* c, std.StringMap.iterator* e, std.basic_string* _Keyval)
    {
        FindInStringMap(c, e, _Keyval);
        return e;
    }

    /// <summary>
    /// Each of the iterator value getters returns the node address plus 12, where the pair is
    /// stored.
    /// </summary>
    internal unsafe static std.StringMap.value_type* GetTreeIteratorPointer(std.StringMap.iterator* c)
    {
        return (std.StringMap.value_type*)(*(int*)c + 12);
    }

    internal unsafe static std.StringMap.iterator* ClearTreeIterator(std.StringMap.iterator* c)
    {
        ReleaseNodeIterator((std.StringMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsNotEqualIterator(std.StringMap.const_iterator* c, std.StringMap.const_iterator* _Right)
    {
        // Two iterators are equal only when they hold the same node address; the trees they came
        // from are not compared.
        return !(*(int*)c == *(int*)_Right);
    }

    /// <summary>
    /// The head node's left link, at offset 0 of the head, holds the leftmost node, so the head
    /// address itself serves as that link's address.
    /// </summary>
    internal unsafe static std.StringMap._Node** GetLeftmostLink(std.StringMap._Tree* c)
    {
        return (std.StringMap._Node**)(*(int*)((IntPtr)c + 4));
    }

    internal unsafe static void FreeMapHead(std.StringMap._Tree_val* c)
    {
        delete((void*)(*(int*)((IntPtr)c + 4)));
    }

    internal unsafe static std.StringMap.allocator_type* PassThroughTreeAllocator(std.StringMap.allocator_type* c)
    {
        return c;
    }

    internal unsafe static std.StringMap.iterator* InitTreeIteratorAtNode(std.StringMap.iterator* c, std.StringMap._Node* _Pnode, std.StringMap._Tree_val* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.StringMap.value_type* GetTreeIteratorValue(std.StringMap.iterator* c)
    {
        return (std.StringMap.value_type*)(*(int*)c + 12);
    }

    internal unsafe static std.StringMap.const_iterator* ClearConstTreeIterator(std.StringMap.const_iterator* c)
    {
        ReleaseNodeIterator((std.StringMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEqualIterator(std.StringMap.const_iterator* c, std.StringMap.const_iterator* _Right)
    {
        return *(int*)c == *(int*)_Right;
    }

    /// <summary>
    /// The head node's parent slot, at head plus 4, holds the root.
    /// </summary>
    internal unsafe static std.StringMap._Node** GetRootLink(std.StringMap._Tree* c)
    {
        return (std.StringMap._Node**)(*(int*)((IntPtr)c + 4) + 4);
    }

    /// <summary>
    /// A non-zero byte at offset 69 marks the head sentinel rather than a real element;
    /// DestroyTreeSubtree stops on it.
    /// </summary>
    internal unsafe static sbyte* GetIsNilFlag(std.StringMap._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 69);
    }

    internal unsafe static std.basic_string* GetTreeNodeValue(std.StringMap._Node* _Pnode)
    {
        return (std.basic_string*)((IntPtr)_Pnode + 12);
    }

    /// <summary>
    /// The left link is the node's first word, so the node address doubles as the address of the
    /// link.
    /// </summary>
    internal unsafe static std.StringMap._Node** GetLeftLink(std.StringMap._Node* _Pnode)
    {
        return (std.StringMap._Node**)_Pnode;
    }

    internal unsafe static std.StringMap._Node** GetRightLink(std.StringMap._Node* _Pnode)
    {
        return (std.StringMap._Node**)((IntPtr)_Pnode + 8);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.StringMap.allocator_type* AssignTreeAllocator(std.StringMap.allocator_type* c, std.StringMap.allocator_type* e)
    {
        return c;
    }

    internal unsafe static void FreeTreeNode(std.StringMap._Node_allocator* c, std.StringMap._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal unsafe static std.StringMap.const_iterator* InitConstTreeIterator(std.StringMap.const_iterator* c, std.StringMap._Node* _Pnode, std.StringMap._Tree_val* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.StringMap.value_type* GetConstTreeIteratorValue(std.StringMap.const_iterator* c)
    {
        return (std.StringMap.value_type*)(*(int*)c + 12);
    }

    internal unsafe static sbyte* GetColorFlag(std.StringMap._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 68);
    }

    /// <summary>
    /// The parent link sits between the left link at 0 and the right link at 8.
    /// </summary>
    internal unsafe static std.StringMap._Node** GetParentLink(std.StringMap._Node* _Pnode)
    {
        return (std.StringMap._Node**)((IntPtr)_Pnode + 4);
    }

    internal unsafe static std.StringMap.value_type* GetTreeNodeValueAddress(std.StringMap._Node* _Pnode)
    {
        return (std.StringMap.value_type*)((IntPtr)_Pnode + 12);
    }

    internal unsafe static std.StringMap._Tree_nod* ConstructTreeFromArgument(std.StringMap._Tree_nod* c, std.StringLess* _Parg, std.StringMap.allocator_type* _Al)
    {
        return c;
    }

    internal unsafe static std.StringMap._Tree_unchecked_const_iterator* InitIteratorToNode(std.StringMap._Tree_unchecked_const_iterator* c, std.StringMap._Node* _Pnode, std.StringMap._Tree_val* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    /// <summary>
    /// Frees a subtree together with its values. The loop walks down the left spine, and the right
    /// subtree of each node is freed by recursion, so recursion depth follows the right links only.
    /// </summary>
    internal unsafe static void DestroyTreeSubtree(std.StringMap._Tree* c, std.StringMap._Node* _Rootnode)
    {
        std.StringMap._Node* _Pnode = _Rootnode;
        // Starting on the sentinel means there is nothing to free.
        if (*(sbyte*)((IntPtr)_Rootnode + 69) == 0)
            do
            {
                // The right child is freed before its parent, while the parent's links can still
                // be read.
                DestroyTreeSubtree(c, (std.StringMap._Node*)(*(int*)((IntPtr)_Pnode + 8)));
                // The left child is saved before the current node is deleted, because its links
                // become unreadable once it is freed.
                _Pnode = (std.StringMap._Node*)(*(int*)_Pnode);
                {
                    std.StringMap.value_type* _Pair_ptr = (std.StringMap.value_type*)((IntPtr)_Rootnode + 12);
                    // The string pair at offset 12 is released before the node memory goes.
                    ReleaseStringMapValue((std.StringMap._Pair_base*)_Pair_ptr);
                }
                // Frees the node just visited, which still sits in _Rootnode; the loop then
                // continues from the saved left child until that child is the sentinel.
                delete((void*)_Rootnode);
                _Rootnode = _Pnode;
            }
            while (*(sbyte*)((IntPtr)_Pnode + 69) == 0);
    }

    /// <summary>
    /// The head's right slot, at head plus 8, holds the rightmost node.
    /// </summary>
    internal unsafe static std.StringMap._Node** GetRightmostLink(std.StringMap._Tree* c)
    {
        return (std.StringMap._Node**)(*(int*)((IntPtr)c + 4) + 8);
    }

    internal unsafe static std.StringMap._Tmap_traits* PassThroughTreeIterator(std.StringMap._Tmap_traits* c, std.StringLess _Parg)
    {
        return c;
    }

    internal unsafe static std.StringMap._Node* GetIteratorNode(std.StringMap._Tree_unchecked_const_iterator* c)
    {
        return (std.StringMap._Node*)(*(int*)c);
    }

    internal unsafe static std.StringPair* InitStringPair(std.StringPair* c, std.basic_string* _Val1, std.basic_string* _Val2)
    {
        InitStringPairBase((std.StringPair._Pair_base*)c, _Val1, _Val2);
        return c;
    }

    /// <summary>
    /// Copies each string in the range [_First, _Last) into consecutive destination slots and
    /// returns the address just past the last one written.
    /// </summary>
    internal unsafe static std.basic_string* CopyStringRange(std.basic_string* _First, std.basic_string* _Last, std.basic_string* _Dest)
    {
        std.basic_string* _Firstn = _First, _Destn = _Dest;
        // An empty range copies nothing and returns _Dest unchanged.
        if (_First != _Last)
        {
            do
            {
                CopyStringRange(_Destn, _Firstn, 0, uint.MaxValue);
                // Strings are 28 bytes apart, so copying 3 strings returns _Dest plus 84.
                // Destination slots are not reset to empty before the copy, unlike the construct
                // helpers.
                _Destn = (std.basic_string*)((IntPtr)_Destn + 28);
                _Firstn = (std.basic_string*)((IntPtr)_Firstn + 28);
            }
            while (_Firstn != _Last);
        }
        return _Destn;
    }

    /// <summary>
    /// The vector's allocator is found at offset 12 of the vector and handed to
    /// ConstructStringCopies together with a non-scalar iterator tag.
    /// </summary>
    internal unsafe static std.basic_string* CopyRangeWithAllocator(std.StringVector* c, std.basic_string* _First, std.basic_string* _Last, std.basic_string* _Ptr)
    {
        std._Nonscalar_ptr_iterator_tag _Tag_ = default(std._Nonscalar_ptr_iterator_tag);
        return ConstructStringCopies(_First, _Last, _Ptr, (std.StringVector.allocator_type*)((IntPtr)c + 12), _Tag_);
    }

    internal unsafe static std.basic_string* CastToTreeValuePointer(std.StringMap.value_type* _Val)
    {
        return (std.basic_string*)_Val;
    }

    internal unsafe static std.StringMap.value_type* PassThroughTreeValue(std.StringMap.value_type* _Val)
    {
        return _Val;
    }

    internal unsafe static void DestroyTreeValue(std.StringMap.allocator_type* _Alval, std.StringMap.value_type* _Pdest)
    {
        ReleaseStringMapValue((std.StringMap._Pair_base*)_Pdest);
    }

    internal unsafe static std.StringMap._Node_allocator* PassThroughNodeAllocator(std.StringMap._Node_allocator* c, std.StringMap.allocator_type* e)
    {
        return c;
    }

    internal unsafe static void DestroyTreeValueInPlace(std.StringMap.allocator_type* c, std.StringMap.value_type* _Ptr)
    {
        ReleaseStringMapValue((std.StringMap._Pair_base*)_Ptr);
    }

    internal unsafe static std.StringPair* PassThroughPairArg(std.StringPair* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.StringMap._Pairib* InsertStringPair(std.StringMap._Tree* c, std.StringMap._Pairib* e, std.StringPair* _Val)
    {
        InsertStringMapNode(c, e, CreateStringMapNode((std.StringMap._Tree_val*)c, _Val), false);
        return e;
    }

    /// <summary>
    /// Same copy loop as CopyStringRange; the tag only selects this overload.
    /// </summary>
    internal unsafe static std.basic_string* CopyStringRangeTagged(std.basic_string* _First, std.basic_string* _Last, std.basic_string* _Dest, std._Nonscalar_ptr_iterator_tag _Tag)
    {
        if (_First != _Last)
        {
            do
            {
                CopyStringRange(_Dest, _First, 0, uint.MaxValue);
                _Dest = (std.basic_string*)((IntPtr)_Dest + 28);
                _First = (std.basic_string*)((IntPtr)_First + 28);
            }
            while (_First != _Last);
        }
        return _Dest;
    }

    internal unsafe static std.basic_string* CopyRangeToDestination(std.basic_string* _First, std.basic_string* _Last, std.basic_string* _Dest, std.StringVector.allocator_type* _Al)
    {
        std._Nonscalar_ptr_iterator_tag _Tag_ = default(std._Nonscalar_ptr_iterator_tag);
        return ConstructStringCopies(_First, _Last, _Dest, _Al, _Tag_);
    }

    internal unsafe static std.StringMap.iterator* PassThroughTreeBase(std.StringMap.iterator* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void DestroyTreeValueCopy(std.StringMap.value_type* _Ptr)
    {
        ReleaseStringMapValue((std.StringMap._Pair_base*)_Ptr);
    }

    /// <summary>
    /// Always releases the pair; the memory is freed only when bit 0 of e is set. For example, e =
    /// 1 frees it and e = 0 leaves it allocated. The address is returned either way.
    /// </summary>
    internal unsafe static void* DestroyTreeValueAndFree(std.StringMap.value_type* c, uint e)
    {
        ReleaseStringMapValue((std.StringMap._Pair_base*)c);

        if ((e & 1u) != 0u)
            delete((void*)c);
        return (void*)c;
    }

    internal unsafe static void DestroyTreeValueOnly(std.StringMap.value_type* c)
    {
        ReleaseStringMapValue((std.StringMap._Pair_base*)c);
    }

    internal unsafe static std.StringMap.iterator* ClearTreeBase(std.StringMap.iterator* c)
    {
        ReleaseNodeIterator((std.StringMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    /// <summary>
    /// Returns a fixed limit for StringMap that is independent of the tree's contents;
    /// GetTreeAllocatorMaxSize returns the same value.
    /// </summary>
    internal unsafe static uint GetTreeMaxSize(std.StringMap._Tree* c)
    {
        return 76695844U;
    }

    internal unsafe static std.StringMap.const_iterator* ClearConstTreeBase(std.StringMap.const_iterator* c)
    {
        ReleaseNodeIterator((std.StringMap._Tree_unchecked_const_iterator*)c);
        return c;
    }

    internal unsafe static uint GetTreeAllocatorMaxSize(std.StringMap.allocator_type* c)
    {
        return 76695844U;
    }

    internal unsafe static std.StringMap.iterator* PassThroughTreeIteratorAlt(std.StringMap.iterator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Builds a map pair from a string pair in uninitialized storage; if InitStringMapValue throws,
    /// the destination is passed to delete.
    /// </summary>
    internal unsafe static void ConstructTreeValueFromSource(std.StringMap.allocator_type* _Alval, std.StringMap.value_type* _Pdest, std.StringPair* _Src)
    {
        bool _Success = false;
        try
        {
            if (_Pdest != null)
                InitStringMapValue(_Pdest, _Src);
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Pdest, (void*)_Pdest);
        }
    }
    internal unsafe static void ConstructTreeValueInPlace(std.StringMap.allocator_type* c, std.StringMap.value_type* _Ptr, std.StringPair* _Val)
    {
        bool _Success = false;
        try
        {
            if (_Ptr != null)
                InitStringMapValue(_Ptr, _Val);
            _Success = true;
        }
        finally
        {
            if (!_Success)
                delete((void*)_Ptr, (void*)_Ptr);
        }
    }
    internal static void InitYesNoMaybeValueSeven()
    {
        dsc = vc_attributes.YesNoMaybe.Yes;
    }

    internal static void InitYesNoMaybeValueEight()
    {
        dsi = vc_attributes.YesNoMaybe.No;
    }

    internal static void InitYesNoMaybeValueNine()
    {
        dsg = vc_attributes.YesNoMaybe.Maybe;
    }

    internal static void InitAccessTypeEight()
    {
        dry = vc_attributes.AccessType.NoAccess;
    }

    internal static void InitAccessTypeNine()
    {
        dsh = vc_attributes.AccessType.Read;
    }

    internal static void InitAccessTypeTen()
    {
        drv = vc_attributes.AccessType.Write;
    }

    internal static void InitAccessTypeEleven()
    {
        dsa = vc_attributes.AccessType.ReadWrite;
    }

    internal static void InitInfinityDoubleThird()
    {
        dru = double.PositiveInfinity;
    }


    /// <summary>
    /// Computes the square root in double through Math.Sqrt and narrows it to float; a negative
    /// input gives NaN.
    /// </summary>
    internal static float sqrtf(float _X)
    {
        return (float)Math.Sqrt(_X);
    }

    internal static void CopyInfinityDoubleSecond()
    {
        drx = dru;
    }

    /// <summary>
    /// Decodes a 3x4 matrix from twelve unsigned 16-bit values at comp (24 bytes). The first three
    /// are the translation, and the remaining nine are the rotation rows in order.
    /// </summary>
    internal unsafe static void MC_UnCompress(mdxaBone_t* mat, byte* comp)
    {
        // Each value is stored offset by 32768, so subtracting gives a signed amount that is then
        // scaled by 1/64. For example, a raw 32832 decodes to 64 * 0.015625 = 1.0, and 32768
        // decodes to 0.
        mat->_14 = (*(ushort*)comp - 32768) * 0.015625f;
        mat->_24 = (*(ushort*)(comp + 2) - 32768) * 0.015625f;
        mat->_34 = (*(ushort*)(comp + 4) - 32768) * 0.015625f;

        // Rotation entries use a much finer scale than the translation, so a raw value near 32768
        // plus or minus 32767 covers about -1 to 1.
        mat->_11 = (*(ushort*)(comp + 6) - 32768) * 3.051944e-05f;
        mat->_12 = (*(ushort*)(comp + 8) - 32768) * 3.051944e-05f;
        mat->_13 = (*(ushort*)(comp + 10) - 32768) * 3.051944e-05f;

        mat->_21 = (*(ushort*)(comp + 12) - 32768) * 3.051944e-05f;
        mat->_22 = (*(ushort*)(comp + 14) - 32768) * 3.051944e-05f;
        mat->_23 = (*(ushort*)(comp + 16) - 32768) * 3.051944e-05f;

        mat->_31 = (*(ushort*)(comp + 18) - 32768) * 3.051944e-05f;
        mat->_32 = (*(ushort*)(comp + 20) - 32768) * 3.051944e-05f;
        mat->_33 = (*(ushort*)(comp + 22) - 32768) * 3.051944e-05f;

    }
    /// <summary>
    /// Decodes seven unsigned 16-bit values (14 bytes): a quaternion in the order w, x, y, z, then
    /// the translation x, y, z. It writes a 3x4 matrix.
    /// </summary>
    internal unsafe static void MC_UnCompressQuat(mdxaBone_t* mat, byte* comp)
    {
        ushort* temp = (ushort*)comp;

        float w = (*temp++);
        // Maps 0..65535 to roughly -2..2. For example, a raw 16383 gives -1, a raw 32766 gives 0,
        // and a raw 49149 gives 1.
        w = (float)(w / 16383.0) - 2.0f;

        float x = (*temp++);
        x = (float)(x / 16383.0) - 2.0f;

        float y = (*temp++);
        y = (float)(y / 16383.0) - 2.0f;

        float z = (*temp++);
        z = (float)(z / 16383.0) - 2.0f;

        // Doubled components let each matrix term below be formed with one multiply, as in 2xy.
        float x2 = x * 2.0f;
        float y2 = y * 2.0f;
        float z2 = z * 2.0f;
        {
            float xx = x2 * x;
            float xy = x2 * y;

            float xz = x2 * z;
            float xw = x2 * w;
            float yy = y2 * y;

            float yz = y2 * z;
            float yw = y2 * w;
            float zz = z2 * z;

            float zw = z2 * w;
            // The standard quaternion-to-rotation formula; the quaternion is not normalized first,
            // so the result is a pure rotation only if the decoded quaternion has unit length.
            mat->_11 = 1.0f - (yy + zz);
            mat->_12 = xy - zw;
            mat->_13 = xz + yw;

            mat->_21 = xy + zw;
            mat->_22 = 1.0f - (xx + zz);
            mat->_23 = yz - xw;

            mat->_31 = xz - yw;
            mat->_32 = yz + xw;
            mat->_33 = 1.0f - (xx + yy);
        }

        // Translation uses raw times 1/64 minus 512. For example, a raw 32768 gives 0 and a raw
        // 32832 gives 1.
        float w1 = *temp++;
        w1 *= 0.015625f;
        w1 -= 512.0f;
        mat->_14 = w1;

        w1 = (*temp++) * 0.015625f;
        w1 -= 512.0f;
        mat->_24 = w1;

        w1 = (*temp) * 0.015625f;
        w1 -= 512.0f;
        mat->_34 = w1;
    }

    /// <summary>
    /// Scales the four components in place to unit length. A zero quaternion makes the scale 0, and
    /// the divisions then give NaN.
    /// </summary>
    internal unsafe static void MC_NormalizeQuat(float* quat)
    {
        float scale;
        {
            double x = quat[0];
            double y = quat[1];
            double z = quat[2];
            double w = quat[3];
            // The squares are summed in double, narrowed to float, and then passed to Math.Sqrt.
            scale = (float)Math.Sqrt((float)(x * x + y * y + z * z + w * w));
        }

        quat[0] /= scale;
        quat[1] /= scale;
        quat[2] /= scale;
        quat[3] /= scale;
    }

    /// <summary>
    /// Converts the rotation part of a 3x4 matrix into a quaternion stored as x, y, z, w in
    /// quat[0..3]. It assumes the fields run _11.._14, _21.._24, _31.._34 contiguously, because the
    /// else branch indexes from _11 with a row stride of 4.
    /// </summary>
    internal unsafe static void MC_MatToQuat(mdxaBone_t* mat, float* quat)
    {
        float tr = mat->_11 + mat->_22 + mat->_33;
        // A positive trace keeps the square-root argument above 1, so this branch is stable. For
        // example, the identity matrix has trace 3, so trQ = 2 and S = 0.25, and the result is (0,
        // 0, 0, 1).
        if (tr > 0.0)
        {
            float trQ = sqrtf(tr + 1.0f);
            float S = 0.5f / trQ;
            quat[0] = (mat->_32 - mat->_23) * S;
            quat[1] = (mat->_13 - mat->_31) * S;
            quat[2] = (mat->_21 - mat->_12) * S;
            quat[3] = trQ * 0.5f;
        }
        else
        {
            int i;
            int j;
            int k;
            float S;

            // If the trace of the matrix is not positive then identify
            // which major diagonal element has the greatest value.

            // Depending on which diagonal element has the greatest value
            // the sqrt function is calculated appropriately.
            i = 0;
            // Index 5 from _11 is _22 and index 10 is _33, so i * 5 walks the diagonal and i ends
            // as the row of the largest diagonal element.
            if ((&mat->_11)[5] > mat->_11)
                i = 1;
            if ((&mat->_11)[10] > (&mat->_11)[(i * 5)])
                i = 2;
            // j and k are the other two axes in cyclic order, for example i = 2 gives j = 0 and k
            // = 1.
            j = (i + 1) % 3;
            k = (j + 1) % 3;

            // For a half-turn about x (diagonal 1, -1, -1, trace -1), i is 0, S = sqrt(1 - (-1 -
            // 1) + 1) = 2, and quat[0] = 1.
            S = sqrtf((&mat->_11)[(i * 5)] - ((&mat->_11)[(k * 5)] + (&mat->_11)[(j * 5)]) + 1.0f);
            quat[i] = S * 0.5f;
            // The guard avoids dividing by zero; if S is 0, the remaining components all come out
            // 0.
            if (S != 0.0)
                S = 0.5f / S;
            // Index j + k * 4 is row k, column j. The difference of the off-diagonal pair gives w
            // and their sums give the other two components; in the half-turn example all of these
            // are 0, so the result is (1, 0, 0, 0).
            quat[3] = ((&mat->_11)[j + (k * 4)] - (&mat->_11)[k + (j * 4)]) * S;
            quat[j] = ((&mat->_11)[j + (i * 4)] + (&mat->_11)[i + (j * 4)]) * S;
            quat[k] = ((&mat->_11)[k + (i * 4)] + (&mat->_11)[i + (k * 4)]) * S;
        }
    }
}
