/*
 * Kinds numbered Trial=1 to Education=4, so default zero matches no member.
 */
namespace JalleNia.CloudFamily.Utils;

public enum EncryptType
{
	Trial = 1,
	Standalone,
	Network,
	Education
}
