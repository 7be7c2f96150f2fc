// Stands in for the product's hidden-string decoder (StringResources.StringLoader), which the
// decompiled assembly does not carry. It decodes nothing: every id gives an empty string.
namespace StringResources
{
    internal static class StringLoader
    {
        internal static string kEKFweocj(int id)
        {
            return string.Empty;
        }
    }
}
