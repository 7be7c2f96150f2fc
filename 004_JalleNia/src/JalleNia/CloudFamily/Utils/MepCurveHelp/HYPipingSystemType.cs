/*
 * Pairs a Revit duct system type with a pipe system type in one value.
 */
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace JalleNia.CloudFamily.Utils.MepCurveHelp;

public struct HYPipingSystemType
{
	public DuctSystemType ductSystemType;

	public PipeSystemType pipeSystemType;
}
