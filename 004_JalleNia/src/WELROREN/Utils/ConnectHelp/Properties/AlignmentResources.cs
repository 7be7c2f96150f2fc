// Stands in for the strings AlignmentMep reads from its missing .resx (WELROREN.Utils.Properties.Resources):
// fitting family names, here the style names themselves, and three prompts, in their plainest form.
namespace WELROREN.Utils.ConnectHelp.Properties
{
    /// <summary>
    /// Holds only compile-time string constants, so the class keeps no state and needs no set-up,
    /// and each value is copied into the code that reads it when that code is compiled.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Two prompts, this one and strSelectDestDuct, ask for a duct to be picked; their texts
        /// differ, and strNotParllels gives the message text for ducts that are not parallel.
        /// </summary>
        internal const string StrReSelectDestDuct = "Select a duct";
        /// <summary>
        /// Every constant that names a fitting style holds its own name with the str prefix
        /// dropped, spelling and letter case included, so any text compared against it has to match
        /// that exactly.
        /// </summary>
        internal const string strArcElbow = "ArcElbow";
        internal const string strArcElbowRound = "ArcElbowRound";
        internal const string strCommonTee = "CommonTee";
        internal const string strCommonTeeRound = "CommonTeeRound";
        internal const string strDefaultVariable = "DefaultVariable";
        internal const string strDiversionElbow = "DiversionElbow";
        internal const string strIntubationCross = "IntubationCross";
        internal const string strIntubationCrossRound = "IntubationCrossRound";
        internal const string strIntubationTee = "IntubationTee";
        internal const string strNotParllels = "The ducts are not parallel.";
        internal const string strRightAngleCross = "RightAngleCross";
        internal const string strRightAngleTee = "RightAngleTee";
        internal const string strRightAngleTeeRound = "RightAngleTeeRound";
        internal const string strRoundAngleCorssRound = "RoundAngleCorssRound";
        internal const string strRoundAngleCross = "RoundAngleCross";
        internal const string strRoundAngleTee = "RoundAngleTee";
        internal const string strSelectDestDuct = "Select the duct to align to";
        internal const string strShrimpElbowRound = "ShrimpElbowRound";
        internal const string strSide = "Side";
        internal const string strSideRound = "SideRound";
        internal const string strSilencingElbow = "SilencingElbow";
        internal const string strSlantingCrossRound = "SlantingCrossRound";
        internal const string strSlantingTeeRound = "SlantingTeeRound";
        internal const string strTShapeTee = "TShapeTee";
        internal const string strVariable = "Variable";
        internal const string strVariableRound = "VariableRound";
        internal const string strYShapeTee = "YShapeTee";
    }
}
