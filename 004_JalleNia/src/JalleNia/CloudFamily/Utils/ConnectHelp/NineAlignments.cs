/*
 * Nine anchor positions on a three-by-three grid, plus None.
 */
namespace JalleNia.CloudFamily.Utils.ConnectHelp;

public enum NineAlignments
{
	TopLeft,
	TopRight,
	TopMiddle,
	BottomLeft,
	BottomRight,
	BottomMiddle,
	MiddleLeft,
	MiddleRight,
	MiddleMiddle,
	None
}
