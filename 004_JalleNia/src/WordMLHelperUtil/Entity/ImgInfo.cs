namespace WordMLHelperUtil.Entity
{
    /// <summary>
    /// A picture put into a fill area; Width and Height are in pixels at 96 dpi.
    /// </summary>
    public class ImgInfo
    {
        public string ImgPath { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
