using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr
{
	namespace interop
	{
		internal class MarshaledString : context_node_base, IDisposable
		{
			private IntPtr _ip;

			/// <summary>
			/// Creates a new context_node to be used by the marshal_context class.
			/// </summary>
			public unsafe MarshaledString(char** _to_object, string _from_object)
			{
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
