/*
 * Eight spatial relations between geometries, Equal through Contains, in declaration order.
 */
namespace ZalreNor.TopologySuite;

public enum TopologyRelateKindEnum
{
	Equal,
	Disjoint,
	Intersection,
	Touches,
	Crosses,
	Within,
	Overlaps,
	Contains
}
