/*
 * Holds four string values in a plain settable container with no logic.
 */
namespace WELROREN.DataModel
{
    public class AddTypePara
    {
        public string Opens { get; set; }
        public string Lines { get; set; }
        public string Familys { get; set; }
        public string FamilyTypes { get; set; }
    }
}
