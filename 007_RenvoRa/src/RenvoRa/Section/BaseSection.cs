/*
 * Base type for drawable sections: it holds the shared geometry fields and static level values,
 * and offers helpers for handle geometry. Most virtual members throw NotImplementedException, so a
 * subclass must override each one its callers use. By default PointIsInsection returns false and
 * CreateFamily does nothing. GetHandleRectangle builds on GetHandle to place the small square that
 * marks an end point.
 */
#region Usings
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenvoRa.Types;
using System.Collections.Generic;
using System.Windows.Forms;
#endregion
namespace RenvoRa.Section
{
    /// <summary>
    /// Shap's base class
    /// </summary>
    [Serializable]
    public class BaseSection
    {
        /// <summary>
        /// These level values are static, so every section shares them rather than holding its own.
        /// RefreshLevel zeroes these four but leaves LevelList as it is.
        /// </summary>
        public static double FirstLevel = 0.0;

        public static double SecondLevel = 0.0;

        public static double ThirdLevel = 0.0;

        public static double FourthLevel = 0.0;

        public static List<double> LevelList = new List<double>();

        public SectionType CurrentType;

        public bool IsFixed = false;

        public string Name;

        public PointF StartPosition;

        public PointF EndPosition;

        public bool SupportRotate = false;

        public bool SupportScale = false;

        /// <summary>
        /// A temporary drag offset that subclasses such as ArrowSection add to positions while
        /// drawing and hit testing, until EndMove folds it in.
        /// </summary>
        public int OffsetX = 0;

        public int OffsetY = 0;

        public double Angel = 0.0;

        public PointF Location = default(PointF);

        public static void RefreshLevel()
        {
            FirstLevel = 0.0;
            SecondLevel = 0.0;
            ThirdLevel = 0.0;
            FourthLevel = 0.0;
        }
        public virtual bool PointIsInsection(PointF location, Graphics g)
        {
            return false;
        }
        public virtual void DrawBackground(SectionDrawArgs args)
        {
            throw new NotImplementedException();
        }
        public virtual void Draw(SectionDrawArgs args)
        {
            throw new NotImplementedException();
        }
        public virtual SectionDrawArgs GetNormalDrawArgs(Graphics graphics)
        {
            throw new NotImplementedException();
        }
        public virtual SectionDrawArgs GetSelectedDrawArgs(Graphics graphics)
        {
            throw new NotImplementedException();
        }
        public virtual SectionDrawArgs GetInsertDrawArgs(Graphics graphics, System.Drawing.PointF mouseLocation)
        {
            throw new NotImplementedException();
        }
        public virtual SectionDrawArgs GetMoveDrawArgs(Graphics graphics, int deltaX, int deltaY)
        {
            throw new NotImplementedException();
        }
        public virtual void Insert(System.Drawing.PointF postion)
        {
            throw new NotImplementedException();
        }
        public virtual void Rotate(int angle)
        {
            throw new NotImplementedException();
        }
        public virtual void Scale(int scaleWidth, int scaleHeight)
        {
            throw new NotImplementedException();
        }
        public virtual void Move(double deltaX, double deltaY)
        {
            throw new NotImplementedException();
        }
        public virtual void EndMove()
        {
            throw new NotImplementedException();
        }
        public virtual BaseSection Clone()
        {
            throw new NotImplementedException();
        }
        public virtual BaseSection Clone(PointF deltaPoint)
        {
            throw new NotImplementedException();
        }
        public Rectangle GetHandleRectangle(int handleNumber, int lineWidth, PointF startPt, PointF endPt)
        {
            // The square starts lineWidth + 3 to the left of and above the point and is 7 +
            // lineWidth on each side. For width 1, a point at (100,50) gives a square at (96,46)
            // of size 8 by 8.
            var handle = GetHandle(handleNumber, startPt, endPt, 0);
            return new Rectangle(handle.X - (lineWidth + 3), handle.Y - (lineWidth + 3), 7 + lineWidth, 7 + lineWidth);
        }
        public Point GetHandle(int handleNumber, PointF startPt, PointF endPt, int rotation = 0)
        {
            // The two line points are rotated around the centre of their bounding box, which
            // leaves them unchanged for the default rotation of 0. They are then truncated toward
            // zero, so (10.7,3.2) becomes (10,3). Handle 0 is the start point and any other number
            // the end.
            GraphicsPath graphicsPath = new GraphicsPath();
            Matrix matrix = new Matrix();
            graphicsPath.AddLine(startPt, endPt);
            RectangleF bounds = graphicsPath.GetBounds();
            matrix.RotateAt(rotation, new PointF(bounds.Left + bounds.Width / 2f, bounds.Top + bounds.Height / 2f), MatrixOrder.Append);
            graphicsPath.Transform(matrix);
            Point result = Point.Truncate(graphicsPath.PathPoints[0]);
            Point result2 = Point.Truncate(graphicsPath.PathPoints[1]);
            graphicsPath.Dispose();
            matrix.Dispose();
            if (handleNumber == 0) return result; else return result2;
        }
        public virtual System.Drawing.RectangleF GetRectangle(System.Drawing.Graphics g)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// Takes Revit document, point and application types; the base version is empty, so a
        /// section has to override it to produce anything here.
        /// </summary>
        public virtual void CreateFamily(Autodesk.Revit.DB.Document doc, double designScale, Autodesk.Revit.DB.XYZ Orin, Autodesk.Revit.UI.UIApplication uiApp)
        {

        }
    }
}
