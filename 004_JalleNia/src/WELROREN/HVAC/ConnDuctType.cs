/*
 * Duct connection kinds with explicit codes 10, 11, 12 and 15.
 */
namespace WELROREN.HVAC;

public enum ConnDuctType
{
	EblowConn = 10,
	TeeTConn = 11,
	TeeFConn = 12,
	CrossConn = 15
}
