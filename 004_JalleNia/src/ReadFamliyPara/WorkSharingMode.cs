/*
 * Worksharing states: not enabled, local, central, or Unknown.
 */
namespace ReadFamliyPara;

public enum WorkSharingMode
{
	NotEnabled,
	Local,
	Central,
	Unknown
}
