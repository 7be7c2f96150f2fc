/*
 * Abstract base for design-panel tools: it holds the panel, the view transform fields that
 * subclasses use to map mouse positions, and empty virtual handlers for mouse, drag-and-drop and
 * keyboard events, so a subclass overrides only what it needs. Only OnMouseMove and OnMouseClick
 * are abstract and must be implemented. A distance helper supports drag thresholds in subclasses.
 */
using RenvoRa;
using System;
using Localization;
using System.Drawing;
using System.Windows.Forms;

namespace ToolBase
{
    internal abstract class DesignToolBase
    {
        #region 画板相关属性
        /// <summary>
        /// Fixed at construction; every handler in the subclasses dereferences it without checking
        /// for null.
        /// </summary>
        protected readonly DesignPanel Panel;

        /// <summary>
        /// Public transform fields; Scale 1 and zero offsets make screen and design coordinates
        /// identical until a caller changes them.
        /// </summary>
        public float Scale = 1f;
        public float OffsetX = 0f;//X值的偏移量
        public float OffsetY = 0f;//Y值的偏移量
        #endregion

        public DesignToolBase(DesignPanel panel)
        {
            // A null panel throws ArgumentNullException here rather than failing later in an event
            // handler.
            Panel = panel ?? throw new ArgumentNullException(StringResources.aPt9zw0oHG(966));
        }

        #region 鼠标相关事件

        /// <summary>
        /// 鼠标按下事件处理方法
        /// </summary>
        public virtual void OnMouseDown(MouseEventArgs e)
        {

        }
        /// <summary>
        /// 鼠标移动事件处理抽象方法
        /// </summary>
        public abstract void OnMouseMove(MouseEventArgs e);
        /// <summary>
        /// 鼠标弹起事件处理方法
        /// </summary>
        public virtual void OnMouseUp(MouseEventArgs e)
        {

        }
        /// <summary>
        /// 鼠标单击方法
        /// </summary>
        public abstract void OnMouseClick(MouseEventArgs e);
        /// <summary>
        /// 鼠标双击事件方法
        /// </summary>
        public virtual void OnMouseDoubleClick(MouseEventArgs e)
        {

        }
        /// <summary>
        /// 鼠标滚轮事件方法
        /// </summary>
        public virtual void OnMouseWheel(MouseEventArgs e)
        {

        }
        #endregion

        #region 拖放相关事件
        /// <summary>
        /// 拖入事件方法
        /// </summary>
        public virtual void OnDragEnter(DragEventArgs e, PointF point)
        {

        }
        /// <summary>
        /// 拖动经过事件方法
        /// </summary>
        public virtual void OnDragOver(DragEventArgs e, PointF point)
        {

        }
        /// <summary>
        /// 放下事件方法
        /// </summary>
        public virtual void OnDragDrop(DragEventArgs e, PointF point)
        {

        }
        #endregion

        #region 拖动离开
        /// <summary>
        /// 拖动离开事件方法
        /// </summary>
        public virtual void OnDragLeave(EventArgs e)
        {

        }
        #endregion

        #region 键盘相关事件
        /// <summary>
        /// 按键按下事件处理方法
        /// </summary>
        public virtual void OnKeyDown(KeyEventArgs e)
        {

        }
        /// <summary>
        /// 用户按下一个键动作完成后触发该事件
        /// </summary>
        public virtual void OnKeyPress(KeyPressEventArgs e)
        {

        }
        #endregion

        #region  算法函数

        /// <summary>
        /// 计算两点之间的距离
        /// </summary>
        protected double Distance(PointF first, PointF second)
        {
            // Euclidean distance; for example, (0,0) and (3,4) are 5 apart, which
            // SectionSelectTool compares against its 5-unit drag threshold.
            float X = Math.Abs(first.X - second.X);
            float Y = Math.Abs(first.Y - second.Y);

            return Math.Sqrt(X*X+Y*Y);
        }
        #endregion

    }
}
