/*
 * Fitting kinds for connection selection, ending with an Empty member.
 */
namespace JalleNia.CloudFamily.Utils.ConnectHelp;

public enum ConnSelectStyle
{
	Elbow,
	Lateral,
	Tee,
	Cross,
	Reduce,
	Round,
	Back,
	Empty
}
