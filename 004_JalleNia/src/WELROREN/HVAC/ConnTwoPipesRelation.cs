/*
 * Classifies how two pipes relate, grouped into vertical, plane, slope and 3D cases; Invalid is
 * zero and therefore the default.
 */
namespace WELROREN.HVAC;

public enum ConnTwoPipesRelation
{
	Invalid,
	Connected,
	VerticalCollineation,
	VerticalParallel,
	VerticalElbow,
	VerticalTee,
	VerticalCross,
	VerticalDifferent,
	PlaneCollineation,
	PlanePlaneParallel,
	PlaneVerticalParallel,
	PlaneParallel,
	PlaneTwoElbow,
	PlaneElbow,
	PlaneOtherElbow,
	PlaneTee,
	PlaneCross,
	PlaneCrossNoConn,
	PlaneDifferent,
	SlopeDifferent,
	ThreeDTee,
	ThreeDCross
}
