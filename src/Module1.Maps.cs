using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal unsafe static void FreeNode(std.si* c, std.sf._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal unsafe static std.ro* InitIteratorAtNode(std.ro* c, std.sf._Node* _Pnode, std.sg* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.sa* GetConstIteratorValue(std.ro* c)
    {
        return (std.sa*)(*(int*)c + 12);
    }

    internal unsafe static std.sh* ClearIterator(std.sh* c)
    {
        *(int*)c = 0;
        return c;
    }

    internal unsafe static sbyte* GetColorFlag(std.sf._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 112);
    }

    internal unsafe static std.sf* ConstructFromArgument(std.sf* c, std.rp* _Parg, std.sc* _Al)
    {
        std.rp _Arg = *_Parg;
        return c;
    }

    internal unsafe static std.sh* InitIteratorToNode(std.sh* c, std.sf._Node* _Pnode, std.sg* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.sj* PassThroughArgument(std.sj* c, std.rp _Parg)
    {
        return c;
    }

    internal unsafe static std.eb* ExtractWord(std.eb* _Istr, std.du* _Str)
    {
        return ReadWord(_Istr, _Str);
    }

    internal unsafe static std.ry* InsertValueAtPosition(std.rx* c, std.ry* e, std.ro _Where, std.sa* _Val)
    {
        InsertAnimEntryNode(c, e, _Where, CreateAnimEntryNode((std.sg*)c, _Val));
        return e;
    }

    internal unsafe static std.du* PassThroughString(std.du* _Val)
    {
        return _Val;
    }

    internal unsafe static void ConstructStringFromSource(std.fb* _Alval, std.du* _Pdest, std.du* _Src)
    {
        std.du* _Pdest_ = _Pdest;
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
                delete((void*)_Pdest_, (void*)_Pdest);
        }
    }

    internal unsafe static void ConstructStringFromSourceAlt(std.fb* _Alval, std.du* _Pdest, std.du* _Src)
    {
        void* _Ptr_ = (void*)_Pdest;
        std.du* _Pdest_ = _Pdest;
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
                delete((void*)_Pdest_, _Ptr_);
        }
    }

    internal unsafe static std.sa* PassThroughValue(std.sa* _Val)
    {
        return _Val;
    }

    internal unsafe static std.du* CastToStringPointer(std.sa* _Val)
    {
        return (std.du*)_Val;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsLessThanString(std.du* _Left, std.du* _Right)
    {
        sbyte* _Rptr;

        uint _Rsize = (uint)(*(int*)((IntPtr)_Right + 16));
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

    internal unsafe static std.si* PassThroughAllocator(std.si* c, std.sc* e)
    {
        return c;
    }

    internal unsafe static void ConstructStringCopyInPlace(std.fb* c, std.du* _Ptr, std.du* _Val)
    {
        void* _Ptr_ = (void*)_Ptr;
        std.du* _Ptr__ = _Ptr;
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
                delete((void*)_Ptr__, _Ptr_);
        }
    }

    internal unsafe static uint GetNodeCount(std.rx* c)
    {
        return (uint)(*(int*)((IntPtr)c + 8));
    }

    internal unsafe static std.ro* ResetIteratorState(std.ro* c)
    {
        ReleaseNodeIterator((std.sh*)c);
        return c;
    }

    internal unsafe static uint GetMaxSize(std.rx* c)
    {
        return 42949672U;
    }

    internal unsafe static std.ry* ResetInsertIterator(std.ry* c)
    {
        ReleaseNodeIterator((std.sh*)c);
        return c;
    }

    internal unsafe static uint GetMaxAllocatorSize(std.sc* c)
    {
        return 42949672U;
    }

    internal unsafe static std.eb* PassThroughStringArg(std.eb* _Arg)
    {
        return _Arg;
    }

    internal static void ResetBuu()
    {
        buu = 0;
    }

    internal unsafe static std.sa* PassThroughValueArg(std.sa* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.du* PassThroughStringPtr(std.du* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ConstructStringFromCopy(std.fb* c, std.du* _Ptr, std.du* _Val)
    {
        std.du* _Ptr_ = _Ptr;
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
                delete((void*)_Ptr_, (void*)_Ptr);
        }
    }

    internal unsafe static std.du* PassThroughStringArgAlt(std.du* _Arg)
    {
        return _Arg;
    }

    internal static void ResetBvu()
    {
        bvu = 0;
    }

    internal unsafe static void ConstructStringInPlace(std.du* _Ptr, std.du* _Val)
    {
        void* _Ptr_ = (void*)_Ptr;
        std.du* _Ptr__ = _Ptr;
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
                delete((void*)_Ptr__, _Ptr_);
        }
    }

    internal unsafe static std.ry* PassThroughInsertIterator(std.ry* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ConstructValueFromSource(std.sc* _Alval, std.sa* _Pdest, std.sa* _Src)
    {
        std.sa* _Pdest_ = _Pdest;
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
                delete((void*)_Pdest_, (void*)_Pdest);
        }
    }

    internal unsafe static std.ry* PassThroughInsertIteratorAlt(std.ry* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ConstructValueInPlace(std.sc* c, std.sa* _Ptr, std.sa* _Val)
    {
        std.sa* _Ptr_ = _Ptr;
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
                delete((void*)_Ptr_, (void*)_Ptr);
        }
    }

    internal unsafe static std.du* PassThroughStringArgThird(std.du* _Arg)
    {
        return _Arg;
    }

    internal unsafe static AnimEntry_s* PassThroughAnimEntryAlt(AnimEntry_s* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.du* PassThroughStringArgFourth(std.du* _Arg)
    {
        return _Arg;
    }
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

    internal static void CopyInfinityDouble()
    {
        dpr = dpo;
    }
    internal unsafe static uint FindSubstring(std.du* c, sbyte* _Ptr, uint _Off)
    {
        sbyte* _Endptr = _Ptr;
        if (*_Ptr != 0)
            do
                ++_Endptr; while (*_Endptr != 0);
        int _Count = (int)(_Endptr - _Ptr);
        return FindSubstring(c, _Ptr, _Off, (uint)_Count);
    }

    internal unsafe static uint ReverseFindSubstring(std.du* c, sbyte* _Ptr, uint _Off)
    {
        sbyte* _Endptr = _Ptr;
        if (*_Ptr != 0)
            do
                ++_Endptr; while (*_Endptr != 0);
        int _Count = (int)(_Endptr - _Ptr);
        return ReverseFindSubstring(c, _Ptr, _Off, (uint)_Count);
    }

    internal unsafe static uint FindFirstOfChars(std.du* c, sbyte* _Ptr, uint _Off)
    {
        sbyte* _Endptr = _Ptr;
        if (*_Ptr != 0)
            do
                ++_Endptr; while (*_Endptr != 0);
        int _Count = (int)(_Endptr - _Ptr);
        return FindFirstOfChars(c, _Ptr, _Off, (uint)_Count);
    }

    internal unsafe static std.du* ConstructStringWithAllocator(std.du* c, std.du* _Right, uint _Roff, uint _Count, std.ex* _Al)
    {
        *(int*)((IntPtr)c + 20) = 15;
        *(int*)((IntPtr)c + 16) = 0;
        *(sbyte*)c = 0;
        CopyStringRange(c, _Right, _Roff, _Count);
        return c;
    }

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

    internal static void SetThirtyTwoConstant()
    {
        drd = 32;
    }

    internal unsafe static void ClearMapTree(std.te* c)
    {
        ClearStringMap((std.th*)c);
    }

    internal unsafe static std.ba* CopyAnimEventBase(Ghoul2.AnimEvent* c, std.ba* dst)
    {
        CopyStringVector(dst, (std.ba*)((IntPtr)c + 40));
        return dst;
    }

    internal unsafe static void ReleaseStringPair(std.tf* c)
    {
        ReleaseStringPairBase((std.tg*)c);
    }

    internal unsafe static void FillAnimEvents(Ghoul2.AnimEvent* c, std.ba* upper, std.ba* lower)
    {
        FillEventMap(c, (std.te*)((IntPtr)c + 8), upper);
        FillEventMap(c, (std.te*)((IntPtr)c + 24), lower);
    }

    internal unsafe static std.ti* GetTreeHeadPointer(std.th* c, std.ti* e)
    {
        *(int*)e = *(int*)((IntPtr)c + 4);
        return e;
    }

    internal unsafe static uint GetTreeSize(std.th* c)
    {
        return (uint)(*(int*)((IntPtr)c + 8));
    }

    internal unsafe static std.tj* FindStringMapKey(std.th* c, std.tj* e, std.du* _Keyval)
    {
        FindInStringMap(c, e, _Keyval);
        return e;
    }

    internal unsafe static std.tk* GetTreeIteratorPointer(std.ti* c)
    {
        return (std.tk*)(*(int*)c + 12);
    }

    internal unsafe static std.ti* ClearTreeIterator(std.ti* c)
    {
        ReleaseNodeIterator((std.ts*)c);
        return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsNotEqualIterator(std.tc* c, std.tc* _Right)
    {
        return !(*(int*)c == *(int*)_Right);
    }

    internal unsafe static std.tp._Node** GetLeftmostLink(std.th* c)
    {
        return (std.tp._Node**)(*(int*)((IntPtr)c + 4));
    }

    internal unsafe static void FreeMapHead(std.tq* c)
    {
        delete((void*)(*(int*)((IntPtr)c + 4)));
    }

    internal unsafe static std.tl* PassThroughTreeAllocator(std.tl* c)
    {
        return c;
    }

    internal unsafe static std.ti* InitTreeIteratorAtNode(std.ti* c, std.tp._Node* _Pnode, std.tq* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.tk* GetTreeIteratorValue(std.ti* c)
    {
        return (std.tk*)(*(int*)c + 12);
    }

    internal unsafe static std.tc* ClearConstTreeIterator(std.tc* c)
    {
        ReleaseNodeIterator((std.ts*)c);
        return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEqualIterator(std.tc* c, std.tc* _Right)
    {
        return *(int*)c == *(int*)_Right;
    }

    internal unsafe static std.tp._Node** GetRootLink(std.th* c)
    {
        return (std.tp._Node**)(*(int*)((IntPtr)c + 4) + 4);
    }

    internal unsafe static sbyte* GetIsNilFlag(std.tp._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 69);
    }

    internal unsafe static std.du* GetTreeNodeValue(std.tp._Node* _Pnode)
    {
        return (std.du*)((IntPtr)_Pnode + 12);
    }

    internal unsafe static std.tp._Node** GetLeftLink(std.tp._Node* _Pnode)
    {
        return (std.tp._Node**)_Pnode;
    }

    internal unsafe static std.tp._Node** GetRightLink(std.tp._Node* _Pnode)
    {
        return (std.tp._Node**)((IntPtr)_Pnode + 8);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static std.tl* AssignTreeAllocator(std.tl* c, std.tl* e)
    {
        return c;
    }

    internal unsafe static void FreeTreeNode(std.tr* c, std.tp._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal unsafe static std.tc* InitConstTreeIterator(std.tc* c, std.tp._Node* _Pnode, std.tq* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static std.tk* GetConstTreeIteratorValue(std.tc* c)
    {
        return (std.tk*)(*(int*)c + 12);
    }

    internal unsafe static sbyte* GetColorFlag(std.tp._Node* _Pnode)
    {
        return (sbyte*)((IntPtr)_Pnode + 68);
    }

    internal unsafe static std.tp._Node** GetParentLink(std.tp._Node* _Pnode)
    {
        return (std.tp._Node**)((IntPtr)_Pnode + 4);
    }

    internal unsafe static std.tk* GetTreeNodeValueAddress(std.tp._Node* _Pnode)
    {
        return (std.tk*)((IntPtr)_Pnode + 12);
    }

    internal unsafe static std.tp* ConstructTreeFromArgument(std.tp* c, std.rp* _Parg, std.tl* _Al)
    {
        std.rp _Arg = *_Parg;
        return c;
    }

    internal unsafe static std.ts* InitIteratorToNode(std.ts* c, std.tp._Node* _Pnode, std.tq* _Plist)
    {
        *(int*)c = (int)_Pnode;
        return c;
    }

    internal unsafe static void DestroyTreeSubtree(std.th* c, std.tp._Node* _Rootnode)
    {
        std.tp._Node* _Pnode = _Rootnode;
        if (*(sbyte*)((IntPtr)_Rootnode + 69) == 0)
            do
            {
                DestroyTreeSubtree(c, (std.tp._Node*)(*(int*)((IntPtr)_Pnode + 8)));
                _Pnode = (std.tp._Node*)(*(int*)_Pnode);
                {
                    std.tk* _Pair_ptr = (std.tk*)((IntPtr)_Rootnode + 12);
                    ReleaseStringMapValue((std.tw*)_Pair_ptr);
                }
                delete((void*)_Rootnode);
                _Rootnode = _Pnode;
            }
            while (*(sbyte*)((IntPtr)_Pnode + 69) == 0);
    }

    internal unsafe static std.tp._Node** GetRightmostLink(std.th* c)
    {
        return (std.tp._Node**)(*(int*)((IntPtr)c + 4) + 8);
    }

    internal unsafe static std.tt* PassThroughTreeIterator(std.tt* c, std.rp _Parg)
    {
        return c;
    }

    internal unsafe static std.tp._Node* GetIteratorNode(std.ts* c)
    {
        return (std.tp._Node*)(*(int*)c);
    }

    internal unsafe static std.tf* InitStringPair(std.tf* c, std.du* _Val1, std.du* _Val2)
    {
        InitStringPairBase((std.tg*)c, _Val1, _Val2);
        return c;
    }

    internal unsafe static std.du* CopyStringRange(std.du* _First, std.du* _Last, std.du* _Dest)
    {
        std.du* _Firstn = _First, _Destn = _Dest;
        if (_First != _Last)
        {
            do
            {
                CopyStringRange(_Destn, _Firstn, 0, uint.MaxValue);
                _Destn = (std.du*)((IntPtr)_Destn + 28);
                _Firstn = (std.du*)((IntPtr)_Firstn + 28);
            }
            while (_Firstn != _Last);
        }
        return _Destn;
    }

    internal unsafe static std.du* CopyRangeWithAllocator(std.ba* c, std.du* _First, std.du* _Last, std.du* _Ptr)
    {
        std._Nonscalar_ptr_iterator_tag _Tag_ = default(std._Nonscalar_ptr_iterator_tag);
        return ConstructStringCopies(_First, _Last, _Ptr, (std.fb*)((IntPtr)c + 12), _Tag_);
    }

    internal unsafe static std.du* CastToTreeValuePointer(std.tk* _Val)
    {
        return (std.du*)_Val;
    }

    internal unsafe static std.tk* PassThroughTreeValue(std.tk* _Val)
    {
        return _Val;
    }

    internal unsafe static void DestroyTreeValue(std.tl* _Alval, std.tk* _Pdest)
    {
        ReleaseStringMapValue((std.tw*)_Pdest);
    }

    internal unsafe static std.tr* PassThroughNodeAllocator(std.tr* c, std.tl* e)
    {
        return c;
    }

    internal unsafe static void DestroyTreeValueInPlace(std.tl* c, std.tk* _Ptr)
    {
        ReleaseStringMapValue((std.tw*)_Ptr);
    }

    internal unsafe static std.tf* PassThroughPairArg(std.tf* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.tu* InsertStringPair(std.th* c, std.tu* e, std.tf* _Val)
    {
        InsertStringMapNode(c, e, CreateStringMapNode((std.tq*)c, _Val), false);
        return e;
    }

    internal unsafe static std.du* CopyStringRangeTagged(std.du* _First, std.du* _Last, std.du* _Dest, std._Nonscalar_ptr_iterator_tag _Tag)
    {
        if (_First != _Last)
        {
            do
            {
                CopyStringRange(_Dest, _First, 0, uint.MaxValue);
                _Dest = (std.du*)((IntPtr)_Dest + 28);
                _First = (std.du*)((IntPtr)_First + 28);
            }
            while (_First != _Last);
        }
        return _Dest;
    }

    internal unsafe static std.du* CopyRangeToDestination(std.du* _First, std.du* _Last, std.du* _Dest, std.fb* _Al)
    {
        std._Nonscalar_ptr_iterator_tag _Tag_ = default(std._Nonscalar_ptr_iterator_tag);
        return ConstructStringCopies(_First, _Last, _Dest, _Al, _Tag_);
    }

    internal unsafe static std.ti* PassThroughTreeBase(std.ti* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void DestroyTreeValueCopy(std.tk* _Ptr)
    {
        ReleaseStringMapValue((std.tw*)_Ptr);
    }

    internal unsafe static void* DestroyTreeValueAndFree(std.tk* c, uint e)
    {
        ReleaseStringMapValue((std.tw*)c);

        if ((e & 1u) != 0u)
            delete((void*)c);
        return (void*)c;
    }

    internal unsafe static void DestroyTreeValueOnly(std.tk* c)
    {
        ReleaseStringMapValue((std.tw*)c);
    }

    internal unsafe static std.ti* ClearTreeBase(std.ti* c)
    {
        ReleaseNodeIterator((std.ts*)c);
        return c;
    }

    internal unsafe static uint GetTreeMaxSize(std.th* c)
    {
        return 76695844U;
    }

    internal unsafe static std.tc* ClearConstTreeBase(std.tc* c)
    {
        ReleaseNodeIterator((std.ts*)c);
        return c;
    }

    internal unsafe static uint GetTreeAllocatorMaxSize(std.tl* c)
    {
        return 76695844U;
    }

    internal unsafe static std.ti* PassThroughTreeIteratorAlt(std.ti* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ConstructTreeValueFromSource(std.tl* _Alval, std.tk* _Pdest, std.tf* _Src)
    {
        std.tk* _Pdest_ = _Pdest;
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
                delete((void*)_Pdest_, (void*)_Pdest);
        }
    }
    internal unsafe static void ConstructTreeValueInPlace(std.tl* c, std.tk* _Ptr, std.tf* _Val)
    {
        std.tk* _Ptr_ = _Ptr;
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
                delete((void*)_Ptr_, (void*)_Ptr);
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


    internal static float sqrtf(float _X)
    {
        return (float)Math.Sqrt(_X);
    }

    internal static void CopyInfinityDoubleSecond()
    {
        drx = dru;
    }

    internal unsafe static void MC_UnCompress(a.rf* mat, byte* comp)
    {
        mat->_14 = (*(ushort*)comp - 32768) * 0.015625f;
        mat->_24 = (*(ushort*)(comp + 2) - 32768) * 0.015625f;
        mat->_34 = (*(ushort*)(comp + 4) - 32768) * 0.015625f;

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
    internal unsafe static void MC_UnCompressQuat(a.rf* mat, byte* comp)
    {
        ushort* temp = (ushort*)comp;

        float w = (*temp++);
        w = (float)(w / 16383.0) - 2.0f;

        float x = (*temp++);
        x = (float)(x / 16383.0) - 2.0f;

        float y = (*temp++);
        y = (float)(y / 16383.0) - 2.0f;

        float z = (*temp++);
        z = (float)(z / 16383.0) - 2.0f;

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

    internal unsafe static void MC_NormalizeQuat(float* quat)
    {
        float scale;
        {
            double x = quat[0];
            double y = quat[1];
            double z = quat[2];
            double w = quat[3];
            scale = (float)Math.Sqrt((float)(x * x + y * y + z * z + w * w));
        }

        quat[0] /= scale;
        quat[1] /= scale;
        quat[2] /= scale;
        quat[3] /= scale;
    }

    internal unsafe static void MC_MatToQuat(a.ty* mat, float* quat)
    {
        float tr = mat->_11 + mat->_22 + mat->_33;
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
            if ((&mat->_11)[5] > mat->_11)
                i = 1;
            if ((&mat->_11)[10] > (&mat->_11)[(i * 5)])
                i = 2;
            j = (i + 1) % 3;
            k = (j + 1) % 3;

            S = sqrtf((&mat->_11)[(i * 5)] - ((&mat->_11)[(k * 5)] + (&mat->_11)[(j * 5)]) + 1.0f);
            quat[i] = S * 0.5f;
            if (S != 0.0)
                S = 0.5f / S;
            quat[3] = ((&mat->_11)[j + (k * 4)] - (&mat->_11)[k + (j * 4)]) * S;
            quat[j] = ((&mat->_11)[j + (i * 4)] + (&mat->_11)[i + (j * 4)]) * S;
            quat[k] = ((&mat->_11)[k + (i * 4)] + (&mat->_11)[i + (k * 4)]) * S;
        }
    }
}
