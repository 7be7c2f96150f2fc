/*
 * Keeps a picture as encoded bytes together with a pixel size and a layout position, and draws,
 * hit-tests, rotates, scales, moves and clones it as a section. Drawing and hit testing use
 * LayoutLeft/LayoutTop plus the transient OffsetX/OffsetY, which Move sets during a drag and
 * EndMove folds into the layout. Rotate and Scale decode the stored bytes, transform them, write
 * the result back as bytes and reset Width and Height. A decoded copy can be held in a cache field
 * that serialization skips, so clones made by the binary round trip start without it and decode
 * from the bytes on demand.
 */
using System;
using System.CodeDom;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace RenvoRa.Section
{
    /// <summary>
    /// 图片
    /// </summary>
    [Serializable]
    public class ImgSection : BaseSection
    {
        /// <summary>
        /// Stored encoded picture; it is what serialization carries, and every decode in this class
        /// reads it through ImageHelper.BytesToImage.
        /// </summary>
        private byte[] _imageBytes;

        /// <summary>
        /// Excluded from both binary and Json.NET serialization, so a clone or a reloaded section
        /// has this null and TempImage falls back to decoding the bytes.
        /// </summary>
        [NonSerialized]
        [Newtonsoft.Json.JsonIgnore]
        private System.Drawing.Image _cachedImage;

        /// <summary>
        /// Displayed size in pixels; hit testing and the draw-args rectangles use it, and Rotate
        /// and Scale overwrite it with the new bitmap's size.
        /// </summary>
        public int Width;
        public int Height;
        /// <summary>
        /// Committed top-left position; while a drag is in progress OffsetX/OffsetY are added on
        /// top of it instead of changing it.
        /// </summary>
        public float LayoutLeft;
        public float LayoutTop;
        public float LayoutWidth;
        public float LayoutHeight;

        // 二进制（字节数组）序列化支持
        public byte[] Image
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _imageBytes; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _imageBytes = value; }
        }

        // 约定作为暂存的字段, 不参与json化
        [Newtonsoft.Json.JsonIgnore]
        public System.Drawing.Image TempImage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { if (_cachedImage == null) { return ImageHelper.BytesToImage(Image); } else return _cachedImage; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _cachedImage = value; }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ImgSection()
        {
            // Images mark themselves as supporting rotation and scaling, matching the working
            // Rotate and Scale overrides below.
            CurrentType = Types.SectionType.Image;
            SupportRotate = true;
            SupportScale = true;
        }



        /// <summary>
        /// 判断图片是否在点上
        /// </summary>
        /// <param name="location"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool PointIsInsection(PointF location, Graphics g)
        {
            // The test is inclusive on every edge and uses Width/Height, not
            // LayoutWidth/LayoutHeight; e.g. LayoutLeft 10, OffsetX 5 and Width 100 accept X from
            // 15 through 115, so X = 115 hits and 115.1 does not.
            float layoutLeft = this.LayoutLeft + this.OffsetX;
            float layoutTop = this.LayoutTop + this.OffsetY;
            if (layoutLeft <= location.X && (layoutLeft + this.Width) >= location.X &&
                layoutTop <= location.Y && (layoutTop + this.Height) >= location.Y)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DrawBackground(SectionDrawArgs args)
        {
            if (args == null)
                return;
            Graphics g = args.Graphics;
            RectangleF rectangleF = args.Rectangle;
            // Only an outline is drawn here, with the pen chosen for the args' status; the
            // rectangle is whatever the Get...DrawArgs method put into args.
            g.DrawRectangle(Rendering.SectionStyles.GetStatusPen(args.Status), rectangleF.X, rectangleF.Y, rectangleF.Width, rectangleF.Height);
        }
        /// <summary>
        /// 绘制区域
        /// </summary>
        /// <param name="args"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Draw(SectionDrawArgs args)
        {
            if (args == null)
                return;
            BaseSection section = args.Section;
            if (section == null)
                return;
            // The picture comes from args.Section rather than this instance, and sections of any
            // other type are skipped without drawing.
            ImgSection imgSection = section as ImgSection;
            if (imgSection != null)
            {
                // Checked before reading TempImage: when nothing is cached the getter decodes a
                // fresh image that only this method holds, so it is disposed after drawing,
                // whereas a cached image is shared and left alone.
                bool decoded = imgSection._cachedImage == null;
                Image image = imgSection.TempImage;
                if (image != null)
                {
                    Graphics g = args.Graphics;
                    RectangleF rectangleF = args.Rectangle;
                    // Inset by one pixel on each side to keep the picture off the rectangle's
                    // edge, where DrawBackground strokes its outline; e.g. a rectangle at (10,10)
                    // sized 100x50 draws the image at (11,11) sized 98x48.
                    g.DrawImage(image, rectangleF.X + 1, rectangleF.Y + 1, rectangleF.Width - 2, rectangleF.Height - 2);
                    if (decoded)
                        image.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取正常状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetNormalDrawArgs(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            // Normal and selected args carry the same on-canvas rectangle, drag offset included;
            // only the status differs.
            RectangleF rectangleF = new RectangleF(LayoutLeft + OffsetX, LayoutTop + OffsetY, Width, Height);
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Normal, rectangleF);
        }

        /// <summary>
        /// 获取选中状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetSelectedDrawArgs(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            RectangleF rectangleF = new RectangleF(LayoutLeft + OffsetX, LayoutTop + OffsetY, Width, Height);
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Selected, rectangleF);
        }
        /// <summary>
        /// 获取插入状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="mouseLocation"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetInsertDrawArgs(Graphics graphics, PointF mouseLocation)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            // While inserting, the rectangle follows the given mouse location rather than the
            // stored layout position.
            RectangleF rectangleF = new RectangleF(mouseLocation.X, mouseLocation.Y, Width, Height);
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Inserting, rectangleF);
        }
        /// <summary>
        /// 获取正在移动状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetMoveDrawArgs(Graphics graphics, int deltaX, int deltaY)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            // Move args carry an empty rectangle together with the Inserting status.
            RectangleF rectangleF = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Inserting, rectangleF);
        }

        /// <summary>
        /// 旋转图片
        /// </summary>
        /// <param name="angle"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Rotate(int angle)
        {
            // Angles of magnitude 360 or more, and zero, are ignored; 90 or -359 go on to be
            // applied, while 360 or -360 return at once.
            if ((angle <= -360 || angle >= 360) || angle == 0)
            {
                return;
            }
            // Rotation always starts from the stored bytes, not from the cache; the decoded source
            // is disposed by the using block, while the rotated result is kept as the cached image
            // so TempImage returns it without decoding.
            using (Image image = ImageHelper.BytesToImage(this.Image))
            {
                if (image == null)
                {
                    return;
                }
                Point op = Point.Empty;
                System.Drawing.Image rotImage = ImageHelper.RotateImg(image, angle, out op);
                this.TempImage = rotImage;
                // Re-encoding writes the rotation into the bytes, which serialization and clones
                // depend on because they drop the cache; Width and Height take the rotated
                // bitmap's dimensions.
                this.Image = ImageHelper.ImageToBytes(rotImage);
                this.Width = rotImage.Width;
                this.Height = rotImage.Height;
            }
        }
        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="scaleWidth"></param>
        /// <param name="scaleHeight"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Scale(int scaleWidth, int scaleHeight)
        {
            // Arguments are percentages of the currently stored image: 50 and 200 give ratios 0.5
            // and 2.0, turning a 200x100 picture into 100x200. Zero or negative values leave the
            // section unchanged.
            if (scaleWidth <= 0 || scaleHeight <= 0)
            {
                return;
            }
            float widthRatio = scaleWidth / 100.0f;
            float heightRatio = scaleHeight / 100.0f;

            Image image = ImageHelper.BytesToImage(this.Image);
            if (image == null) return;
            // Casting truncates, so a 101-pixel width at 50 percent becomes 50, not 51.
            Size sizenew = new Size((int)(image.Width * widthRatio), (int)(image.Height * heightRatio));

            Bitmap bitImage = new Bitmap(image, sizenew);
            this.Image = ImageHelper.ImageToBytes(bitImage);
            this.Width = sizenew.Width;
            this.Height = sizenew.Height;

            // Shifting the layout by half the size change keeps the centre in place: shrinking
            // from 200 to 100 wide adds 50 to LayoutLeft, and enlarging from 100 to 200 subtracts
            // 50.
            float offsetX = (image.Width - sizenew.Width) / 2f;
            float offsetY = (image.Height - sizenew.Height) / 2f;
            this.LayoutLeft += offsetX;
            this.LayoutTop += offsetY;

            bitImage.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// 在文字插入图片时反馈给界面的操作
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Insert(PointF postion)
        {
            // Only a coordinate still at 0 takes the insert position, so a section already placed
            // keeps its place; a coordinate that really is 0 is treated as unset and overwritten.
            if (this.LayoutLeft == 0)
            {
                this.LayoutLeft = postion.X;
            }
            if (this.LayoutTop == 0)
            {
                this.LayoutTop = postion.Y;
            }
        }

        /// <summary>
        /// 移动过程
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Move(double deltaX, double deltaY)
        {
            // Offsets are replaced, not accumulated, so the deltas are measured from the start of
            // the drag; Convert.ToInt32 rounds to the nearest integer with ties to even, e.g. 2.5
            // becomes 2 and 3.5 becomes 4.
            OffsetX = Convert.ToInt32(deltaX);
            OffsetY = Convert.ToInt32(deltaY);
        }

        /// <summary>
        /// 结束移动
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EndMove()
        {
            // Folding the offset into the layout and then zeroing it keeps later draws and hit
            // tests from applying it twice.
            this.LayoutLeft += OffsetX;
            this.LayoutTop += OffsetY;
            this.OffsetX = 0;
            this.OffsetY = 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override BaseSection Clone()
        {
            ImgSection imgSection;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // A binary serialize/deserialize round trip gives a deep copy with its own
                    // byte array; the cache is not carried over, and any exception is rethrown to
                    // the caller.
                    formatter.Serialize(stream, this);
                    stream.Seek(0, SeekOrigin.Begin);
                    imgSection = formatter.Deserialize(stream) as ImgSection;
                }
            }
            catch (Exception e)
            {

                throw e;
            }
            return imgSection;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override BaseSection Clone(PointF movePoint)
        {
            ImgSection imgSection;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, this);
                    stream.Seek(0, SeekOrigin.Begin);
                    imgSection = formatter.Deserialize(stream) as ImgSection;
                    // PointF.Empty, i.e. (0,0), means keep the original position, so this overload
                    // cannot place a clone at the origin.
                    if (imgSection != null && movePoint != PointF.Empty)
                    {
                        imgSection.LayoutLeft = movePoint.X;
                        imgSection.LayoutTop = movePoint.Y;
                    }
                }
            }
            catch (Exception e)
            {

                throw e;
            }
            return imgSection;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override RectangleF GetRectangle(Graphics g)
        {
            // Unlike the draw args, this rectangle uses the committed layout only and ignores any
            // in-progress drag offset.
            return new RectangleF(this.LayoutLeft, this.LayoutTop, this.Width, this.Height);

        }
    }


}
