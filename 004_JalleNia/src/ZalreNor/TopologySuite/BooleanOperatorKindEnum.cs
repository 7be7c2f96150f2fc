/*
 * The four boolean set operations taken by IBooleanResultProvider.TryGetBooleanResult.
 */
namespace ZalreNor.TopologySuite;

public enum BooleanOperatorKindEnum
{
	Intersection,
	Union,
	Difference,
	SymDifference
}
