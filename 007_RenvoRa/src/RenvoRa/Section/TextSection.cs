/*
 * Holds a piece of text with its font, color and position, and draws it with GDI+ centered on its
 * start point. Constructors set defaults through Initialize, then override the font name and size
 * only when the given values are usable. Moving happens in two phases: Move stores a temporary
 * offset that Draw and GetTextBoundBox add to StartPosition, and EndMove folds that offset in and
 * clears it. Cloning round-trips the object through BinaryFormatter, so every serialized field is
 * copied. Before each draw, CheckParameters validates the fields and may swap FontName for an
 * installed font.
 */
using RenvoRa.Types;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;


namespace RenvoRa.Section
{
    /// <summary>
    /// 文字绘制的对象
    /// </summary>
    [Serializable]
    public class TextSection : BaseSection
    {
        /// <summary>
        /// Every constructor sets this to true. It picks the centering axis in Draw and the
        /// matching shift of the box in GetTextBoundBox and GetRectangle.
        /// </summary>
        protected bool isHorizontal; //是否水平

        private int _rotation;

        /// <summary>
        /// 绘制的文字
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 文字颜色
        /// </summary>
        public Color FontColor { get; set; }
        /// <summary>
        /// 文字的大小
        /// </summary>
        public float FontSize { get; set; }
        /// <summary>
        /// 字体名称
        /// </summary>
        public string FontName { get; set; }
        /// <summary>
        /// 文字的摆放角度 
        /// </summary>
        public int Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                // The value is wrapped with a single addition or subtraction of 360. For example,
                // 400 becomes 40 and -400 becomes -40, while 720 becomes 360. Values from -360 to
                // 360 are stored unchanged.
                if (value > 360)
                    _rotation = value - 360;
                else if (value < -360)
                    _rotation = value + 360;
                else
                    _rotation = value;
            }
        }

        /// <summary>
        /// 创建文本对象（水平）
        /// </summary>
        public TextSection()
        {
            isHorizontal = true;
            _rotation = 0;
            CurrentType = SectionType.Text;
            Initialize();
        }
        /// <summary>
        /// 创建文本对象（水平）
        /// </summary>
        /// <param name="text">文本内容</param>
        public TextSection(string text)
        {
            isHorizontal = true;
            _rotation = 0;
            Text = text;
            CurrentType = SectionType.Text;
            Initialize();
        }
        /// <summary>
        /// 创建文本对象（水平）
        /// </summary>
        /// <param name="fontName">字体名称</param>
        /// <param name="fontColor">字体颜色</param>
        /// <param name="fontSize">字体大小</param>
        public TextSection(string fontName, Color fontColor, float fontSize)
        {
            isHorizontal = true;
            _rotation = 0;
            CurrentType = SectionType.Text;
            // Initialize must run before the arguments are applied, because it resets FontName,
            // FontSize and FontColor to their defaults and would overwrite them.
            Initialize();

            // A null or empty name keeps the default font, and a size of zero or less keeps the
            // default of 9.
            if (!string.IsNullOrEmpty(fontName))
                FontName = fontName;

            FontColor = fontColor;

            if (fontSize > 0)
                FontSize = fontSize;
        }
        /// <summary>
        /// 创建文本对象（水平）
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontName">字体名称</param>
        /// <param name="fontColor">字体颜色</param>
        /// <param name="fontSize">字体大小</param>
        public TextSection(string text, string fontName, Color fontColor, float fontSize)
        {
            isHorizontal = true;
            _rotation = 0;
            Text = text;
            CurrentType = SectionType.Text;
            Initialize();

            if (!string.IsNullOrEmpty(fontName))
                FontName = fontName;

            FontColor = fontColor;

            if (fontSize > 0)
                FontSize = fontSize;
        }

        public void Initialize()
        {
            // Both flags are turned off because text is neither rotated nor scaled through the
            // section interface.
            SupportRotate = false;
            SupportScale = false;

            FontSize = 9f;
            FontColor = Color.Black;
            // This is only a starting value. CheckFontName replaces it at draw time if no
            // installed family with this exact name offers the Regular style.
            FontName = "微软雅黑";
        }

        /// <summary>
        /// 插入对象
        /// </summary>
        /// <param name="postion">插入位置</param>
        public override void Insert(PointF postion)
        {
        }
        /// <summary>
        /// 判定点是否在绘制的轮廓中
        /// </summary>
        /// <param name="location">点位置</param>
        /// <param name="g">画图句柄</param>
        /// <returns></returns>
        public override bool PointIsInsection(PointF location, Graphics g)
        {
            return false;
        }
        /// <summary>
        /// 旋转物体
        /// </summary>
        /// <param name="angle">旋转角度</param>
        public override void Rotate(int angle)
        {
        }
        /// <summary>
        /// 缩放物体
        /// </summary>
        /// <param name="scaleWidth">X缩放值</param>
        /// <param name="scaleHeight">Y缩放值</param>
        public override void Scale(int scaleWidth, int scaleHeight)
        {
        }
        /// <summary>
        /// 移动物体
        /// </summary>
        /// <param name="deltaX">X轴移动值</param>
        /// <param name="deltaY">Y轴移动值</param>
        public override void Move(double deltaX, double deltaY)
        {
            // Each call replaces the offset rather than adding to it, so the deltas are measured
            // from where the move began. Convert.ToInt16 rounds to the nearest whole number, with
            // halves going to even, and throws OverflowException outside -32768 to 32767.
            OffsetX = Convert.ToInt16(deltaX);
            OffsetY = Convert.ToInt16(deltaY);
        }
        /// <summary>
        /// 结束移动
        /// </summary>
        public override void EndMove()
        {
            // Commits the pending offset to the stored position. The offset is then reset so that
            // later draws do not apply it twice.
            StartPosition.X = StartPosition.X + OffsetX;
            StartPosition.Y = StartPosition.Y + OffsetY;
            OffsetX = 0;
            OffsetY = 0;
        }
        /// <summary>
        /// 克隆函数
        /// 序列化方式实现深拷贝
        /// 通过序列化和反序列化方式来实现
        /// </summary>
        /// <returns>克隆出来的对象</returns>
        public override BaseSection Clone()
        {
            TextSection text;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Serialize(ms, this);
                    // The stream must be rewound after writing, or Deserialize would start reading
                    // at the end of the data.
                    ms.Seek(0,SeekOrigin.Begin);
                    text = serializer.Deserialize(ms) as TextSection; 
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return text;
        }
        /// <summary>
        /// 克隆函数
        /// 序列化方式实现深拷贝
        /// 通过序列化和反序列化方式来实现
        /// </summary>
        /// <param name="deltaPoint">偏移值</param>
        /// <returns>克隆出来的对象</returns>
        public override BaseSection Clone(PointF deltaPoint)
        {
            TextSection text;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Serialize(ms, this);
                    ms.Seek(0, SeekOrigin.Begin);
                    text = serializer.Deserialize(ms) as TextSection;
                    if (text != null)
                    {
                        // The copy is placed exactly at deltaPoint; the value is not added to the
                        // original's position.
                        text.StartPosition = deltaPoint;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return text;
        }
        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="args">绘制内容相关的参数</param>
        public override void DrawBackground(SectionDrawArgs args)
        {
        }
        /// <summary>
        /// 绘制文本
        /// </summary>
        /// <param name="args">绘制内容相关的方式</param>
        public override void Draw(SectionDrawArgs args)
        {
            Graphics g = args.Graphics;
            // CheckParameters may change FontName, so it has to run before the FontFamily below is
            // built from that name.
            if (CheckParameters() == false)
                return;
            FontFamily family = new FontFamily(FontName);
            Font font = new Font(family,FontSize);
            Brush brush = new SolidBrush(FontColor);
            StringFormat strFormat = new StringFormat();
            // In horizontal mode the text is centered left-to-right on X with its top at Y.
            // Otherwise it is centered top-to-bottom on Y with its left edge at X.
            if (isHorizontal)
            {
                strFormat.Alignment = StringAlignment.Center;
            }
            else
            {
                strFormat.LineAlignment = StringAlignment.Center;
            }
            // Adding the pending offset lets a drag in progress be drawn before EndMove commits
            // it.
            g.DrawString(Text, font, brush, StartPosition.X + OffsetX, StartPosition.Y + OffsetY, strFormat);
            strFormat.Dispose();
            brush.Dispose();
            font.Dispose();
            family.Dispose();
        }
        /// <summary>
        /// 获取文字矩形区域
        /// </summary>
        /// <param name="g">画图句柄</param>
        /// <param name="offset">外扩距离</param>
        /// <returns></returns>
        public RectangleF GetTextBoundBox(Graphics g,int offset = 1)
        {
            // Any exception is swallowed, and whatever the rectangle holds at that moment is
            // returned, which is Rectangle.Empty if font creation fails.
            RectangleF rect = Rectangle.Empty;
            try
            {
                FontFamily family = new FontFamily(FontName);
                Font font = new Font(family, FontSize);
                //测试字符串的宽度高度
                GraphicsUnit a = g.PageUnit;
                // The text is measured in pixels, and the caller's PageUnit is put back right
                // afterwards so later drawing on g is unaffected.
                g.PageUnit = GraphicsUnit.Pixel;
                SizeF sizeF = g.MeasureString(Text, font);
                g.PageUnit = a;

                // The box matches the centering used by Draw. For example, with StartPosition
                // (100, 50), zero move offset, offset 1 and a measured size of 40 by 12 in
                // horizontal mode, the result is X = 79, Y = 49, Width = 42, Height = 14.
                rect.X = StartPosition.X + OffsetX - offset - (isHorizontal ? sizeF.Width / 2 : 0);
                rect.Y = StartPosition.Y + OffsetY - offset - (isHorizontal ? 0 : sizeF.Height / 2);
                rect.Width = sizeF.Width + (offset * 2);
                rect.Height = sizeF.Height + (offset * 2);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return rect;
        }


        /// <summary>
        /// 检测参数是否正常
        /// 文本对象检测字体、坐标点、颜色、文本字符串是否正常
        /// </summary>
        /// <returns></returns>
        protected bool CheckParameters()
        {
            bool ret = false;
            if (!string.IsNullOrEmpty(FontName)
                && FontColor != null
                && !string.IsNullOrEmpty(Text)
                && StartPosition != null)
            {
                // This check has a side effect: it can change FontName while validating.
                CheckFontName();
                ret = true;
            }
            return ret;
        }

        private void CheckFontName()
        {
            InstalledFontCollection fonts = new InstalledFontCollection();
            List<string> FontStr = new List<string>();
            //逐个遍历fonts.Families,查看存储的所有的字体类型
            foreach (FontFamily family in fonts.Families)
            {
                //判断该字体类型是否支持Regular字体风格
                if (family.IsStyleAvailable(FontStyle.Regular))
                {
                    FontStr.Add(family.Name);
                }
            }
            // The name must match exactly, case included, because string.Equals uses ordinal
            // comparison.
            var fist = FontStr.FirstOrDefault(a => a.Equals(FontName));
            if (string.IsNullOrEmpty(fist))
            {
                // When the name is not found, the first qualifying installed family is used
                // instead.
                FontName = FontStr.FirstOrDefault();
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null graphics. Otherwise it wraps this section with
        /// SectionStatusType.Selected and an empty rectangle, as the three methods below also do.
        /// </summary>
        public override SectionDrawArgs GetNormalDrawArgs(Graphics graphics)
        {
            if (graphics == null) throw new ArgumentNullException("graphics不允许为空！");
            var rect = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, rect);
        }

        public override SectionDrawArgs GetSelectedDrawArgs(Graphics graphics)
        {
            if (graphics == null) throw new ArgumentNullException("graphics不允许为空！");
            var rect = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, rect);
        }

        public override SectionDrawArgs GetInsertDrawArgs(Graphics graphics, PointF mouseLocation)
        {
            if (graphics == null) throw new ArgumentNullException("graphics不允许为空！");
            var rect = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, rect);
        }

        public override SectionDrawArgs GetMoveDrawArgs(Graphics graphics, int deltaX, int deltaY)
        {
            if (graphics == null) throw new ArgumentNullException("graphics不允许为空！");
            var rect = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, rect);
        }

        public override RectangleF GetRectangle(Graphics g)
        {
            // Same calculation as GetTextBoundBox with a fixed outset of 1, except that the
            // pending move offset is ignored and exceptions are not caught.
            int offset = 1;
            RectangleF rect = Rectangle.Empty;
            FontFamily family = new FontFamily(FontName);
            Font font = new Font(family, FontSize);
            //测试字符串的宽度高度
            GraphicsUnit a = g.PageUnit;
            g.PageUnit = GraphicsUnit.Pixel;
            SizeF sizeF = g.MeasureString(Text, font);
            g.PageUnit = a;

            rect.X = StartPosition.X - offset - (isHorizontal ? sizeF.Width / 2 : 0);
            rect.Y = StartPosition.Y - offset - (isHorizontal ? 0 : sizeF.Height / 2);
            rect.Width = sizeF.Width + offset * 2;
            rect.Height = sizeF.Height + offset * 2;
            return rect;
        }
    }
}
