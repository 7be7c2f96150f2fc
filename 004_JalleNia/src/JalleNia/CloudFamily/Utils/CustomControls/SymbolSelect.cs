/*
 * Sign choice; the default zero value is none, before positive and negative.
 */
namespace JalleNia.CloudFamily.Utils.CustomControls;

public enum SymbolSelect
{
	none,
	positive,
	negative
}
