// Stands in for the obfuscator's hidden-string decoder that the first commit calls but does not hold.
// It decodes nothing: every call returns an empty string (project rule for hidden strings).
namespace NjqB612NifCWy6mWyX
{
    internal static class l91wDKBs2EP5LpEAAP
    {
        internal static string ksoCFb8qXy(int id)
        {
            return string.Empty;
        }
    }
}
