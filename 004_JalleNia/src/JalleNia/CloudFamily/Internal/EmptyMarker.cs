/*
 * Declares an empty internal class with no members.
 */
namespace JalleNia.CloudFamily.Internal
{
    internal class EmptyMarker
    {
    }
}
