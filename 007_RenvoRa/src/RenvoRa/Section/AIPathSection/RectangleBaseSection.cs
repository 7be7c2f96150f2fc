/*
 * Base for axis-aligned rectangular sections. It scales size and position by designScale and keeps
 * the four corners both in named fields and in a closed point list. It tests hits with cross
 * products against those corners. EndMove commits a pending drag by shifting every stored point,
 * the corners and Location by tempOffsetX/tempOffsetY.
 */
using System;
using System.Drawing;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class RectangleBaseSection : AIPathBaseSection
    {
        public float width;
        public float height;      
        /// <summary>
        /// Fill colour returned by brushColor, taken from the constructor argument.
        /// </summary>
        public Color  colors;
        protected override Color brushColor
        {
            get { return colors; }
        }
        /// <summary>
        /// Named corners read by PointIsInsection; "upper" here means the larger Y.
        /// </summary>
        protected PointF UpperRightCorner;
        protected PointF LowerRightCorner;
        protected PointF LowerLeftCorner;
        protected PointF UpperLeftCorner;

        public RectangleBaseSection(PointF location, double Width, double Height, double designScale, Color color)
        {
            width = 0;
            height = 0;        
            colors = Color.Black;
            UpperRightCorner = new PointF();
            LowerRightCorner = new PointF();
            LowerLeftCorner = new PointF();
            UpperLeftCorner = new PointF();

            width = (float)(Width * designScale);
            height = (float)(Height * designScale);
            halfHeight = (Height * designScale) / 2;
            // Location is scaled here, so the point passed to setListPointF is already in drawing
            // units.
            Location = new PointF((float)(location.X * designScale), (float)(location.Y * designScale));
            colors = color;
            setListPointF(Location, Angel);
        }

        /// <summary>
        /// Appends without clearing: five points, with the first corner repeated so DrawLines
        /// closes the rectangle.
        /// </summary>
        protected override void setListPointF(PointF location, double angel)
        {
            UpperRightCorner = new PointF(location.X + width / 2, location.Y + height / 2);
            LowerRightCorner = new PointF(location.X + width / 2, location.Y - height / 2);
            LowerLeftCorner = new PointF(location.X - width / 2, location.Y - height / 2);
            UpperLeftCorner = new PointF(location.X - width / 2, location.Y + height / 2);

            listPointF.Add(UpperRightCorner);
            listPointF.Add(LowerRightCorner);
            listPointF.Add(LowerLeftCorner);
            listPointF.Add(UpperLeftCorner);
            listPointF.Add(UpperRightCorner);
            base.setListPointF(location, angel);
        }

        public override void EndMove()
        {
            int count = listPointF.Count;
            for (int i = 0; i < count; i++)
            {
                PointF f = new PointF(listPointF[i].X + (float)tempOffsetX, listPointF[i].Y + (float)tempOffsetY);
                listPointF[i] = f;
            }
            //同时重置描述位置
            UpperRightCorner = new PointF(UpperRightCorner.X + (float)tempOffsetX, UpperRightCorner.Y + (float)tempOffsetY);
            LowerRightCorner = new PointF(LowerRightCorner.X + (float)tempOffsetX, LowerRightCorner.Y + (float)tempOffsetY);
            LowerLeftCorner = new PointF(LowerLeftCorner.X + (float)tempOffsetX, LowerLeftCorner.Y + (float)tempOffsetY);
            UpperLeftCorner = new PointF(UpperLeftCorner.X + (float)tempOffsetX, UpperLeftCorner.Y + (float)tempOffsetY);

            Location = new PointF(Location.X + (float)tempOffsetX, Location.Y + (float)tempOffsetY);


            // The offsets are zeroed after being applied so a later Draw or EndMove does not add
            // them again.
            tempOffsetX = 0;
            tempOffsetY = 0;

            OffsetX = 0;
            OffsetY = 0;
        }

        /// <summary>
        /// 计算向量叉乘的值
        /// PointF 线段AB 向量为(B.X-A.X,B.Y-A.Y)
        /// PointF 线段AC 向量为(C.X-A.X,C.Y-A.Y)
        /// </summary>
        private double GetCrossProduct(PointF A, PointF B, PointF C)
        {
            // Twice the signed area of triangle ABC: it has one sign when C lies on one side of
            // AB, the opposite sign on the other side, and is zero when collinear.
            return (B.X - A.X) * (C.Y - A.Y) -
                   (C.X - A.X) * (B.Y - A.Y);
        }

        public override bool PointIsInsection(PointF location, Graphics g)
        {
            // A point is inside when it lies on the same side of, or on, each pair of opposite
            // edges. For corners (2,1), (2,-1), (-2,-1), (-2,1) and point (0,0), each pair gives
            // -4 × -4 = 16 ≥ 0, so the result is true; points on an edge give 0 and also count.
            if (GetCrossProduct(UpperRightCorner, LowerRightCorner, location) * GetCrossProduct(LowerLeftCorner, UpperLeftCorner, location) >= 0 && GetCrossProduct(LowerRightCorner, LowerLeftCorner, location) * GetCrossProduct(UpperLeftCorner, UpperRightCorner, location) >= 0)
            {
                //在矩形中间 
                return true;
            }
            else
            {
                //不在矩形中
                return false;
            }
        }



    }
}
