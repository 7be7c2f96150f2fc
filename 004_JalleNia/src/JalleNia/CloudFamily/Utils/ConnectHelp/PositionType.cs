/*
 * Distinguishes a start node, an end node, or any other point.
 */
namespace JalleNia.CloudFamily.Utils.ConnectHelp;

public enum PositionType
{
	StartNode,
	EndNode,
	OtherPoint
}
