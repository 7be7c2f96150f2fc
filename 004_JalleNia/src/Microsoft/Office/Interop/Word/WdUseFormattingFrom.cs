/*
 * Formatting sources for a Word merge, valued 0 to 2; TypeIdentifier makes this enum
 * type-equivalent to Word's own definition.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Interop.Word;

[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdUseFormattingFrom")]
[Guid("1CCEE46E-16CC-3685-80A3-B19C6006398C")]
public enum WdUseFormattingFrom
{
	wdFormattingFromCurrent,
	wdFormattingFromSelected,
	wdFormattingFromPrompt
}
