/*
 * Pipe connection styles; the later members have Chinese identifiers, kept exactly as declared.
 */
namespace WELROREN.HVAC;

public enum ConnectPipeStyle
{
	Elbow,
	Tee,
	Cross,
	Reduce,
	Back,
	管道T型接口,
	管道四通接口,
	管道斜三通接口,
	管道自由斜接口间接口,
	管道弯头
}
