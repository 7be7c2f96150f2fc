/*
 * Two states: outside a fill area (the default zero) or inside one.
 */
namespace WordMLHelperUtil;

public enum ResearchState
{
	NOT_IN_FILL_AREA,
	IN_FILL_AREA
}
