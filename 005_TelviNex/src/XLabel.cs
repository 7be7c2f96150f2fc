namespace TelviNex
{
    /// <summary>
    /// Texts of the jig previews: font names and label formats.
    /// </summary>
    public static class XLabel
    {
        public const string EN_ARIAL = "Arial";

        /// <summary> Length label, {0} in millimetres. </summary>
        public const string CN_MilliMeter = "{0:0}mm";
    }
}
