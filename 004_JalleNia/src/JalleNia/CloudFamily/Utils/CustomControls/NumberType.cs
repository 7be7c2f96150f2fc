/*
 * Numeric input kind; the default zero value is none, before integer and doubles.
 */
namespace JalleNia.CloudFamily.Utils.CustomControls;

public enum NumberType
{
	none,
	integer,
	doubles
}
