/*
 * Embedded COM view of a Word document's core operations: reading its name, activating it, merging
 * another file into it, saving it under a name, and closing it. Each method dispatches by its
 * DispId, and every optional argument is a VARIANT passed by reference, so arguments omitted from
 * C# are sent as Type.Missing.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[TypeIdentifier]
[Guid("0002096B-0000-0000-C000-000000000046")]
[DefaultMember("Name")]
public interface _Document
{
	[DispId(0)]
	string Name
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	/// <summary>
	/// DispIds are scoped per interface, so reusing 1105 from _Application.Quit does not conflict.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(1105)]
	void Close([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);

	/// <summary>
	/// Makes this document Word's active one, so ActiveDocument then refers to it.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(113)]
	void Activate();

	/// <summary>
	/// Merges FileName into this document; MergeTarget takes a WdMergeTarget value and
	/// UseFormattingFrom a WdUseFormattingFrom value, each boxed as an object.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(362)]
	void Merge([In][MarshalAs(UnmanagedType.BStr)] string FileName, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MergeTarget, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object DetectFormatChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object UseFormattingFrom, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object AddToRecentFiles);

	/// <summary>
	/// All sixteen arguments, including FileName, are marked Optional.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(376)]
	void SaveAs([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object FileName, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object FileFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object LockComments, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Password, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object AddToRecentFiles, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object WritePassword, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object ReadOnlyRecommended, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object EmbedTrueTypeFonts, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveNativePictureFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveFormsData, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveAsAOCELetter, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Encoding, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object InsertLineBreaks, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object AllowSubstitutions, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object LineEnding, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object AddBiDiMarks);
}
