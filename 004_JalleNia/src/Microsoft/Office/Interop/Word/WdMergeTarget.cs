/*
 * Targets for Word merge output, valued 0 to 2 in order; TypeIdentifier makes this enum
 * type-equivalent to Word's own.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Interop.Word;

[Guid("577F8B82-4D9C-3461-9045-C379319A9185")]
[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdMergeTarget")]
public enum WdMergeTarget
{
	wdMergeTargetSelected,
	wdMergeTargetCurrent,
	wdMergeTargetNew
}
