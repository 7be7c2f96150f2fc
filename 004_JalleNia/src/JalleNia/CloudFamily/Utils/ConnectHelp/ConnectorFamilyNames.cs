// Stands in for RoundConnectorHelp, RectangleConnectorHelp, ConnectDuctsName, MepTypeName,
// SystemCategoryNames and PublicInformation, which the decompiled code calls (DuctConnectHelp.TerminalCrossDucts, .AirTerminalCrossExtend)
// but does not hold: the fitting family names it looks up, the duct shape names it compares with
// RevitToolsHelp.GetConnectorSharpName, and the message it throws, in their plainest form.
namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public static class RoundConnectorHelp
    {
        public static string PipeRoundSuperTee() => "PipeRoundSuperTee";
        public static string PipeRoundTeeP() => "PipeRoundTeeP";
        public static string PipeRoundCross() => "PipeRoundCross";
        public static string Round_SuperTee() => "Round_SuperTee";
        public static string Round_Tee() => "Round_Tee";
    }

    public static class RectangleConnectorHelp
    {
        public static string RectCross() => "RectCross";
    }

    public static class ConnectDuctsName
    {
        public const string FittingCross = "FittingCross";
        public const string FittingYShapeTee = "FittingYShapeTee";
    }

    public static class MepTypeName
    {
        public const string Fitting_Cross = "Fitting_Cross";
        public const string Fitting_Tee = "Fitting_Tee";
    }

    // The tee parameter DuctConnectHelp.TeeFittingHF sets by the largest duct size (族接管类型).
    public static class DuctFittingParameterNames
    {
        public const string DuctType = "接管类型";
    }

    public static class SystemCategoryNames
    {
        public static string AirTerminalsRound => RevitToolsHelp.RoundDuctSymbol();
        public static string AirTerminalsRectangular => RevitToolsHelp.RectDuctSymbol();
    }
}

namespace JalleNia.CloudFamily.RevitAPI2016
{
    public static class PublicInformation
    {
        public static class First
        {
            public const string RevitNoDocumentAndSoOn = "No Revit document, and so on.";
        }
    }
}
