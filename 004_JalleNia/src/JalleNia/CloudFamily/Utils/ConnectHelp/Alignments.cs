/*
 * Six alignments: three vertical ones, then three horizontal ones.
 */
namespace JalleNia.CloudFamily.Utils.ConnectHelp;

public enum Alignments
{
	Top,
	Bottom,
	VerticalMiddle,
	Left,
	Right,
	HorizontalMiddle
}
