namespace WELROREN.Utils;

/// <summary>
/// Implicit ordinals from zero, so default(MarkType) is PipeDiameter.
/// </summary>
public enum MarkType
{
	PipeDiameter,
	PipeLevel,
	PipeLine,
	RiserPipe,
	Slope,
	Duct,
	DuctTerminal,
	Equipment,
	Radiation,
	FloorPipe,
	CableTrayTag,
	OpenTag,
	// named by 003's callers (PipeMergeTagMarker, DuctIndependent, CableTag, LogicOpening); appended so the ordinals above stay
	TagMark,
	DuctTag,
	CJ_CableTag,
	PoKouLabel
}
