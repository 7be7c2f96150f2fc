/*
 * Element categories for operations; Undefined is the eighth value, before Line.
 */
namespace WELROREN.HVAC;

public enum OperatorType
{
	Wall,
	Grid,
	CableTray,
	Pipe,
	Duct,
	Floor,
	Level,
	Undefined,
	Line
}
