/*
 * Locale helpers for narrow and wide text, working on raw memory at fixed offsets: collation
 * through _Strcoll and _Wcscoll, sort-key transforms through _Strxfrm and _Wcsxfrm, a range hash,
 * and stream-state and error-code setup. Beside them are Ghoul2 animation helpers that compare or
 * free bone and frame data, plus iterator helpers for 12-byte frames and tree nodes. Many one-line
 * methods store a constant into a static field. Those stores are independent, except that each
 * Copy…To… method reads a field that its Set…Infinity partner must have written first.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using std;
using vc_attributes;

internal partial class Module1
{
	/// <summary>
	/// Returns false whatever the two pointers are, so an ez never compares equal, not even to
	/// itself; EzAlwaysEqual is its counterpart that always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool NeverEqualEz(ez* _Left, ez* _Right)
	{
		return false;
	}

	internal unsafe static of* PassThroughOf(of* _Arg)
	{
		return _Arg;
	}

	internal unsafe static nt* PassThroughNt(nt* _Arg)
	{
		return _Arg;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool NeverEqualOf(of* _Left, of* _Right)
	{
		return false;
	}

	/// <summary>
	/// Before comparing, each side whose byte at offset 4 is zero gets PeekNarrowChar, so its
	/// pointer at offset 0 reflects the stream's current state. Two iterators are then equal when
	/// both pointers are null or both are non-null. For example, two live iterators on different
	/// streams compare equal, while a live one and a null one do not.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool InputIteratorEquals(istreambuf_iterator* c, istreambuf_iterator* _Right)
	{
		if (*(sbyte*)((int)c + 4) == 0)
		{
			PeekNarrowChar(c);
		}
		if (*(sbyte*)((int)_Right + 4) == 0)
		{
			PeekNarrowChar(_Right);
		}
		return (*(int*)c == 0) == (*(int*)_Right == 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool WideInputIteratorEquals(istreambuf_iterator_wchar* c, istreambuf_iterator_wchar* _Right)
	{
		if (*(sbyte*)((int)c + 4) == 0)
		{
			PeekWideChar(c);
		}
		if (*(sbyte*)((int)_Right + 4) == 0)
		{
			PeekWideChar(_Right);
		}
		return (*(int*)c == 0) == (*(int*)_Right == 0);
	}

	/// <summary>
	/// ResetArf, ZeroArf and ClearArf each store zero into arf, and the same holds for ard and arb,
	/// so calling any one of them leaves the same state.
	/// </summary>
	internal unsafe static void ResetArf()
	{
		arf = 0;
	}

	internal unsafe static void ResetArd()
	{
		ard = 0;
	}

	internal unsafe static void ResetArb()
	{
		arb = 0;
	}

	internal unsafe static void ResetCxa()
	{
		cxa = 0;
	}

	internal unsafe static void ResetCty()
	{
		cty = 0;
	}

	internal unsafe static void ResetCug()
	{
		cug = 0;
	}

	internal unsafe static void ResetCwo()
	{
		cwo = 0;
	}

	internal unsafe static void ResetCxy()
	{
		cxy = 0;
	}

	internal unsafe static void ResetCyg()
	{
		cyg = 0;
	}

	internal unsafe static void ResetCmk()
	{
		cmk = 0;
	}

	internal unsafe static void ResetCqk()
	{
		cqk = 0;
	}

	internal unsafe static void ResetCne()
	{
		cne = 0;
	}

	internal unsafe static void ResetCvx()
	{
		cvx = 0;
	}

	internal unsafe static void ResetCqg()
	{
		cqg = 0;
	}

	internal unsafe static void ResetCtv()
	{
		ctv = 0;
	}

	internal unsafe static void ResetCvu()
	{
		cvu = 0;
	}

	internal unsafe static void ResetCyf()
	{
		cyf = 0;
	}

	internal unsafe static void ResetCuq()
	{
		cuq = 0;
	}

	internal unsafe static void ResetCyd()
	{
		cyd = 0;
	}

	internal unsafe static void ResetCnr()
	{
		cnr = 0;
	}

	internal unsafe static void ResetCyh()
	{
		cyh = 0;
	}

	internal unsafe static void ResetClh()
	{
		clh = 0;
	}

	internal unsafe static void ResetCmi()
	{
		cmi = 0;
	}

	internal unsafe static void ResetCkv()
	{
		ckv = 0;
	}

	internal unsafe static void ResetCvq()
	{
		cvq = 0;
	}

	internal unsafe static void ResetCom()
	{
		com = 0;
	}

	internal unsafe static void ResetClq()
	{
		clq = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool EzAlwaysEqual(ez* c, ez* e)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool OfAlwaysEqual(of* c, of* e)
	{
		return true;
	}

	/// <summary>
	/// Each Init method in these groups stores one fixed YesNoMaybe or AccessType value into its
	/// own static field; none of them reads another field, so their order does not matter.
	/// </summary>
	internal static void InitDbo()
	{
		dbo = YesNoMaybe.Yes;
	}

	internal static void InitDdh()
	{
		ddh = YesNoMaybe.No;
	}

	internal static void InitDce()
	{
		dce = YesNoMaybe.Maybe;
	}

	internal static void InitDbg()
	{
		dbg = AccessType.NoAccess;
	}

	internal static void InitDcx()
	{
		dcx = AccessType.Read;
	}

	internal static void InitDaf()
	{
		daf = AccessType.Write;
	}

	internal static void InitDbj()
	{
		dbj = AccessType.ReadWrite;
	}

	/// <summary>
	/// This must run before CopyDadToDbd, or dbd takes whatever dad held before.
	/// </summary>
	internal static void SetDadInfinity()
	{
		dad = double.PositiveInfinity;
	}

	internal static void CopyDadToDbd()
	{
		dbd = dad;
	}

	internal unsafe static int CollateNarrow(sbyte* _First1, sbyte* _Last1, sbyte* _First2, sbyte* _Last2, _Collvec* _Vector)
	{
		return _Strcoll(_First1, _Last1, _First2, _Last2, _Vector);
	}

	internal unsafe static uint TransformNarrow(sbyte* _First1, sbyte* _Last1, sbyte* _First2, sbyte* _Last2, _Collvec* _Vector)
	{
		return _Strxfrm(_First1, _Last1, _First2, _Last2, _Vector);
	}

	/// <summary>
	/// The collation vector is embedded in the collate object at offset 8, so its address is passed
	/// on rather than a value read from that slot.
	/// </summary>
	internal unsafe static int CollateWithLocale(collate* c, sbyte* _First1, sbyte* _Last1, sbyte* _First2, sbyte* _Last2)
	{
		return _Strcoll(_First1, _Last1, _First2, _Last2, (_Collvec*)((int)c + 8));
	}

	/// <summary>
	/// Rotates the running hash left by 8 bits, then adds each char, which is sign-extended to
	/// uint. For "ab": 0 becomes 97, then (97 &lt;&lt; 8) + 98 = 24930. An empty range returns 0.
	/// </summary>
	internal unsafe static int HashNarrowRange(collate* c, sbyte* _First, sbyte* _Last)
	{
		uint hash = 0u;
		if (_First != _Last)
		{
			do
			{
				hash = ((hash >> 24) | (hash << 8)) + (uint)(*_First);
				_First++;
			}
			while (_First != _Last);
		}
		return (int)hash;
	}

	/// <summary>
	/// Always reports -1 and opens nothing; CloseMessageCatalog and InitMessages are empty to
	/// match.
	/// </summary>
	internal unsafe static int OpenMessageCatalog(messages* c, basic_string* e, locale* f)
	{
		return -1;
	}

	internal unsafe static void CloseMessageCatalog(messages* c, int e)
	{
	}

	/// <summary>
	/// These getters read single fields of _Mpunct by offset: a byte at 12, a byte at 13 and an int
	/// at 28.
	/// </summary>
	internal unsafe static sbyte GetDecimalPoint(_Mpunct* c)
	{
		return *(sbyte*)((int)c + 12);
	}

	internal unsafe static sbyte GetThousandsSeparator(_Mpunct* c)
	{
		return *(sbyte*)((int)c + 13);
	}

	internal unsafe static int GetFracDigits(_Mpunct* c)
	{
		return *(int*)((int)c + 28);
	}

	internal unsafe static time_base.dateorder ReadDateOrder(time_get* c)
	{
		return (time_base.dateorder)(*(int*)((int)c + 16));
	}

	[SpecialName]
	internal unsafe static basic_string* AssignStringCopy(basic_string* c, basic_string* _Right)
	{
		*(int*)((int)c + 20) = 15;
		*(int*)((int)c + 16) = 0;
		*(sbyte*)c = 0;
		CopyStringRange(c, _Right, 0u, uint.MaxValue);
		return c;
	}

	internal unsafe static basic_string* AssignStringRange(basic_string* c, sbyte* _Ptr, uint _Count)
	{
		*(int*)((int)c + 20) = 15;
		*(int*)((int)c + 16) = 0;
		*(sbyte*)c = 0;
		CopyCString(c, _Ptr, _Count);
		return c;
	}

	internal unsafe static basic_string.iterator* GetStringEnd(basic_string* c, basic_string.iterator* e)
	{
		*(int*)e = (int)GetStringData(c) + *(int*)((int)c + 16);
		return e;
	}

	internal unsafe static void InitMessages(messages* c, _Locinfo* e)
	{
	}

	/// <summary>
	/// Frees the four arrays whose pointers sit at offsets 8, 16, 20 and 24. The slots are not
	/// cleared afterwards, so this must run only once per object.
	/// </summary>
	internal unsafe static void ReleaseMoneyPunct(_Mpunct* c)
	{
		delete_array(*(int*)((int)c + 8));
		delete_array(*(int*)((int)c + 16));
		delete_array(*(int*)((int)c + 20));
		delete_array(*(int*)((int)c + 24));
	}

	/// <summary>
	/// Frees the two arrays held at offsets 8 and 12.
	/// </summary>
	internal unsafe static void ReleaseTimeGet(time_get* c)
	{
		delete_array(*(int*)((int)c + 8));
		delete_array(*(int*)((int)c + 12));
	}

	internal unsafe static bd* IncrementBd(bd* c)
	{
		*(int*)c = *(int*)c + 1;
		return c;
	}

	internal unsafe static bd* ResetBd(bd* c)
	{
		*(int*)c = 0;
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool BdNotEqual(bd* c, bd* _Right)
	{
		return *(int*)c != *(int*)_Right;
	}

	internal unsafe static ostreambuf_iterator* PassThroughOutputIterator(ostreambuf_iterator* c, int e)
	{
		return c;
	}

	/// <summary>
	/// Moves the iterator back by _Off chars; a negative _Off moves it forward.
	/// </summary>
	internal unsafe static basic_string.iterator* SubtractStringIteratorOffset(basic_string.iterator* c, int _Off)
	{
		*(int*)c = *(int*)c - _Off;
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool BdEquals(bd* c, bd* _Right)
	{
		return *(int*)c == *(int*)_Right;
	}

	internal unsafe static void NoOpBd(bd* c, bd* e)
	{
	}

	internal unsafe static void ZeroArf()
	{
		arf = 0;
	}

	internal unsafe static void ZeroArd()
	{
		ard = 0;
	}

	internal unsafe static void ZeroArb()
	{
		arb = 0;
	}

	internal unsafe static void ZeroDcp()
	{
		dcp = 0;
	}

	internal unsafe static void ZeroDdf()
	{
		ddf = 0;
	}

	internal unsafe static void ZeroDcn()
	{
		dcn = 0;
	}

	internal unsafe static void ZeroCzg()
	{
		czg = 0;
	}

	internal unsafe static void ZeroDey()
	{
		dey = 0;
	}

	internal unsafe static void ZeroDdd()
	{
		ddd = 0;
	}

	internal unsafe static void ZeroDbr()
	{
		dbr = 0;
	}

	internal unsafe static void ZeroDeg()
	{
		deg = 0;
	}

	internal static void InitDfl()
	{
		dfl = YesNoMaybe.Yes;
	}

	internal static void InitDfq()
	{
		dfq = YesNoMaybe.No;
	}

	internal static void InitDfo()
	{
		dfo = YesNoMaybe.Maybe;
	}

	internal static void InitDfh()
	{
		dfh = AccessType.NoAccess;
	}

	internal static void InitDfp()
	{
		dfp = AccessType.Read;
	}

	internal static void InitDfg()
	{
		dfg = AccessType.Write;
	}

	internal static void InitDfj()
	{
		dfj = AccessType.ReadWrite;
	}

	/// <summary>
	/// When no vector is given, the locale id and code page come from the current thread locale. A
	/// zero locale id means a plain byte comparison.
	/// </summary>
	internal unsafe static int _Strcoll(sbyte* _string1, sbyte* _end1, sbyte* _string2, sbyte* _end2, _Collvec* ploc)
	{
		int result;
		int length1 = (int)(_end1 - _string1);
		int length2 = (int)(_end2 - _string2);
		uint localeId;
		uint codePage;
		if (ploc == null)
		{
			localeId = (uint)(*(int*)((int)___lc_handle_func() + 4));
			codePage = ___lc_collate_cp_func();
		}
		else
		{
			localeId = (uint)(*(int*)ploc);
			codePage = (uint)(*(int*)((int)ploc + 4));
		}
		// Without a locale, bytes are compared up to the shorter length and ties go to the shorter
		// string. For "ab" vs "abc", memcmp over 2 bytes gives 0, then length1 < length2 gives -1.
		if (localeId == 0)
		{
			int shorter;
			if (length1 >= length2)
			{
				shorter = length2;
			}
			else
			{
				shorter = length1;
			}
			result = memcmp(_string1, _string2, (uint)shorter);
			if (result == 0 && length1 != length2)
			{
				result = -1;
				if (length1 >= length2)
				{
					result = -result;
				}
			}
		}
		else
		{
			// The call result is shifted down by 2, so a 1 becomes -1, a 2 becomes 0 and a 3
			// becomes 1. A zero result is a failure: errno is set to 22 and int.MaxValue is
			// returned, a value callers must not treat as an ordering.
			result = __crtCompareStringA(null, localeId, 4096u, _string1, length1, _string2, length2, (int)codePage);
			if (0 == result)
			{
				_errno()[0] = 22;
				result = int.MaxValue;
			}
			else
			{
				result -= 2;
			}
		}
		return result;
	}

	internal static void InitDgc()
	{
		dgc = YesNoMaybe.Yes;
	}

	internal static void InitDgi()
	{
		dgi = YesNoMaybe.No;
	}

	internal static void InitDgg()
	{
		dgg = YesNoMaybe.Maybe;
	}

	internal static void InitDfy()
	{
		dfy = AccessType.NoAccess;
	}

	internal static void InitDgh()
	{
		dgh = AccessType.Read;
	}

	internal static void InitDfv()
	{
		dfv = AccessType.Write;
	}

	internal static void InitDga()
	{
		dga = AccessType.ReadWrite;
	}

	internal static void SetDfuInfinity()
	{
		dfu = double.PositiveInfinity;
	}

	internal static void CopyDfuToDfx()
	{
		dfx = dfu;
	}

	internal unsafe static void ClearArf()
	{
		arf = 0;
	}

	internal unsafe static void ClearArd()
	{
		ard = 0;
	}

	internal unsafe static void ClearArb()
	{
		arb = 0;
	}

	internal static void InitDgr()
	{
		dgr = YesNoMaybe.Yes;
	}

	internal static void InitDgw()
	{
		dgw = YesNoMaybe.No;
	}

	internal static void InitDgu()
	{
		dgu = YesNoMaybe.Maybe;
	}

	internal static void InitDgn()
	{
		dgn = AccessType.NoAccess;
	}

	internal static void InitDgv()
	{
		dgv = AccessType.Read;
	}

	internal static void InitDgm()
	{
		dgm = AccessType.Write;
	}

	internal static void InitDgp()
	{
		dgp = AccessType.ReadWrite;
	}

	/// <summary>
	/// Compares up to n UTF-16 units as unsigned values and returns -1 or 1 at the first
	/// difference. It returns 0 when all n match or when n is zero or negative.
	/// </summary>
	internal unsafe static int CompareWideBounded(char* s1, char* s2, int n)
	{
		while (0 < n)
		{
			if (*(ushort*)s1 != *(ushort*)s2)
			{
				int result = -1;
				if (*(ushort*)s1 >= *(ushort*)s2)
				{
					result = -result;
				}
				return result;
			}
			s1++;
			s2++;
			n--;
		}
		return 0;
	}

	/// <summary>
	/// This is the wide form of _Strcoll: same locale lookup, same shorter-string tie rule and same
	/// result mapping. No code page is needed, because the text is already UTF-16.
	/// </summary>
	internal unsafe static int _Wcscoll(char* _string1, char* _end1, char* _string2, char* _end2, _Collvec* ploc)
	{
		int result;
		int length1 = (int)(_end1 - _string1);
		int length2 = (int)(_end2 - _string2);
		uint localeId;
		if (ploc == null)
		{
			localeId = (uint)(*(int*)((int)___lc_handle_func() + 4));
		}
		else
		{
			localeId = (uint)(*(int*)ploc);
		}
		if (localeId == 0)
		{
			int shorter;
			if (length1 >= length2)
			{
				shorter = length2;
			}
			else
			{
				shorter = length1;
			}
			result = CompareWideBounded(_string1, _string2, shorter);
			if (result == 0 && length1 != length2)
			{
				result = -1;
				if (length1 >= length2)
				{
					result = -result;
				}
			}
		}
		else
		{
			result = __crtCompareStringW(localeId, 4096u, _string1, length1, _string2, length2);
			if (0 == result)
			{
				_errno()[0] = 22;
				result = int.MaxValue;
			}
			else
			{
				result -= 2;
			}
		}
		return result;
	}

	/// <summary>
	/// Reinterprets ushort pointers as char so the char overload does the work; both types are
	/// 16-bit.
	/// </summary>
	internal unsafe static int _Wcscoll(ushort* _string1, ushort* _end1, ushort* _string2, ushort* _end2, _Collvec* ploc)
	{
		return _Wcscoll((char*)_string1, (char*)_end1, (char*)_string2, (char*)_end2, ploc);
	}

	internal static void InitDhf()
	{
		dhf = YesNoMaybe.Yes;
	}

	internal static void InitDhk()
	{
		dhk = YesNoMaybe.No;
	}

	internal static void InitDhi()
	{
		dhi = YesNoMaybe.Maybe;
	}

	internal static void InitDhb()
	{
		dhb = AccessType.NoAccess;
	}

	internal static void InitDhj()
	{
		dhj = AccessType.Read;
	}

	internal static void InitDha()
	{
		dha = AccessType.Write;
	}

	internal static void InitDhd()
	{
		dhd = AccessType.ReadWrite;
	}

	/// <summary>
	/// room is the capacity of the destination in chars and length is the size of the source. The
	/// return value is the key size needed, so a caller compares it to room to see whether the
	/// output is usable.
	/// </summary>
	internal unsafe static uint _Wcsxfrm(char* _string1, char* _end1, char* _string2, char* _end2, _Collvec* ploc)
	{
		uint room = (uint)(_end1 - _string1);
		uint length = (uint)(_end2 - _string2);
		uint result = uint.MaxValue;
		uint localeId;
		if (ploc == null)
		{
			localeId = (uint)(*(int*)((int)___lc_handle_func() + 4));
		}
		else
		{
			localeId = (uint)(*(int*)ploc);
		}
		if (localeId == 0)
		{
			// Without a locale, the key is the text itself. It is copied only if it fits, at 2
			// bytes per char, but length is returned either way. Copying "abc" into room 2 copies
			// nothing and returns 3.
			if (length <= room)
			{
				memcpy(_string1, _string2, length << 1);
			}
			result = length;
		}
		else
		{
			// With a locale, the key is built in a scratch buffer of room bytes. Each byte is then
			// widened into one char of the destination. If the first mapping returns 0, a second
			// call with no buffer only measures the size, and int.MaxValue marks a failure of that
			// call too.
			byte* key = (byte*)malloc(room);
			if (key != null)
			{
				result = (uint)__crtLCMapStringW(localeId, 1024u, _string2, (int)length, (char*)key, (int)room);
				if (0 == result)
				{
					result = (uint)__crtLCMapStringW(localeId, 1024u, _string2, (int)length, null, 0);
					if (0 == result)
					{
						result = int.MaxValue;
					}
				}
				else
				{
					uint i = 0u;
					if (0 < result)
					{
						do
						{
							_string1[i] = (char)key[i];
							i++;
						}
						while (i < result);
					}
				}
				// The scratch buffer is freed on every path that allocated it. If malloc fails,
				// result stays uint.MaxValue.
				free(key);
			}
		}
		return result;
	}

	internal unsafe static uint _Wcsxfrm(ushort* _string1, ushort* _end1, ushort* _string2, ushort* _end2, _Collvec* ploc)
	{
		return _Wcsxfrm((char*)_string1, (char*)_end1, (char*)_string2, (char*)_end2, ploc);
	}

	internal static void InitDht()
	{
		dht = YesNoMaybe.Yes;
	}

	internal static void InitDhy()
	{
		dhy = YesNoMaybe.No;
	}

	internal static void InitDhw()
	{
		dhw = YesNoMaybe.Maybe;
	}

	internal static void InitDhp()
	{
		dhp = AccessType.NoAccess;
	}

	internal static void InitDhx()
	{
		dhx = AccessType.Read;
	}

	internal static void InitDho()
	{
		dho = AccessType.Write;
	}

	internal static void InitDhr()
	{
		dhr = AccessType.ReadWrite;
	}

	/// <summary>
	/// Without a locale id and code page, the text is copied as its own key. Otherwise the first
	/// mapping call only asks for the needed size, and the second writes only when that size fits
	/// in room. A zero size leaves uint.MaxValue.
	/// </summary>
	internal unsafe static uint _Strxfrm(sbyte* _string1, sbyte* _end1, sbyte* _string2, sbyte* _end2, _Collvec* ploc)
	{
		uint room = (uint)(_end1 - _string1);
		uint length = (uint)(_end2 - _string2);
		uint result = uint.MaxValue;
		uint localeId;
		int codePage;
		if (ploc == null)
		{
			localeId = (uint)(*(int*)((int)___lc_handle_func() + 4));
			codePage = (int)___lc_collate_cp_func();
		}
		else
		{
			localeId = (uint)(*(int*)ploc);
			codePage = *(int*)((int)ploc + 4);
		}
		if (localeId == 0 && codePage == 0)
		{
			if (length <= room)
			{
				memcpy(_string1, _string2, length);
			}
			result = length;
		}
		else
		{
			int needed = __crtLCMapStringA(null, localeId, 1024u, _string2, (int)length, null, 0, codePage, 1);
			if (0 != needed)
			{
				result = (uint)needed;
				if (needed <= (int)room)
				{
					__crtLCMapStringA(null, localeId, 1024u, _string2, (int)length, _string1, (int)room, codePage, 1);
				}
			}
		}
		return result;
	}

	internal static void InitDkd()
	{
		dkd = YesNoMaybe.Yes;
	}

	internal static void InitDlb()
	{
		dlb = YesNoMaybe.No;
	}

	internal static void InitDkr()
	{
		dkr = YesNoMaybe.Maybe;
	}

	internal static void InitDjz()
	{
		djz = AccessType.NoAccess;
	}

	internal static void InitDkz()
	{
		dkz = AccessType.Read;
	}

	internal static void InitDjk()
	{
		djk = AccessType.Write;
	}

	internal static void InitDkb()
	{
		dkb = AccessType.ReadWrite;
	}

	/// <summary>
	/// Enters the mutex and hands back the same pointer, so the lock can be taken inline in an
	/// expression.
	/// </summary>
	internal unsafe static _Mutex* LockMutex(_Mutex* c)
	{
		EnterMutex(c);
		return c;
	}

	/// <summary>
	/// Performs a lexicographic less-than over the first 14 bytes of both records. The first byte
	/// where c is smaller returns true, and the first byte where it is larger returns false. If all
	/// 14 bytes match, the remaining count reaches 1 and the method returns false, so equal records
	/// are not less.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CompareQuatBoneLess(mdxaCompQuatBone_t* c, mdxaCompQuatBone_t* _X)
	{
		byte left = *(byte*)c;
		byte right = *(byte*)_X;
		if (left >= right)
		{
			int delta = (int)c - (int)_X;
			uint remaining = 14u;
			byte* ptr = (byte*)_X;
			do
			{
				if (left > right || remaining == 1)
				{
					return false;
				}
				remaining--;
				ptr++;
				left = *(ptr + delta);
				right = *ptr;
			}
			while (left >= right);
		}
		return true;
	}

	/// <summary>
	/// SetDjjInfinity must precede CopyDjjToDjt, just as SetDfuInfinity must precede CopyDfuToDfx.
	/// </summary>
	internal static void SetDjjInfinity()
	{
		djj = double.PositiveInfinity;
	}

	internal static void CopyDjjToDjt()
	{
		djt = djj;
	}

	internal unsafe static void NoOpBoolStruct(_Bool_struct* c)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool NarrowCharEquals(sbyte* _Left, sbyte* _Right)
	{
		return *_Left == *_Right;
	}

	/// <summary>
	/// Maps -1 to 0 and returns every other value unchanged.
	/// </summary>
	internal unsafe static int NormalizeMeta(int* _Meta)
	{
		int meta = *_Meta;
		if (meta == -1)
		{
			return 0;
		}
		return meta;
	}

	/// <summary>
	/// An error_code is laid out as the value at offset 0 and the category pointer at offset 4.
	/// InitErrorCodeFromIoErrc fills the same two slots, using the iostream category.
	/// </summary>
	internal unsafe static error_code* InitErrorCode(error_code* c, int _Val, error_category* _Cat)
	{
		*(int*)c = _Val;
		*(int*)((int)c + 4) = (int)_Cat;
		return c;
	}

	internal unsafe static error_code* InitErrorCodeFromIoErrc(error_code* c, io_errc.io_errc _Errno)
	{
		error_category* val = GetIostreamCategory();
		*(int*)c = (int)_Errno;
		*(int*)((int)c + 4) = (int)val;
		return c;
	}

	internal unsafe static void NoOpSystemError(system_error* c)
	{
	}

	internal unsafe static void SetIosState(ios_base* c, int _State)
	{
		SetIosState(c, _State, false);
	}

	internal unsafe static int GetIosState(ios_base* c)
	{
		// The stream state is kept as an int at offset 12. IosIsGood tests it for zero, and
		// IosHasFailOrBad tests its 2 and 4 bits (mask 6).
		return *(int*)((int)c + 12);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IosIsGood(ios_base* c)
	{
		return *(int*)((int)c + 12) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IosHasFailOrBad(ios_base* c)
	{
		return (*(int*)((int)c + 12) & 6) != 0;
	}

	/// <summary>
	/// Clears every field, then sets fixed starting values of 513 at offset 20 and 6 at offset 24.
	/// The locale slot at offset 48 is zeroed first and filled only at the end, so it stays null if
	/// the 4-byte allocation fails.
	/// </summary>
	internal unsafe static void InitIosBase(ios_base* c)
	{
		*(int*)((int)c + 48) = 0;
		*(int*)((int)c + 8) = 0;
		*(int*)((int)c + 16) = 0;
		*(int*)((int)c + 20) = 513;
		*(int*)((int)c + 24) = 6;
		*(int*)((int)c + 28) = 0;
		*(int*)((int)c + 32) = 0;
		*(int*)((int)c + 36) = 0;
		*(int*)((int)c + 40) = 0;
		*(int*)((int)c + 44) = 0;
		SetIosState(c, 0, false);
		locale* ploc = (locale*)@new(4u);
		if (ploc != null)
		{
			*(int*)ploc = InitGlobalLocale();
			AddFacetReference(GetGlobalLocale());
		}
		*(int*)((int)c + 48) = (int)ploc;
	}

	internal static void InitDkg()
	{
		dkg = 32;
	}

	/// <summary>
	/// Writes the animation config at offset 292 to fname, and does nothing when that pointer is
	/// zero.
	/// </summary>
	internal unsafe static void SaveAnimConfig(Ghoul2.GLAFile* c, basic_string* fname)
	{
		uint animConfig = *(uint*)((int)c + 292);
		if (animConfig != 0)
		{
			WriteAnimConfig(animConfig, fname);
		}
	}

	internal unsafe static void ReleaseBoneMap(BoneMap* c)
	{
		ReleaseBoneTree((BoneMap._Tree*)c);
	}

	/// <summary>
	/// Children are a contiguous array of 184-byte bones at offset 172, counted at offset 168. Each
	/// child's own children are freed first, depth-first. The array is then freed, and both fields
	/// are zeroed, so a second call on the same bone does nothing.
	/// </summary>
	internal unsafe static void FreeBoneChildren(Ghoul2.GLAFile* c, Ghoul2.Bone_s* bone)
	{
		int child = 0;
		if (0 < *(int*)((int)bone + 168))
		{
			Ghoul2.Bone_s* children = (Ghoul2.Bone_s*)((int)bone + 172);
			int offset = 0;
			do
			{
				FreeBoneChildren(c, (Ghoul2.Bone_s*)(*(int*)children + offset));
				child++;
				offset += 184;
			}
			while (child < *(int*)((int)bone + 168));
		}
		if (*(int*)((int)bone + 168) != 0)
		{
			delete_array(*(int*)((int)bone + 172));
		}
		*(int*)((int)bone + 172) = 0;
		*(int*)((int)bone + 168) = 0;
	}

	internal unsafe static AnimEntry_s* AssignAnimEntry(AnimEntry_s* c, AnimEntry_s* e)
	{
		// Copies the string at offset 0, the four ints at offsets 28 to 40, and the string at
		// offset 44. Each string goes through CopyStringRange so it gets its own buffer.
		CopyStringRange((basic_string*)c, (basic_string*)e, 0u, uint.MaxValue);
		*(int*)((int)c + 28) = *(int*)((int)e + 28);
		*(int*)((int)c + 32) = *(int*)((int)e + 32);
		*(int*)((int)c + 36) = *(int*)((int)e + 36);
		*(int*)((int)c + 40) = *(int*)((int)e + 40);
		CopyStringRange((basic_string*)((int)c + 44), (basic_string*)((int)e + 44), 0u, uint.MaxValue);
		return c;
	}

	internal unsafe static Ghoul2.AnimEvent* GetAnimEvents(Ghoul2.GLAFile* c)
	{
		return (Ghoul2.AnimEvent*)(*(int*)((int)c + 296));
	}

	internal unsafe static Ghoul2.AnimConfig* GetAnimConfig(Ghoul2.GLAFile* c)
	{
		return (Ghoul2.AnimConfig*)(*(int*)((int)c + 292));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AnimationsMatch(Ghoul2.GLAFile* c, Ghoul2.GLAFile* other, basic_string* name)
	{
		Ghoul2.AnimConfig* otherConfig = (Ghoul2.AnimConfig*)(*(int*)((int)other + 292));
		if (otherConfig != null && *(int*)((int)c + 292) != 0)
		{
			AnimEntry_s* otherEntry = GetAnimEntrySlot((AnimEntryMap*)((int)otherConfig + 8), name);
			int otherFirst = *(int*)((int)otherEntry + 32);
			int otherLast = *(int*)((int)otherEntry + 36);
			if (HasAnimEntry(*(int*)((int)c + 292), name))
			{
				AnimEntry_s* entry = GetAnimEntrySlot((AnimEntryMap*)(*(int*)((int)c + 292) + 8), name);
				int first = *(int*)((int)entry + 32);
				int last = *(int*)((int)entry + 36);
				int count = last - first + 1;
				if (count != otherLast - otherFirst + 1)
				{
					return false;
				}
				if (*(int*)((int)c + 80) > last && *(int*)((int)other + 80) > otherLast)
				{
					// When the int at offset 28 has a different sign in the two entries, c's
					// frames are walked backwards from last while other's go forwards. With first
					// 10 and last 12, c supplies frames 12, 11 and 10 against otherFirst,
					// otherFirst+1 and otherFirst+2.
					if ((*(int*)((int)entry + 28) < 0) != (*(int*)((int)otherEntry + 28) < 0))
					{
						int i = 0;
						if (0 < count)
						{
							int numBones = *(int*)((int)c + 84);
							int otherNumBones = *(int*)((int)other + 84);
							int otherFrame = otherFirst * 12 + *(int*)((int)other + 276);
							int frame = last * 12 + *(int*)((int)c + 276);
							do
							{
								if (!FramesMatch(c, otherFrame, otherNumBones, frame, numBones))
								{
									return false;
								}
								i++;
								otherFrame += 12;
								frame -= 12;
							}
							while (i < count);
						}
						return true;
					}
					// When the signs agree, both ranges are walked forwards in step, 12 bytes per
					// frame from the base at offset 276.
					int j = 0;
					if (0 < count)
					{
						int numBones = *(int*)((int)c + 84);
						int otherNumBones = *(int*)((int)other + 84);
						int otherFrame = otherFirst * 12 + *(int*)((int)other + 276);
						int frame = first * 12 + *(int*)((int)c + 276);
						do
						{
							if (!FramesMatch(c, otherFrame, otherNumBones, frame, numBones))
							{
								return false;
							}
							j++;
							frame += 12;
							otherFrame += 12;
						}
						while (j < count);
					}
					return true;
				}
				return false;
			}
			return false;
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsAnimInRange(Ghoul2.GLAFile* c, basic_string* name)
	{
		AnimEntry_s* entry = GetAnimEntrySlot((AnimEntryMap*)(*(int*)((int)c + 292) + 8), name);
		int first = *(int*)((int)entry + 32);
		if (first < *(int*)((int)c + 80))
		{
			int last = *(int*)((int)entry + 36);
			if (last < *(int*)((int)c + 80) && first <= last)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// New bits are ORed onto the current state at offset 12, so existing bits are never cleared
	/// here. A null stream buffer at offset 56 also adds bit 4. A zero _State returns without
	/// calling SetIosState at all.
	/// </summary>
	internal unsafe static void SetIosStateWithReraise(basic_ios* c, int _State, [MarshalAs(UnmanagedType.U1)] bool _Reraise)
	{
		if (_State != 0)
		{
			int state = *(int*)((int)c + 12) | _State;
			if (*(int*)((int)c + 56) == 0)
			{
				state |= 4;
			}
			SetIosState((ios_base*)c, state, _Reraise);
		}
	}

	internal unsafe static basic_streambuf* GetStreamBuf(basic_ios* c)
	{
		return (basic_streambuf*)(*(int*)((int)c + 56));
	}

	/// <summary>
	/// The vector holds three pointer words: the start, the used end, and a third word. All three
	/// start at zero for an empty vector.
	/// </summary>
	internal unsafe static FrameVector* InitFrameVector(FrameVector* c)
	{
		*(int*)c = 0;
		*(int*)((int)c + 4) = 0;
		*(int*)((int)c + 8) = 0;
		return c;
	}

	/// <summary>
	/// Deletes the storage only when the start pointer is set, then zeroes all three words so the
	/// vector is empty again.
	/// </summary>
	internal unsafe static void ReleaseFrameVector(FrameVector* c)
	{
		uint first = *(uint*)c;
		if (first != 0)
		{
			delete(first);
		}
		*(int*)c = 0;
		*(int*)((int)c + 4) = 0;
		*(int*)((int)c + 8) = 0;
	}

	internal unsafe static FrameVector.iterator* GetBeginIterator(FrameVector* c, FrameVector.iterator* e)
	{
		*(int*)e = *(int*)c;
		return e;
	}

	internal unsafe static FrameVector.iterator* GetEndIterator(FrameVector* c, FrameVector.iterator* e)
	{
		*(int*)e = *(int*)((int)c + 4);
		return e;
	}

	/// <summary>
	/// Frames are 12 bytes each, so position 3 is at the start address plus 36. The position is not
	/// checked against the used end.
	/// </summary>
	internal unsafe static Ghoul2.Frame_s* GetFrameAt(FrameVector* c, uint _Pos)
	{
		return (Ghoul2.Frame_s*)((int)(_Pos * 12) + *(int*)c);
	}

	internal unsafe static BoneMap.iterator* CopyHeadIterator(BoneMap._Tree* c, BoneMap.iterator* e)
	{
		*(int*)e = *(int*)((int)c + 4);
		return e;
	}

	internal unsafe static uint GetBoneMapSize(BoneMap._Tree* c)
	{
		return (uint)(*(int*)((int)c + 8));
	}

	internal unsafe static BoneMap.iterator* InitIterator(BoneMap.iterator* c)
	{
		*(int*)c = 0;
		return c;
	}

	/// <summary>
	/// A tree node stores its value at offset 12, after the node's header words.
	/// </summary>
	internal unsafe static BoneMap.value_type* GetIteratorElement(BoneMap.iterator* c)
	{
		return (BoneMap.value_type*)(*(int*)c + 12);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIteratorEqual(BoneMap.const_iterator* c, BoneMap.const_iterator* _Right)
	{
		return *(int*)c == *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIteratorNotEqual(BoneMap.const_iterator* c, BoneMap.const_iterator* _Right)
	{
		return *(int*)c != *(int*)_Right;
	}

	internal unsafe static FrameVector.iterator* InitFrameIterator(FrameVector.iterator* c)
	{
		*(int*)c = 0;
		return c;
	}

	internal unsafe static Ghoul2.Frame_s* DerefFrameIterator(FrameVector.iterator* c)
	{
		return (Ghoul2.Frame_s*)(*(int*)c);
	}

	internal unsafe static FrameVector.iterator* IncrementFrameIterator(FrameVector.iterator* c)
	{
		*(int*)c = *(int*)c + 12;
		return c;
	}

	/// <summary>
	/// Moves the iterator by whole frames: an _Off of 2 advances the pointer by 24 bytes.
	/// </summary>
	internal unsafe static FrameVector.iterator* OffsetFrameIterator(FrameVector.iterator* c, int _Off)
	{
		*(int*)c = *(int*)c + _Off * 12;
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIteratorNotEqual(FrameVector.const_iterator* c, FrameVector.const_iterator* _Right)
	{
		return *(int*)c != *(int*)_Right;
	}
}
