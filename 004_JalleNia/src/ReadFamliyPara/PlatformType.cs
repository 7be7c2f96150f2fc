/*
 * Platform choices x86 or x64, with Unknown as the third value.
 */
namespace ReadFamliyPara;

public enum PlatformType
{
	x86,
	x64,
	Unknown
}
