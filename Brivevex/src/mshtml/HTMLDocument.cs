using System.Collections;
using System.Runtime.InteropServices;

namespace mshtml
{
	/// <summary>
	/// COM interop declaration of the HTML document, matched by its GUID; links is read through
	/// IDispatch by its DispId.
	/// </summary>
	[ComImport, TypeIdentifier, Guid("626FC520-A41E-11CF-A731-00A0C9082637"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface HTMLDocument
	{
		[DispId(1009)]
		IHTMLElementCollection links { get; }
	}

	/// <summary>
	/// Enumerated through DISPID_NEWENUM, which yields the page's elements.
	/// </summary>
	[ComImport, TypeIdentifier, Guid("3050F21F-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLElementCollection : IEnumerable
	{
		[DispId(-4)]
		new IEnumerator GetEnumerator();
	}
}
