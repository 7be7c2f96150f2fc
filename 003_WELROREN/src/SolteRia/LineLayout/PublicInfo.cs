// Written from its callers (FrmProjectLineLayout.DuctsAndPipes.cs); the first commit names PublicInfo but has it nowhere.
using System.Drawing;

namespace SolteRia.LineLayout
{
    /// <summary>
    /// Colours of the dimension (bench) lines drawn in the section sketch.
    /// </summary>
    public static class PublicInfo
    {
        public static readonly Color BENCH_LINE_COLOR = Color.FromArgb(23, 125, 127);

        public static readonly Color BENCH_LINE_BASE_COLOR = Color.Blue;

        public static readonly Color BENCH_LINE_HEIGHT_COLOR = Color.Red;

        public static readonly Color BENCH_LINE_IMG_COLOR = Color.Green;
    }
}
