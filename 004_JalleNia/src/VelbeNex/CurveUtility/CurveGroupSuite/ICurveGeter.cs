/*
 * Contract for objects that expose a readable and writable Revit Curve.
 */
using Autodesk.Revit.DB;

namespace VelbeNex.CurveUtility.CurveGroupSuite;

public interface ICurveGeter
{
	Curve UseCurve { get; set; }
}
