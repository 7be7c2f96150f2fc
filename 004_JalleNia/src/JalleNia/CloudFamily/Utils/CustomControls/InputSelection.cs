/*
 * Chooses whether an input accepts characters or numbers.
 */
namespace JalleNia.CloudFamily.Utils.CustomControls;

public enum InputSelection
{
	character,
	number
}
