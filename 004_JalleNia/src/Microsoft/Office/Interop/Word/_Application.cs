/*
 * Embedded COM view of the Word application object, giving its name, its open documents, the
 * active document and the selection, plus a way to quit.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[TypeIdentifier]
[Guid("00020970-0000-0000-C000-000000000046")]
[DefaultMember("Name")]
public interface _Application
{
	/// <summary>
	/// DispId 0, the default member, returns the application name as a BSTR.
	/// </summary>
	[DispId(0)]
	string Name
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(6)]
	Documents Documents
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[DispId(3)]
	Document ActiveDocument
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	/// <summary>
	/// Returns the selection as a live COM interface, not a copied string.
	/// </summary>
	[DispId(5)]
	Selection Selection
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}
	
	
	/// <summary>
	/// Ends Word; SaveChanges, OriginalFormat and RouteDocument are optional VARIANTs passed by
	/// reference.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(1105)]
	void Quit([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);
}
