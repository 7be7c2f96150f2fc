// Tools.PropSetting is imported by 003's line-layout form (`using static Tools.PropSetting`) but is
// defined in none of the decompiled parts. 002's FormPipe/FormDuct/FormCableTray carry its
// LayoutDirection, so it lives here; only what is read is written: the two layout directions.
namespace Tools
{
    public static class PropSetting
    {
        /// <summary>
        /// The two layout directions the line-layout form tells apart.
        /// </summary>
        public enum LayoutDirection
        {
            I,
            II
        }
    }
}
