namespace Localization
{
    /// <summary>
    /// Stands in for the obfuscator's hidden-string table: it decodes nothing.
    /// </summary>
    internal static class StringResources
    {
        public static string aPt9zw0oHG(int id)
        {
            return string.Empty;
        }
    }
}
