// Stand-in for Word's coclass interface Document, which the embedded interop types here name
// (Documents.Open, _Application.ActiveDocument) but which was not among the decompiled files.
// Word is not on this machine and nothing calls it: WordMerge joins documents with OpenXml.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[TypeIdentifier]
[Guid("0002096B-0000-0000-C000-000000000046")]
public interface Document : _Document
{
}
