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
	OpenTag
}
