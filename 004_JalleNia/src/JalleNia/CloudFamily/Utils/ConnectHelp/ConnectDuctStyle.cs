/*
 * Duct fitting styles; the later members mostly carry a Round suffix, and Empty closes the list.
 * Ordinals follow declaration order, so inserting a member shifts every value after it.
 */
namespace JalleNia.CloudFamily.Utils.ConnectHelp;

public enum ConnectDuctStyle
{
	TShapeTee,
	RoundAngleTee,
	RReduceAngleTee,
	RightAngleTee,
	IntubationTee,
	YShapeTee,
	CommonTee,
	DiversionElbow,
	SilencingElbow,
	ArcElbow,
	RoundAngleCross,
	RReduceAngleCross,
	RightAngleCross,
	IntubationCross,
	Side,
	Variable,
	BackForth,
	CircleSquare,
	RightAngleTeeRound,
	SlantingTeeRound,
	CommonTeeRound,
	ArcElbowRound,
	ShrimpElbowRound,
	RoundAngleCorssRound,
	IntubationCrossRound,
	SlantingCrossRound,
	SideRound,
	VariableRound,
	BackForthRound,
	Empty
}
