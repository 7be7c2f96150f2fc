namespace WELROREN.HVAC;

/// <summary>
/// Values are implicit ordinals, so inserting a member renumbers every member after it.
/// </summary>
public enum ConnectPipeStyle
{
	Elbow,
	Tee,
	Cross,
	Reduce,
	Back
}
