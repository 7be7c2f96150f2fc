/*
 * Embedded COM view of Word's current selection, exposing its text and file insertion.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Interop.Word;

[Guid("00020975-0000-0000-C000-000000000046")]
[ComImport]
[TypeIdentifier]
[DefaultMember("Text")]
public interface Selection
{
	/// <summary>
	/// DispId 0 makes Text the default member, matching DefaultMember; values cross as BSTR
	/// strings.
	/// </summary>
	[DispId(0)]
	string Text
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	/// <summary>
	/// Inserts the named file at the selection; FileName is a required BSTR, and the rest are
	/// optional VARIANTs.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(123)]
	void InsertFile([In][MarshalAs(UnmanagedType.BStr)] string FileName, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Range, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object ConfirmConversions, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Link, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Attachment);
}
