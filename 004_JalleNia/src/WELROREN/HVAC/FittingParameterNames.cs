// Stands in for the fitting parameter names PipeConnectHelp looks up on its tee and cross families;
// each is its plain name, and the test families must carry parameters of these names.
namespace WELROREN.HVAC
{
    internal static class ExternalParameter
    {
        internal static class HVAC_PAT
        {
            internal static class PatConstant
            {
                internal static class HVAC_CROSS
                {
                    internal const string closingSize = "closingSize";
                    internal const string closingSize1 = "closingSize1";
                    internal const string hookupAngle = "hookupAngle";
                    internal const string hookupAngle1 = "hookupAngle1";
                }
            }
        }
    }

    internal static class RevitFamilyConstants
    {
        internal const string TEE_SIZE = "TEE_SIZE";
    }
}
