using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace RenvoRa
{
    /// <summary>
    /// Converts pictures to and from the bytes an ImgSection stores, and turns them.
    /// </summary>
    internal static class ImageHelper
    {
        /// <summary>
        /// PNG bytes of the image, or null for no image.
        /// </summary>
        public static byte[] ImageToBytes(Image image)
        {
            if (image == null) return null;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A bitmap read from the bytes, or null when there are none. The bitmap is copied so it
        /// does not depend on the stream it was read from.
        /// </summary>
        public static Image BytesToImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            using (var stream = new MemoryStream(bytes))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// The image turned by angle degrees about its centre on a canvas just large enough to hold
        /// it; offset is where the unturned image's top left sits on that canvas. Example: a 100 x 50
        /// image turned 90 degrees gives a 50 x 100 canvas and offset (-25, 25).
        /// </summary>
        public static Image RotateImg(Image image, int angle, out Point offset)
        {
            double radian = angle % 360 * Math.PI / 180.0;
            double cos = Math.Abs(Math.Cos(radian));
            double sin = Math.Abs(Math.Sin(radian));
            int width = (int)Math.Round(image.Width * cos + image.Height * sin);
            int height = (int)Math.Round(image.Width * sin + image.Height * cos);
            offset = new Point((width - image.Width) / 2, (height - image.Height) / 2);

            var rotated = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(rotated))
            {
                g.InterpolationMode = InterpolationMode.Bilinear;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.TranslateTransform(width / 2f, height / 2f);
                g.RotateTransform(angle);
                g.TranslateTransform(-width / 2f, -height / 2f);
                g.DrawImage(image, new Rectangle(offset.X, offset.Y, image.Width, image.Height));
            }
            return rotated;
        }
    }
}
