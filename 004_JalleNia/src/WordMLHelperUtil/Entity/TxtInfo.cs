namespace WordMLHelperUtil.Entity
{
    /// <summary>
    /// Text put into a fill area. ForeColor is a Word colour number (red + green*256 + blue*65536),
    /// e.g. "255" is red; an empty value keeps the template's colour.
    /// </summary>
    public class TxtInfo
    {
        public string Content { get; set; }

        public string ForeColor { get; set; }
    }
}
