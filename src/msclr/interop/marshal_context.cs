/*
 * Makes native copies of managed strings and frees them on disposal. marshal_context.marshal_as
 * builds an UnmanagedBuffer, which encodes the text with Encoding.Default into a Module1.@new
 * block one byte longer than the encoding, ends it with a zero and writes the block address
 * through its out pointer. The context keeps each node on _clean_up_list, and disposing the
 * context disposes the nodes in list order. MarshaledString copies the text as UTF-16 into an
 * HGlobal block, hands back its address the same way and frees it on its own Dispose. A pointer
 * handed out is valid only until that disposal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr
{
	namespace interop
	{
		internal class MarshaledString : context_node_base, IDisposable
		{
			/// <summary>
			/// The HGlobal copy. Dispose(true) sets it to IntPtr.Zero, so a second Dispose finds
			/// nothing to free.
			/// </summary>
			private IntPtr _ip;

			/// <summary>
			/// Creates a new context_node to be used by the marshal_context class.
			/// </summary>
			public unsafe MarshaledString(char** _to_object, string _from_object)
			{
				// A null string gives IntPtr.Zero, so the caller receives a null pointer and
				// Dispose frees nothing.
				_ip = Marshal.StringToHGlobalUni(_from_object);
				*_to_object = (char*)_ip.ToPointer();
			}

			private void DisposeAux()
			{
				if (_ip != IntPtr.Zero)
					Marshal.FreeHGlobal(_ip);
			}

			private void FinalizeAux()
			{
				if (_ip != IntPtr.Zero)
					Marshal.FreeHGlobal(_ip);
			}

			[HandleProcessCorruptedStateExceptions]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				if (disposing)
				{
					if (_ip != IntPtr.Zero)
						Marshal.FreeHGlobal(_ip);
					_ip = IntPtr.Zero;
				}
				else
				{
					FinalizeAux();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
	}
}

namespace msclr
{
    namespace interop
    {
        internal class context_node_base
        {
            public static bool _Needs_Context = true;

            public context_node_base()
            {
            }
        }
    }
}

namespace msclr
{
    namespace interop
    {
        internal class marshal_context : IDisposable
        {
            internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

            public marshal_context()
            {
            }

            // marshal_as<const char*>: a copy in the ANSI code page, freed with the context
            internal unsafe sbyte* marshal_as(string _from_object)
            {
                sbyte* _to_object;
                // The node's constructor fills _to_object, so the pointer is set once AddLast
                // returns. Keeping the node in the list keeps its buffer alive until Dispose.
                _clean_up_list.AddLast(new UnmanagedBuffer(&_to_object, _from_object));
                return _to_object;
            }

            private void DisposeAll()
            {
                // The list is never emptied, so a second Dispose visits every node again. By then
                // UnmanagedBuffer has nulled its pointer, and free ignores null.
                foreach (object item in _clean_up_list)
                {
                    IDisposable disposable = item as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                    DisposeAll();
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}

namespace msclr
{
    namespace interop
    {
        internal class UnmanagedBuffer : context_node_base, IDisposable
        {
            private unsafe sbyte* _ptr;

            public unsafe UnmanagedBuffer(sbyte** _to_object, string _from_object)
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(_from_object);
                // GetBytes throws on a null string. Example: "abc" encoded as 3 bytes gives a
                // 4-byte block with the terminating zero at index 3.
                _ptr = (sbyte*)Module1.@new((uint)bytes.Length + 1u);
                Marshal.Copy(bytes, 0, (IntPtr)_ptr, bytes.Length);
                _ptr[bytes.Length] = 0;
                *_to_object = _ptr;
            }

            private unsafe void DisposeAux()
            {
                Module1.delete_array((void*)_ptr);
            }

            private unsafe void FinalizeAux()
            {
                Module1.delete_array((void*)_ptr);
            }

            [HandleProcessCorruptedStateExceptions]
            protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    Module1.delete_array((void*)_ptr);
                    _ptr = null;
                }
                else
                    FinalizeAux();
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
