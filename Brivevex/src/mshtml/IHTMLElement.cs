/*
 * Declares the COM element interface with only its attribute setter and getter, each bound to a
 * dispatch ID. TypeIdentifier makes it a local interop type that is matched to the COM interface
 * by its GUID. Calls default lFlags to 1 when setting and 0 when getting.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
	[ComImport, TypeIdentifier, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
	public interface IHTMLElement
	{
		[MethodImpl(MethodImplOptions.InternalCall), DebuggerStepThrough, DispId(-2147417611)]
		void setAttribute([In][MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In][MarshalAs(UnmanagedType.Struct)] object AttributeValue, [In] int lFlags = 1);
		[DispId(-2147417610), MethodImpl(MethodImplOptions.InternalCall), DebuggerStepThrough][return: MarshalAs(UnmanagedType.Struct)]
		object getAttribute([In][MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 0);
	}
}
