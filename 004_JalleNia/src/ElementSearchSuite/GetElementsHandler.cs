/*
 * Declares a delegate signature that turns a Revit document and an untyped limit into a list of
 * elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ElementSearchSuite;

internal delegate IList<Element> GetElementsHandler(Document inputDoc, object inputLimit);
