// Written from their callers: double.LessThan (003's DrawMultiPipeFromExitJig) is CommonHelp.LessThan
// called on the value; string.GetAppStringByKeyOrDefault (DuctConnectHelp) looks a text up in the
// product's string table, which is not in the files, so in its plainest form it gives the default.
namespace JalleNia.CloudFamily.Utils
{
    public static class ValueExtensions
    {
        public static bool LessThan(this double val1, double val2)
        {
            return CommonHelp.LessThan(val1, val2);
        }

        public static string GetAppStringByKeyOrDefault(this string key, string defaultValue)
        {
            return defaultValue;
        }
    }
}
