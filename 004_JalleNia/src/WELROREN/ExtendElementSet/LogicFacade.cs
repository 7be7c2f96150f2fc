// Stand-in for the language table that ExtendElementsHelper reads its texts from (LogicFacade.GetLanStr):
// the table is not in the files; in its plainest form a text is its key's name.
namespace WELROREN.ExtendElementSet
{
    public enum code
    {
        ELE_FAIL_SELECT,
        ELE_OPERATE_INVALIBLE_VIEW
    }

    public static class LogicFacade
    {
        public static string GetLanStr(code key)
        {
            return key.ToString();
        }
    }
}
