/*
 * Revit product flavours, with Unknown after Architecture, Structure and MEP.
 */
namespace ReadFamliyPara;

public enum ProductType
{
	Architecture,
	Structure,
	MEP,
	Unknown
}
