/*
 * Highlight colours, with None as the zero default before Yellow.
 */
namespace WordMLHelperUtil.Entity;

public enum HighlightColor
{
	None,
	Yellow,
	Red,
	Black,
	Blue,
	Cyan,
	DarkBlue,
	DarkCyan,
	DarkGray,
	DarkGreen,
	DarkMagenta,
	DarkRed,
	DarkYellow,
	Green,
	LightGray,
	Magenta,
	White
}
