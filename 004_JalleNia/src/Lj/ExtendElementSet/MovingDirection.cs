/*
 * Horizontal or vertical movement, with undefined as the third value.
 */
namespace Lj.ExtendElementSet;

public enum MovingDirection
{
	Horizontal,
	Vertical,
	undefined
}
