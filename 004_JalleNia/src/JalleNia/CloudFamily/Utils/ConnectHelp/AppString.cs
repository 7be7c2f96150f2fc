// Stands in for the message and folder strings the duct connect code reads from its missing
// resources, in their plainest form.
namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public static class AppString
    {
        public const string Text002 = "A duct end is already connected.";
        public const string Text005 = "Prompt";
        public const string Text006 = "HVAC";
        public const string Text007 = "DuctFittings";
        public const string Text008 = ".rfa";
    }
}
