/*
 * Builds a Revit ElementFilter from an optional transform, which is null when omitted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite;

public delegate ElementFilter CustomGetElementFilter(Transform inputTransform = null);
