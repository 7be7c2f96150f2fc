/*
 * Table header layouts: horizontal only, or both horizontal and vertical.
 */
namespace WordMLHelperUtil.Entity;

public enum TblType
{
	HORIZONTAL_HEADER,
	HORIZONTAL_VERTICAL_HEADER
}
