// Stands in for the unit converter the connection code calls but the decompiled sources lack:
// converts user lengths to Revit's internal feet.
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public static class UnitConvert
    {
        /// <summary>A value in the given display unit, in internal units.</summary>
        public static double CovertToAPI(double value, DisplayUnitType unit)
        {
            return UnitUtils.ConvertToInternalUnits(value, unit);
        }

        /// <summary>A length in metres, in feet.</summary>
        public static double LengthToStd(double metres)
        {
            return UnitUtils.ConvertToInternalUnits(metres, DisplayUnitType.DUT_METERS);
        }
    }
}
