// Stands in for the obfuscator's runtime start-up call that the first commit's constructors make
// (LinkDWGToRevit, LinkRvtToRevit …) but that it does not hold. It does nothing.
namespace mhff3biZSN43afBKlJ
{
    internal static class ILWAbAT1P266KTBLrY
    {
        internal static void cv0dKmyzj3Nj4()
        {
        }
    }
}
