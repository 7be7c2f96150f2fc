/*
 * Hosts an interactive design surface as a WinForms user control: a DrawInfoManager holds every
 * section, OnPaint draws them through a zoom-and-offset matrix, and mouse and key input goes to
 * whichever tool object sits in _CurrentDrawer. InitUI must run first; it stores the manager and
 * installs the select tool, and the SwitchTo methods later replace the tool for drawing. Whenever
 * ZoomFactor, CanvasDeltaX or CanvasDeltaY change, the code copies them into the current tool as
 * well, so the tool maps points with the same transform that painting uses. Section edits go
 * through the manager and then through UpdateDataAndSelectedState, which records the current
 * section, raises RefreshToolDeleteEvent and repaints. A two-click pick mode collects two sections
 * or canvas points and reports them through PickEvent, and a context menu offers fit-to-window,
 * zoom reset, copy and paste, and z-order.
 */
using RenvoRa.Section;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenvoRa.Section.AIPathSection;
using RenvoRa.Types;
using Designer.LineTools;
using Designer.TextTools;

namespace RenvoRa
{
    /// <summary>
    /// 设计器主控件
    /// </summary>
    public class DesignPanel : UserControl
    {
        /// <summary>
        /// 当前交互方式
        /// </summary>
        private ToolBase.DesignToolBase _CurrentDrawer = null;

        /// <summary>
        /// 设计器操作对象，用来保存设计区域全部的信息以及各种操作
        /// </summary>
        public DrawInfoManager _DrawInfoOperator = null;

        //自定义事件参数
        /// <summary>
        /// 更新文字内容 触发编辑控件下拉框选中
        /// </summary>
        public event RefreshTool RefreshToolTextEvent;

        /// <summary>
        /// 只有Undo按钮可用 其他全部不可用 触发编辑控件Undo更新
        /// </summary>
        public event RefreshTool RefreshToolUndoEvent;

        /// <summary>
        /// 删除操作 删除对象允许时触发顺序等工具菜单更新
        /// </summary>
        public event RefrshToolDelete RefreshToolDeleteEvent;

        /// <summary>
        /// 避免误触发 设计区域得到焦点触发
        /// </summary>
        public event RefreshTool RefreshToolPointerEvent;

        /// <summary>
        /// 双亲对象数据更新通知
        /// </summary>
        public event BindModifyFunc BindModifyEvent;

        /// <summary>
        /// 当前处于编辑控件的哪个状态（编辑 绘图）
        /// </summary>
        public DesignStatusType DesignStatus { get; set; }

        /// <summary>
        /// 当前绘图工具
        /// </summary>
        public DrawToolType ActiveTool { get; set; }

        /// <summary>
        /// 设计器宽度
        /// </summary>
        public int CtlWidth
        {
            get
            {
                // Returns the control's own pixel width, unaffected by ZoomFactor.
                return this.Width;
            }
        }

        /// <summary>
        /// 设计器高度
        /// </summary>
        public int CtlHeight
        {
            get
            {
                return this.Height;
            }
        }

        /// <summary>
        /// 最后选中区块
        /// </summary>
        public BaseSection LastUpdatedSection { get; set; } = null;

        /// <summary>
        /// 当前坐标
        /// </summary>
        public Point CurrentPoint { get; set; } = new Point(0, 0);

        /// <summary>
        /// 缩放因子
        /// </summary>
        private float _zoomFactor = 1.0f;

        /// <summary>
        /// 缩放因子
        /// </summary>
        public float ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }
            set
            {
                // The setter only stores the value; callers such as OnMouseWheel and ResetZoom
                // push it into _CurrentDrawer and call Invalidate themselves.
                _zoomFactor = value;
            }
        }

        /// <summary>
        /// 画布偏移X坐标
        /// </summary>
        private float _canvasDeltaX = 0.0f;

        /// <summary>
        /// 画布偏移X坐标
        /// </summary>
        public float CanvasDeltaX
        {
            get
            {
                return _canvasDeltaX;
            }
            set
            {
                // Like ZoomFactor, this only stores the value; nothing repaints until a caller
                // invalidates.
                _canvasDeltaX = value;
            }
        }

        /// <summary>
        /// 画布偏移Y坐标
        /// </summary>
        private float _CanvasDeltaY = 0.0f;

        /// <summary>
        /// 画布偏移Y坐标
        /// </summary>
        public float CanvasDeltaY
        {
            get
            {
                return _CanvasDeltaY;
            }
            set
            {
                _CanvasDeltaY = value;
            }
        }

        /// <summary>
        /// 复制的区块
        /// </summary>
        private BaseSection _CopyingSection;

        /// <summary>
        /// 鼠标相对于左上角（控件范围）偏移
        /// </summary>
        public float MouseOffsetX { get; set; } = 0;

        /// <summary>
        /// 鼠标相对于左上角（控件范围）偏移
        /// </summary>
        public float MouseOffsetY { get; set; } = 0;

        /// <summary>
        /// 设计区域x偏移
        /// </summary>
        public int DesignAreaOffsetX { get; set; } = 0;

        /// <summary>
        /// 设计区域y偏移
        /// </summary>
        public int DesignAreaOffsetY { get; set; } = 0;

        /// <summary>
        /// 是否禁止编辑
        /// </summary>
        public bool CanNotEdit { get; set; } = false;

        /// <summary>
        /// 是否处于拾取状态
        /// </summary>
        public bool isPick;

        /// <summary>
        /// 拾取的第一个区块
        /// </summary>
        private AIPathBaseSection bindAPSSection;

        /// <summary>
        /// 拾取的第二个区块
        /// </summary>
        private AIPathBaseSection bindEPSection;

        /// <summary>
        /// 拾取的第一个点
        /// </summary>
        private PointF lstAPS;

        /// <summary>
        /// 拾取的第二个点
        /// </summary>
        private PointF lstEPS;

        /// <summary>
        /// 拾取步骤
        /// </summary>
        private int intPICKStep;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DesignPanel()
        {
            // Builds the context menu and its items, which OnSectionContextMenu relies on, and
            // sets double buffering to reduce flicker when repainting.
            InitializeComponent();

            // Starts unzoomed and with no pick in progress; _DrawInfoOperator stays null until
            // InitUI, which is why painting, paste and the panel moves check it.
            ZoomFactor = 1f;
            CanvasDeltaX = 0;
            CanvasDeltaY = 0;
            isPick = false;
            bindAPSSection = null;
            bindEPSection = null;
            lstAPS = new PointF();
            lstEPS = new PointF();
            // intPICKStep 0 means the next pick click fills the first section or point slot, and 1
            // means the next click fills the second slot.
            intPICKStep = 0;
        }

        /// <summary>
        /// 设计器一些参数初始赋值
        /// </summary>
        /// <param name="drawInfo"></param>
        public void InitUI(DrawInfoManager drawInfo)
        {
            try
            {
                // A null manager is rejected at once, so the rest of the control never holds a
                // null operator after a successful InitUI.
                if (null == drawInfo)
                {
                    throw new ArgumentNullException("参数drawInfo");
                }
                // The copy buffer is cleared with each new manager, so a paste cannot bring in a
                // section copied from a previous drawing.
                _DrawInfoOperator = drawInfo;
                _CopyingSection = null;

                //初始化交互方式
                _CurrentDrawer = null;

                // Ends with the select tool installed, RefreshToolPointerEvent raised and the
                // control focused.
                SwitchToEditMode();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 开始编辑（交互方式为 编辑）
        /// </summary>
        public void SwitchToEditMode()
        {
            //设置当前为编辑状态
            DesignStatus = DesignStatusType.Edit;

            if (DesignStatusType.Edit != DesignStatus)
            {
                return;
            }

            // The select tool starts with no section and gets the current zoom and offset, so hit
            // positions it works out match what OnPaint draws.
            _CurrentDrawer = new SectionTools.SectionSelectTool(this, null);
            _CurrentDrawer.Scale = ZoomFactor;
            _CurrentDrawer.OffsetX = CanvasDeltaX;
            _CurrentDrawer.OffsetY = CanvasDeltaY;

            //绘图工具还原为缺省指针
            RefreshToolPointerEvent?.Invoke();

            //解决 Remove函数 闪烁重新绘制问题
            this.Invalidate();

            //聚焦
            this.Focus();

        }

        /// <summary>
        /// 开始绘图（自动化使用图片加文字组合方式）
        /// </summary>
        public void SwitchToDrawingMode(List<BaseSection> sections)
        {
            // A null or empty list leaves both the status and the current tool unchanged.
            if (sections == null || sections.Count <= 0)
            {
                return;
            }

            // These defaults mean a list holding only an image or only text still gives the
            // combined tool both parts; when a type appears more than once, the last item of that
            // type is used.
            BaseSection carringSection = new ImgSection();
            BaseSection modifingSection = new Section.TextSection("");

            foreach (BaseSection item in sections)
            {
                if (item.CurrentType == SectionType.Image)
                {
                    carringSection = item as ImgSection;
                }
                else if (item.CurrentType == SectionType.Text)
                {
                    modifingSection = item as Section.TextSection;
                }
                else
                {
                    // Any other section type aborts before DesignStatus changes, so a list that
                    // also holds a line or an arrow keeps the current mode and tool.
                    return;
                }
            }

            //设置当前为绘图状态
            DesignStatus = DesignStatusType.Insert;

            // One tool gets both the image part and the text part and is synchronised with the
            // current zoom and offset like every other tool.
            _CurrentDrawer = new ImageTextTools.ImageTextTool(this, carringSection, modifingSection);
            _CurrentDrawer.Scale = ZoomFactor;
            _CurrentDrawer.OffsetX = CanvasDeltaX;
            _CurrentDrawer.OffsetY = CanvasDeltaY;

            //聚焦
            this.Focus();
        }

        /// <summary>
        /// 开始绘图（交互方式为 绘图）
        /// </summary>
        public void SwitchToDrawingMode(BaseSection section)
        {
            // A null section leaves the status and the current tool as they were.
            if (section == null)
                return;

            //设置当前为绘图状态
            DesignStatus = DesignStatusType.Insert;

            if (DesignStatusType.Insert != DesignStatus)
            {
                return;
            }

            // The switch picks a tool by section type; an unlisted type falls back to the select
            // tool even though DesignStatus has already become Insert.
            _CurrentDrawer = null;

            //指定鼠标 交互模式
            switch (section.CurrentType)
            {
                case SectionType.Image:
                    _CurrentDrawer = new ImageTextTools.ImageTextTool(this, section);
                    break;
                case SectionType.Line:
                    _CurrentDrawer = new LineTool(this, section);
                    break;
                case SectionType.Text:
                    _CurrentDrawer = new TextTool(this, section);
                    break;
                case SectionType.Arrow:
                    _CurrentDrawer = new LineDrawingTools.LineDrawTool(this, section);
                    break;
                default:
                    _CurrentDrawer = new SectionTools.SectionSelectTool(this, null);
                    break;
            }
            // Every branch above sets a tool, so these assignments always have a target.
            _CurrentDrawer.Scale = ZoomFactor;
            _CurrentDrawer.OffsetX = CanvasDeltaX;
            _CurrentDrawer.OffsetY = CanvasDeltaY;

            //聚焦
            this.Focus();
        }

        /// <summary>
        /// 删除区块
        /// </summary>
        /// <param name="targetSection"></param>
        /// <param name="confirmRequired"></param>
        /// <returns></returns>
        public void DeleteCurrentSection(BaseSection targetSection, bool confirmRequired)
        {
            try
            {
                // After the manager deletes the section, selection is cleared by passing null,
                // which makes RefreshToolDeleteEvent report false and repaints.
                _DrawInfoOperator.Delete(targetSection);
                UpdateDataAndSelectedState(null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 旋转区块
        /// </summary>
        /// <param name="targetSection"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
        public void RotateCurrentSection(BaseSection targetSection, int rotate)
        {
            // The rotated section stays selected, so the delete-menu state is refreshed from its
            // IsFixed flag.
            _DrawInfoOperator.RotateSection(targetSection, rotate);
            UpdateDataAndSelectedState(targetSection);
        }

        /// <summary>
        /// 缩放区块
        /// </summary>
        /// <param name="targetSection"></param>
        /// <param name="scaleWidth"></param>
        /// <param name="scaleHeight"></param>
        /// <returns></returns>
        public void ScalingCurrentSection(BaseSection targetSection, int scaleWidth, int scaleHeight)
        {
            // The scaled section stays selected and the surface is repainted.
            _DrawInfoOperator.ScalingSection(targetSection, scaleWidth, scaleHeight);
            UpdateDataAndSelectedState(targetSection);
        }

        /// <summary>
        /// 更新数据和选择状态
        /// </summary>
        /// <param name="section">更新区块</param>
        private void UpdateDataAndSelectedState(BaseSection section)
        {
            //记录当前选中的区块
            _DrawInfoOperator.CurrentSection = section;

            //通知设计区域区块已选择
            if (null != section)
            {
                //控制菜单使用权限
                RefreshToolDeleteEvent?.Invoke(!section.IsFixed);
            }
            else
            {
                //通知外部未选中区块
                RefreshToolDeleteEvent?.Invoke(false);
            }

            //刷新设计区域
            this.Invalidate();
        }

        /// <summary>
        /// 插入区块
        /// </summary>
        /// <param name="section"></param>
        /// <param name="insertPoint"></param>
        public void InsertSection(BaseSection section, PointF insertPoint)
        {
            // With no manager the insert does nothing at all, including no selection change or
            // repaint.
            if (_DrawInfoOperator != null)
            {
                _DrawInfoOperator.InsertSection(section, insertPoint);

                //通知设计区域区块已选择
                UpdateDataAndSelectedState(section);
            }
        }

        /// <summary>
        /// 插入区块
        /// </summary>
        /// <param name="section"></param>
        public void InsertSection(BaseSection section)
        {
            if (_DrawInfoOperator != null)
            {
                // Uses the section's own Location as the insert point instead of a caller-supplied
                // one.
                _DrawInfoOperator.InsertSection(section, section.Location);

                //通知设计区域区块已选择
                UpdateDataAndSelectedState(section);
            }
        }

        /// <summary>
        /// 更新区块
        /// </summary>
        /// <param name="section"></param>
        public void ModifySection(BaseSection section)
        {
            //通知设计区域区块已选择
            UpdateDataAndSelectedState(section);
        }

        /// <summary>
        /// 移动区块
        /// </summary>
        /// <param name="section"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public void MoveSection(BaseSection section, int deltaX, int deltaY)
        {
            // Moves only this section through the manager and keeps it selected; MovePanel is the
            // variant that shifts every section.
            _DrawInfoOperator.MoveSection(section, deltaX, deltaY, "", false);
            UpdateDataAndSelectedState(section);
        }

        /// <summary>
        /// 移动所有区块
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public void MovePanel(int deltaX, int deltaY)
        {
            // Without a manager there is nothing to move.
            if (_DrawInfoOperator == null)
            {
                return;
            }

            // Applies the same delta to every section without repainting; MoveEndPanel must follow
            // to call EndMove on each, as ResetZoom does.
            foreach (BaseSection item in _DrawInfoOperator.AllSections)
            {
                item.Move(deltaX, deltaY);
            }
        }

        /// <summary>
        /// 修正位置（Move-》EndMove）互斥
        /// </summary>
        public void MoveEndPanel()
        {
            if (_DrawInfoOperator == null)
            {
                return;
            }

            // EndMove runs on every section, after the matching MovePanel call.
            foreach (BaseSection item in _DrawInfoOperator.AllSections)
            {
                item.EndMove();
            }
        }

        /// <summary>
        /// 区块被选择之后的动作
        /// </summary>
        /// <param name="section"></param>
        public void OnSectionSelected(BaseSection section)
        {
            //通知设计区域区块已选择
            UpdateDataAndSelectedState(section);

            // Selection state is updated for any section, but only AI path sections raise
            // SectionSelectEvent, passing their Id.
            if (section is AIPathBaseSection)
            {
                SectionSelectEvent?.Invoke((section as AIPathBaseSection).Id);
            }
        }

        /// <summary>
        /// 删除区块
        /// </summary>
        /// <param name="sectionGuid"></param>
        public void DeleteSectionByGuid(string sectionGuid)
        {
            // Finds the first AI path section with this Id and deletes only that one; no selection
            // change or repaint happens here.
            foreach (BaseSection item in _DrawInfoOperator.AllSections)
            {
                if (item is AIPathBaseSection && (item as AIPathBaseSection).Id == sectionGuid)
                {
                    _DrawInfoOperator.Delete(item);
                    break;
                }
            }
        }

        /// <summary>
        /// 区块被选择之后的动作
        /// </summary>
        /// <param name="sectionGuid"></param>
        public void OnSectionSelectedByGuid(string sectionGuid)
        {
            // Selects the first AI path section with this Id; unlike OnSectionSelected it raises
            // no SectionSelectEvent, so a selection made from outside is not reported back out.
            foreach (BaseSection item in _DrawInfoOperator.AllSections)
            {
                if (item is AIPathBaseSection && (item as AIPathBaseSection).Id == sectionGuid)
                {
                    UpdateDataAndSelectedState(item);
                    break;
                }
            }
        }

        /// <summary>
        /// 查找点击命中区块 或 null
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public BaseSection HitClickChecked(PointF location)
        {
            // Creates a Graphics with a zoom-and-offset transform and hands it to the manager for
            // hit-testing; callers in this class pass a location already converted by
            // ToCanvasPoint.
            Graphics g = this.CreateGraphics();
            Matrix transform = new Matrix();
            transform.Scale(ZoomFactor, ZoomFactor, MatrixOrder.Append);
            transform.Translate(CanvasDeltaX, CanvasDeltaY);

            g.Transform = transform;

            PointF[] mousePoints = new PointF[] { location };
            transform.TransformPoints(mousePoints);//转换鼠标点击点到实际坐标系

            // Returns the section the manager reports at this location, or null when none is hit.
            return _DrawInfoOperator.HitClickChecked(location, g);
        }

        /// <summary>
        /// 获取线上的端点
        /// </summary>
        /// <param name="section"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public PointF GetEndpointInLine(BaseSection section, PointF location)
        {
            // The manager finds the end point of the line section nearest to this location.
            return _DrawInfoOperator.GetEndpointInLine(section, location);
        }

        /// <summary>
        /// 更改线端点坐标
        /// </summary>
        /// <param name="section"></param>
        /// <param name="point"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public void MoveEndPtInSection(BaseSection section, PointF point, int deltaX, int deltaY)
        {
            // The manager moves the given end point of the section by the delta; no repaint
            // happens here.
            _DrawInfoOperator.MoveEndPtInSection(section, point, deltaX, deltaY);
        }

        /// <summary>
        /// 区块的右键菜单
        /// </summary>
        /// <param name="section"></param>
        /// <param name="location"></param>
        public void OnSectionContextMenu(BaseSection section, Point location)
        {
            //三种情况（线 文字  背景图）都在判定，不在区块区域
            //--Checked//Enabled 默认不能修改 不能删除 不能修改位置等
            tsmiDelete.Enabled = false;
            tsmiScaleItem.Enabled = false;
            tsmiRotate.Enabled = false;
            tsmiMoveUpLayer.Enabled = false;
            tsmiCopy.Enabled = false;
            // Paste is enabled whenever something has been copied, even when the right click hit
            // no section.
            tsmiPaste.Enabled = (_CopyingSection == null ? false : true);
            tsmiBind.Enabled = false;

            //询问区块当前处于什么状态
            if (null != section)
            {
                // Delete depends on the manager's IsFixed check, and scale and rotate depend on
                // the section's own support flags; the remaining items are enabled for any hit
                // section.
                tsmiDelete.Enabled = !_DrawInfoOperator.IsFixed(section);
                tsmiScaleItem.Enabled = section.SupportScale;
                tsmiRotate.Enabled = section.SupportRotate;
                tsmiMoveUpLayer.Enabled = true;
                tsmiFlipVer.Enabled = true;
                tsmiFlipHor.Enabled = true;
                tsmiMoveUpLayer2.Enabled = true;
                tsmiMoveDownLayer.Enabled = true;
                tsmiCopy.Enabled = true;
                tsmiBind.Enabled = true;
            }

            // i18NMenuStrip has an empty body, so the item texts shown are the ones set in
            // InitializeComponent.
            i18NMenuStrip(cmsContextMenu.Items);

            //调出主菜单
            cmsContextMenu.Show(this, location);
        }

        private void i18NMenuStrip(ToolStripItemCollection itemlist)
        {
        }

        /// <summary>
        /// OnMouseMove 转交OnMouseMove
        /// 有任何鼠标或者按键事件发生异常退出点线绘图事件的情况
        /// 造成了闪烁（drawingPoints数组初始化导致drawingPoints.Length为0）
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The base call runs first so MouseMove subscribers see the event; CanNotEdit keeps
            // the tool from receiving any input.
            base.OnMouseMove(e);

            if (!CanNotEdit)
            {
                _CurrentDrawer?.OnMouseMove(e);
            }
        }

        /// <summary>
        /// 区域/监控事件
        /// </summary>
        public event PickHandler PickEvent;

        /// <summary>
        /// 区块选择
        /// </summary>
        public event SectionSelectHandler SectionSelectEvent;

        /// <summary>
        /// OnMouseDown 转交OnMouseDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            //监控双击事件取消MouseDown保证弹出界面上下位置正确
            if (!CanNotEdit && e.Clicks == 1)
            {
                // Clicks == 1 keeps the second press of a double click away from the tool, so it
                // sees only the first press.
                _CurrentDrawer?.OnMouseDown(e);
            }
        }

        /// <summary>
        /// OnMouseUp 转交OnMouseUp
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Only single left-button releases are handled here; with CanNotEdit nothing reaches
            // the tool.
            if (!CanNotEdit && e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                if (_CurrentDrawer != null)
                {
                    // The click is converted from control pixels to canvas coordinates before
                    // hit-testing, so zoom and pan do not shift which section is found.
                    PointF clickLocation = ToCanvasPoint(e.Location);
                    BaseSection apsSection = HitClickChecked(clickLocation);
                    // Example: first click on AI path section A stores it as bindAPSSection and
                    // moves intPICKStep to 1 with a cross cursor; a second click on empty canvas
                    // at (50,60) stores lstEPS, then PickEvent receives (A, null, empty point,
                    // (50,60)) and pick mode ends.
                    if (e.Button == MouseButtons.Left && isPick)
                    {
                        if (apsSection != null)
                        {
                            // A hit on a section that is not an AI path section fills neither
                            // slot, yet the step below still advances.
                            if (intPICKStep == 0 && apsSection is AIPathBaseSection)
                            {
                                bindAPSSection = (apsSection as AIPathBaseSection);
                            }
                            else if (intPICKStep == 1 && apsSection is AIPathBaseSection)
                            {
                                bindEPSection = (apsSection as AIPathBaseSection);
                            }
                        }
                        else
                        {
                            if (intPICKStep == 0)
                            {
                                lstAPS = clickLocation;
                            }
                            else if (intPICKStep == 1)
                            {
                                lstEPS = clickLocation;
                            }
                        }

                        // The first click only advances the step; the second click reports the
                        // pair and resets.
                        if (intPICKStep < 1)
                        {
                            intPICKStep++;
                            Cursor = Cursors.Cross;
                        }
                        else
                        {
                            if (PickEvent != null)
                            {
                                PickEvent(bindAPSSection, bindEPSection, lstAPS, lstEPS);
                                //监控操作
                            }
                            // All pick state is reset even when no handler is attached, so the
                            // next pick starts from step 0.
                            bindAPSSection = null;
                            bindEPSection = null;
                            lstAPS = new PointF();
                            lstEPS = new PointF();
                            intPICKStep = 0;
                            Cursor = Cursors.Default;
                            isPick = false;
                        }
                    }

                    // The tool still receives the mouse-up after pick handling, also while
                    // picking.
                    _CurrentDrawer.OnMouseUp(e);
                }
            }
        }

        /// <summary>
        /// OnMouseClick 转交OnMouseClick
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (!CanNotEdit && e.Clicks == 1)
            {
                // Single clicks only, so a double click does not reach the tool's click handler
                // twice.
                _CurrentDrawer?.OnMouseClick(e);
            }
        }

        /// <summary>
        /// OnMouseDoubleClick 转交OnMouseDoubleClick
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // Only a left-button double click with Clicks == 2 is handled.
            if (!CanNotEdit && e.Button == MouseButtons.Left && e.Clicks == 2)
            {
                if (_CurrentDrawer != null)
                {
                    PointF clickLocation = ToCanvasPoint(e.Location);
                    BaseSection section = HitClickChecked(clickLocation);
                    // Double clicking text installs a TextTool for that section, so the
                    // OnMouseDoubleClick call below goes to the new text tool rather than the one
                    // that was current.
                    if (e.Button == MouseButtons.Left && section != null && section.CurrentType == SectionType.Text)
                    {
                        SwitchToDrawingMode(section);

                        //通知编辑控件 更新文字内容
                        RefreshToolTextEvent?.Invoke();
                    }

                    _CurrentDrawer.OnMouseDoubleClick(e);
                }
            }
        }

        /// <summary>
        /// OnMouseWheel
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            //定位图锚点
            Point controlLocation = e.Location;

            // Wheel zoom needs a tool, because the new zoom and offset are pushed into it.
            if (_CurrentDrawer != null)
            {
                // Any wheel movement changes zoom by exactly 0.1 regardless of Delta's size;
                // AdjustZoom keeps the result between 0.1 and 3.
                if (e.Delta != 0)
                {
                    if (e.Delta > 0)
                    {
                        AdjustZoom(0.1f);
                    }
                    else
                    {
                        AdjustZoom(-0.1f);
                    }
                }

                // Zoom below 1 snaps back to 1 and returns without updating offsets, tool or
                // display; for example at 1.0 a scroll down gives 0.9, which is reset to 1.0 and
                // leaves the offsets unchanged.
                if (ZoomFactor < 1f)
                {
                    ZoomFactor = 1f;
                }
                else
                {
                    // With screen = canvas × zoom + delta, this pins the canvas point whose
                    // coordinates equal the cursor position: cursor x 200 at zoom 1.5 gives delta
                    // −100, and 200 × 1.5 − 100 = 200.
                    CanvasDeltaX = controlLocation.X - controlLocation.X * ZoomFactor;
                    CanvasDeltaY = controlLocation.Y - controlLocation.Y * ZoomFactor;

                    _CurrentDrawer.Scale = ZoomFactor;
                    _CurrentDrawer.OffsetX = CanvasDeltaX;
                    _CurrentDrawer.OffsetY = CanvasDeltaY;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Applies the same step zoom and cursor anchoring as OnMouseWheel, driven by a
        /// caller-supplied delta sign and control location.
        /// </summary>
        public void OnScaling(double delta, Point curLocation)
        {
            if (_CurrentDrawer != null)
            {
                if (delta != 0)
                {
                    if (delta > 0)
                    {
                        AdjustZoom(0.1f);
                    }
                    else
                    {
                        AdjustZoom(-0.1f);
                    }
                }

                // As with the wheel, a zoom below 1 is reset to 1 and the offsets and tool are
                // left alone.
                if (ZoomFactor < 1f)
                {
                    ZoomFactor = 1f;
                }
                else
                {
                    CanvasDeltaX = curLocation.X - curLocation.X * ZoomFactor;
                    CanvasDeltaY = curLocation.Y - curLocation.Y * ZoomFactor;

                    _CurrentDrawer.Scale = ZoomFactor;
                    _CurrentDrawer.OffsetX = CanvasDeltaX;
                    _CurrentDrawer.OffsetY = CanvasDeltaY;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Converts a control point to canvas coordinates by inverting the paint transform.
        /// </summary>
        private PointF ToCanvasPoint(PointF point)
        {
            PointF[] location = new PointF[] { point };
            try
            {
                Matrix matrix = new Matrix();
                // Translating by delta / zoom and then scaling gives p × zoom + delta; at zoom 2
                // and delta (−100,−50), screen (300,150) inverts to canvas (200,100).
                matrix.Translate(CanvasDeltaX / ZoomFactor, CanvasDeltaY / ZoomFactor);
                matrix.Scale(ZoomFactor, ZoomFactor, MatrixOrder.Append);
                // Invert needs a nonzero ZoomFactor; AdjustZoom keeps it at 0.1 or more, but the
                // public setter does not limit it.
                matrix.Invert();
                matrix.TransformPoints(location);//转换鼠标点击点到实际坐标系
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return location[0];
        }

        /// <summary>
        /// Divides a point by dw; for example (800,600) with dw 0.975 gives about (820.5,615.4),
        /// which is how fitSectionsToWindow measures the visible canvas size at a given scale.
        /// </summary>
        private PointF UnscalePoint(PointF p, float dw)
        {
            PointF[] location = new PointF[] { p };
            try
            {
                Matrix matrix = new Matrix();
                matrix.Scale(dw, dw, MatrixOrder.Append);
                matrix.Invert();
                matrix.TransformPoints(location);//转换鼠标点击点到实际坐标系
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return location[0];
        }

        /// <summary>
        /// 调整比例
        /// </summary>
        /// <param name="amount"></param>
        protected void AdjustZoom(float amount)
        {
            //调整比例
            ZoomFactor += amount;

            //比例校正，边界
            if (ZoomFactor < 0.1f)
            {
                ZoomFactor = 0.1f;
            }
            // Repeated 0.1 steps are capped here, so twenty scrolls up from 1.0 stop at 3.
            if (ZoomFactor > 3f)
            {
                ZoomFactor = 3f;
            }
        }

        /// <summary>
        /// 重置比例
        /// </summary>
        protected void ResetZoom()
        {
            //重置比例
            ZoomFactor = 1f;
            // Resets zoom and pan, then negates the design-area offset so MovePanel shifts every
            // section back by it; for example an offset of 40 moves all sections by −40 before the
            // offset is set to 0.
            CanvasDeltaX = 0f;
            CanvasDeltaY = 0f;
            DesignAreaOffsetX = -DesignAreaOffsetX;
            DesignAreaOffsetY = -DesignAreaOffsetY;

            if (_CurrentDrawer != null)
            {
                _CurrentDrawer.Scale = ZoomFactor;
                _CurrentDrawer.OffsetX = CanvasDeltaX;
                _CurrentDrawer.OffsetY = CanvasDeltaY;
            }

            // MovePanel and MoveEndPanel run as a pair so each section finishes its move.
            MovePanel(DesignAreaOffsetX, DesignAreaOffsetY);
            MoveEndPanel();
            DesignAreaOffsetX = 0;
            DesignAreaOffsetY = 0;

            this.Invalidate();
        }

        /// <summary>
        /// OnKeyDown 转交OnKeyDown  Delete键删除区块
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (!CanNotEdit)
            {
                // All key handling, including any Delete key behaviour, is left to the current
                // tool.
                _CurrentDrawer?.OnKeyDown(e);
            }
        }

        /// <summary>
        /// OnKeyPress 转交OnKeyPress  Delete键删除区块
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (!CanNotEdit)
            {
                // Character input goes only to the current tool, and not while editing is blocked.
                _CurrentDrawer?.OnKeyPress(e);
            }
        }

        /// <summary>
        /// OnSizeChanged 重新绘图
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Refresh repaints at once, unlike the Invalidate calls elsewhere, which only queue a
            // repaint.
            this.Refresh();
        }

        /// <summary>
        /// 绘图事件集中处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);

                // With no manager or no sections, only the base background is painted.
                if (_DrawInfoOperator == null || _DrawInfoOperator.AllSections.Count <= 0)
                {
                    return;
                }
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (_DrawInfoOperator != null)
                {
                    // Scale and then translate, both appended, give screen = canvas × zoom +
                    // delta, which ToCanvasPoint inverts for mouse input.
                    Matrix transform = new Matrix();
                    transform.Scale(ZoomFactor, ZoomFactor, MatrixOrder.Append);
                    transform.Translate(CanvasDeltaX, CanvasDeltaY, MatrixOrder.Append);
                    g.Transform = transform;
                    _DrawInfoOperator.Draw(g);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 工具菜单 删除当前所选中的区块
        /// 删除当前区块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Menu actions act on the manager's current selection, not on whatever lies under
                // the right click.
                BaseSection targetSection = _DrawInfoOperator.CurrentSection;
                if (targetSection == null)
                {
                    return;
                }

                //删除区块
                DeleteCurrentSection(targetSection, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void tsmiScale_Click(object sender, EventArgs e)
        {
            try
            {
                // This menu item only shows a message box; scaling through code goes through the
                // public tsmiScale.
                MessageBox.Show("敬请期待@w!!");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Scales the current selection through ScalingCurrentSection with both arguments fixed at
        /// 100, and does nothing when nothing is selected.
        /// </summary>
        public void tsmiScale()
        {
            try
            {
                BaseSection targetSection = _DrawInfoOperator.CurrentSection;
                if (targetSection == null)
                    return;

                ScalingCurrentSection(targetSection, 100, 100);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void tsmiRotate_Click(object sender, EventArgs e)
        {
            try
            {
                // The Rotate menu item only shows a message box.
                MessageBox.Show("敬请期待");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void tsmiCopyingSection_Click(object sender, EventArgs e)
        {
            try
            {
                BaseSection targetSection = _DrawInfoOperator.CurrentSection;
                if (targetSection == null)
                {
                    return;
                }

                // The buffer holds the Clone result instead of the selected section itself; a null
                // clone keeps any earlier copy.
                BaseSection copyingSection = targetSection.Clone();
                if (copyingSection == null)
                {
                    return;
                }

                //记录复制的区块
                _CopyingSection = copyingSection;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void tsmiPaste_Click(object sender, EventArgs e)
        {
            try
            {
                if (_CopyingSection == null || _DrawInfoOperator == null)
                {
                    return;
                }

                //解决Copy选中区块时只复制区块在平铺其他样式
                BaseSection pastingSection = _CopyingSection.Clone((PointF)CurrentPoint);
                // Each paste clones the buffer again at the public CurrentPoint, so repeated
                // pastes add separate sections.
                if (pastingSection == null)
                {
                    return;
                }

                // The clone is added with the manager's Add rather than InsertSection, then
                // selected and repainted.
                _DrawInfoOperator.Add(pastingSection);
                UpdateDataAndSelectedState(pastingSection);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 工具菜单 默认比例 重置比例
        /// 重置比例
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiDefaultSize_Click(object sender, EventArgs e)
        {
            //比例置1
            ResetZoom();
        }

        /// <summary>
        /// 工具菜单 ZOrder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiMoveUpLayer_Click(object sender, EventArgs e)
        {
            // Reordering needs a manager and a current selection.
            if (_DrawInfoOperator == null)
            {
                return;
            }

            BaseSection targetSection = _DrawInfoOperator.CurrentSection;
            if (targetSection == null)
            {
                return;
            }

            //移动区块到最底层
            _DrawInfoOperator.AllSections.Remove(targetSection);
            // Removing and re-adding moves the section to the end of AllSections; this handler is
            // wired to the SendToBack item.
            _DrawInfoOperator.AllSections.Add(targetSection);

            UpdateDataAndSelectedState(targetSection);
        }

        /// <summary>
        /// 工具菜单 Bind
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiBind_Click(object sender, EventArgs e)
        {
            //通知双亲对象数据更新
            if (BindModifyEvent != null)
            {
                // Repaints only when a handler is attached, after the parent has been told to
                // update its data.
                BindModifyEvent();
                this.Invalidate();
            }
        }

        /// <summary>
        /// 工具菜单 Refresh
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                if (_DrawInfoOperator == null)
                {
                    return;
                }

                //获取所有区块二维坐标最大最小值
                float minPtX, minPtY;
                // Gets the bounding rectangle of all sections in canvas coordinates.
                RectangleF rectOrig = getRectangleF(_DrawInfoOperator.AllSections, out minPtX, out minPtY);

                //获取缩放比例过程中刷新位置调整情况
                float scaleFactor = 1; //缺省比例100%
                // Starting at 1, each recursion lowers the scale by 0.025 until the visible canvas
                // holds the box; client 800×600 and a box 900×400 at (100,50) stop at 0.875, where
                // 800 / 0.875 ≈ 914 is at least 900.
                RectangleF theSectionsFit = fitSectionsToWindow(this.ClientRectangle, rectOrig, ref scaleFactor);

                //计算界面中心点
                PointF controlCenter = new PointF(theSectionsFit.Width / 2, theSectionsFit.Height / 2);

                //计算区块中心点
                PointF sectionsCenter = new PointF(rectOrig.Location.X + rectOrig.Width / 2,
                                                   rectOrig.Location.Y + rectOrig.Height / 2);

                //比例校正，边界
                if (scaleFactor < 0.1f)
                {
                    ZoomFactor = 0.1f;
                }
                if (scaleFactor > 3f)
                {
                    ZoomFactor = 3f;
                }

                //调整比例
                ZoomFactor = scaleFactor;
                // Puts the box centre at the control centre: in the example the centre (550,250)
                // and fit centre (457.1,342.9) give a delta of about (−81.3,81.3), and 550 × 0.875
                // − 81.3 ≈ 400.
                CanvasDeltaX = -(sectionsCenter.X - controlCenter.X) * scaleFactor;
                CanvasDeltaY = -(sectionsCenter.Y - controlCenter.Y) * scaleFactor;

                // The tool gets the new transform so its hit positions match the fitted view.
                if (_CurrentDrawer != null)
                {
                    _CurrentDrawer.Scale = ZoomFactor;
                    _CurrentDrawer.OffsetX = CanvasDeltaX;
                    _CurrentDrawer.OffsetY = CanvasDeltaY;
                }
                this.Invalidate();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the canvas rectangle visible at the reduced scale, or Empty when either
        /// rectangle is empty; in that case the scale stays at its starting value.
        /// </summary>
        private RectangleF fitSectionsToWindow(RectangleF outerRect, RectangleF innerRect, ref float scale)
        {
            if (outerRect.IsEmpty || innerRect.IsEmpty)
            {
                return RectangleF.Empty;
            }

            //缩小比率 每次循环缩小2.5%
            scale -= 0.025f;

            //Point 二维坐标转换
            PointF p1 = outerRect.Location;
            PointF p3 = new PointF(outerRect.Right, outerRect.Bottom);

            // Both corners of the client area are divided by the trial scale, so a smaller scale
            // shows a larger canvas area.
            PointF p1tran = UnscalePoint(p1, scale);
            PointF p3tran = UnscalePoint(p3, scale);

            float dX_ = System.Math.Abs(p3tran.X - p1tran.X);
            float dY_ = System.Math.Abs(p3tran.Y - p1tran.Y);

            // A zero-sized result ends the search with Empty.
            if (dX_ == 0 || dY_ == 0)
            {
                return RectangleF.Empty;
            }

            RectangleF theSectionsFit = new RectangleF(p1tran.X, p1tran.Y, dX_, dY_);

            // Recursion depth equals the number of 0.025 steps needed, so even a box that already
            // fits at 1 ends with scale 0.975.
            if (dX_ < innerRect.Width || dY_ < innerRect.Height)
            {
                return fitSectionsToWindow(outerRect, innerRect, ref scale);
            }
            else
            {
                return theSectionsFit;
            }
        }

        /// <summary>
        /// Builds the union of all section rectangles, seeding the bounds with the first section's
        /// rectangle and then widening them with each section in turn.
        /// </summary>
        private RectangleF getRectangleF(List<BaseSection> sections, out float offsetX, out float offsetY)
        {
            offsetX = 0;
            offsetY = 0;
            RectangleF rect = RectangleF.Empty;

            if (sections == null || sections.Count <= 0)
            {
                return rect;
            }

            float nX = 0, nY = 0;
            // A Graphics from the control is needed because sections measure their rectangles with
            // it.
            Graphics g = this.CreateGraphics();

            var p = RectangleF.Empty;
            p = sections[0].GetRectangle(g);

            //单个区块必须初始赋值
            //x1,y1矩形最小
            //x2,y2矩形最大
            float x1 = p.X;
            float y1 = p.Y;
            float x2 = x1 + p.Width;
            float y2 = y1 + p.Height;
            //如果存在第二个区块
            foreach (var item in sections)
            {
                p = item.GetRectangle(g);

                if (p != System.Drawing.RectangleF.Empty)
                {
                    nX = p.X + p.Width;
                    nY = p.Y + p.Height;
                }

                //Sample插件根据输入参数自动生成的区块第二点比第一点位置小
                x1 = p.X > x1 ? x1 : p.X;
                y1 = p.Y > y1 ? y1 : p.Y;

                x2 = nX > x2 ? nX : x2;
                y2 = nY > y2 ? nY : y2;
            }

            //初始化
            float ctrCordX = 0;
            float ctrCordY = 0;

            //区块无效 返回Empty
            if (x1 == x2 || y1 == y2)
            {
                // A box with no width or no height is reported as Empty, so the fit step treats it
                // as having no sections.
                return rect;
            }

            //有效区块矩阵包络
            rect.X = x1;
            rect.Y = y1;
            rect.Width = x2 - x1;
            rect.Height = y2 - y1;

            //所有区块二维坐标矩阵中心
            ctrCordX = (x1 + x2) / 2;
            ctrCordY = (y1 + y2) / 2;

            float ctlCentX = this.ClientRectangle.Width / 2;
            float ctlCentY = this.ClientRectangle.Height / 2;

            // The centring offsets are filled only when the box is larger than the client area in
            // both directions; for example a 2000×1000 box centred at (1000,500) in an 800×600
            // client gives (−600,−200).
            if (rect.Width > this.ClientRectangle.Width && rect.Height > this.ClientRectangle.Height)
            {
                offsetX = ctlCentX - ctrCordX;
                offsetY = ctlCentY - ctrCordY;
            }

            return rect;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The container disposes the context menu it owns.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器加载
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cmsContextMenu = new ContextMenuStrip(this.components);
            this.tsmiRefresh = new ToolStripMenuItem();
            this.tsmiDefaultSize = new ToolStripMenuItem();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.tsmiBind = new ToolStripMenuItem();
            this.tsmiDelete = new ToolStripMenuItem();
            this.tsmiScaleItem = new ToolStripMenuItem();
            this.tsmiRotate = new ToolStripMenuItem();
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.tsmiCopy = new ToolStripMenuItem();
            this.tsmiPaste = new ToolStripMenuItem();
            this.toolStripSeparator8 = new ToolStripSeparator();
            this.tsmiMoveUpLayer = new ToolStripMenuItem();
            this.tsmiFlipHor = new ToolStripMenuItem();
            this.tsmiFlipVer = new ToolStripMenuItem();
            this.tsmiMoveDownLayer = new ToolStripMenuItem();
            this.tsmiMoveUpLayer2 = new ToolStripMenuItem();
            this.cmsContextMenu.SuspendLayout();
            this.SuspendLayout();

            // 
            // cmsContextMenu
            // 
            this.cmsContextMenu.Items.AddRange(new ToolStripItem[] {
            this.tsmiRefresh,
            this.tsmiDefaultSize,
            this.toolStripSeparator6,
            this.tsmiBind,
            this.tsmiDelete,
            this.tsmiRotate,
            this.tsmiScaleItem,
            this.toolStripSeparator7,
            this.tsmiCopy,
            this.tsmiPaste,
            this.toolStripSeparator8,
            this.tsmiMoveUpLayer});
            this.cmsContextMenu.Name = "Delete";
            this.cmsContextMenu.Size = new System.Drawing.Size(125, 220);

            // 
            // tsmiRefresh
            // 
            this.tsmiRefresh.Name = "tsmiRefresh";
            this.tsmiRefresh.Size = new System.Drawing.Size(124, 22);
            this.tsmiRefresh.Text = "&Refresh";
            this.tsmiRefresh.Click += new System.EventHandler(this.tsmiRefresh_Click);

            // 
            // tsmiDefaultSize
            // 
            this.tsmiDefaultSize.Name = "tsmiDefaultSize";
            this.tsmiDefaultSize.Size = new System.Drawing.Size(124, 22);
            this.tsmiDefaultSize.Text = "&Default Size";
            this.tsmiDefaultSize.Click += new System.EventHandler(this.tsmiDefaultSize_Click);

            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(121, 6);

            // 
            // tsmiBind
            // 
            this.tsmiBind.Name = "tsmiBind";
            this.tsmiBind.Size = new System.Drawing.Size(124, 22);
            this.tsmiBind.Text = "&Bind";
            this.tsmiBind.Click += new System.EventHandler(this.tsmiBind_Click);

            // 
            // tsmiDelete
            // 
            this.tsmiDelete.Name = "tsmiDelete";
            this.tsmiDelete.ShortcutKeyDisplayString = "";
            this.tsmiDelete.Size = new System.Drawing.Size(124, 22);
            this.tsmiDelete.Text = "&Delete";
            this.tsmiDelete.Click += new System.EventHandler(this.tsmiDelete_Click);

            // 
            // tsmiScaleItem
            // 
            this.tsmiScaleItem.Name = "tsmiScale";
            this.tsmiScaleItem.Size = new System.Drawing.Size(124, 22);
            this.tsmiScaleItem.Text = "&Scale";
            this.tsmiScaleItem.Click += new System.EventHandler(this.tsmiScale_Click);

            // 
            // tsmiRotate
            // 
            this.tsmiRotate.Name = "tsmiRotate";
            this.tsmiRotate.Size = new System.Drawing.Size(124, 22);
            this.tsmiRotate.Text = "&Rotate";
            this.tsmiRotate.Click += new System.EventHandler(this.tsmiRotate_Click);

            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(121, 6);

            // 
            // tsmiCopy
            // 
            this.tsmiCopy.Name = "tsmiCopy";
            this.tsmiCopy.Size = new System.Drawing.Size(124, 22);
            this.tsmiCopy.Text = "&Copy";
            this.tsmiCopy.Click += new System.EventHandler(this.tsmiCopyingSection_Click);

            // 
            // tsmiPaste
            // 
            this.tsmiPaste.Name = "tsmiPaste";
            this.tsmiPaste.Size = new System.Drawing.Size(124, 22);
            this.tsmiPaste.Text = "&Paste";
            this.tsmiPaste.Click += new System.EventHandler(this.tsmiPaste_Click);

            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(121, 6);

            // 
            // tsmiMoveUpLayer
            // 
            this.tsmiMoveUpLayer.DropDownItems.AddRange(new ToolStripItem[] {
            this.tsmiMoveDownLayer,
            this.tsmiMoveUpLayer2,
            this.tsmiFlipHor,
            this.tsmiFlipVer});
            this.tsmiMoveUpLayer.Name = "tsmiMoveUpLayer";
            this.tsmiMoveUpLayer.Size = new System.Drawing.Size(124, 22);
            this.tsmiMoveUpLayer.Text = "&ZOrder";

            // 
            // tsmiMoveDownLayer
            // 
            this.tsmiMoveDownLayer.Name = "tsmiMoveDownLayer";
            this.tsmiMoveDownLayer.Size = new System.Drawing.Size(124, 22);
            this.tsmiMoveDownLayer.Text = "&SendToBack";
            this.tsmiMoveDownLayer.Click += new System.EventHandler(this.tsmiMoveUpLayer_Click);

            // 
            // tsmiMoveUpLayer2
            // 
            this.tsmiMoveUpLayer2.Name = "tsmiMoveUpLayer2";
            this.tsmiMoveUpLayer2.Size = new System.Drawing.Size(124, 22);
            this.tsmiMoveUpLayer2.Text = "&BringToFront";
            this.tsmiMoveUpLayer2.Visible = false;

            // 
            // tsmiFlipHor
            // 
            this.tsmiFlipHor.Name = "tsmiFlipHor";
            this.tsmiFlipHor.Size = new System.Drawing.Size(124, 22);
            this.tsmiFlipHor.Text = "&FlipHor";
            this.tsmiFlipHor.Visible = false;

            // 
            // tsmiFlipVer
            // 
            this.tsmiFlipVer.Name = "tsmiFlipVer";
            this.tsmiFlipVer.Size = new System.Drawing.Size(124, 22);
            this.tsmiFlipVer.Text = "&FlipVer";

            // 
            // DesignPanel
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft YaHei", 9F);
            this.Name = "DesignPanel";

            this.cmsContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Owns the context menu, so Dispose can free it in one call.
        /// </summary>
        private IContainer components = null;

        private ContextMenuStrip cmsContextMenu;

        private ToolStripMenuItem tsmiFlipHor;

        private ToolStripMenuItem tsmiDelete;

        private ToolStripMenuItem tsmiScaleItem;

        private ToolStripMenuItem tsmiRotate;

        private ToolStripMenuItem tsmiRefresh;

        private ToolStripSeparator toolStripSeparator6;

        private ToolStripMenuItem tsmiBind;

        private ToolStripSeparator toolStripSeparator7;

        private ToolStripMenuItem tsmiCopy;

        private ToolStripMenuItem tsmiPaste;

        private ToolStripSeparator toolStripSeparator8;

        private ToolStripMenuItem tsmiMoveUpLayer;

        private ToolStripMenuItem tsmiMoveDownLayer;

        /// <summary>
        /// This item and tsmiFlipHor are created hidden, so enabling them in OnSectionContextMenu
        /// has no visible effect.
        /// </summary>
        private ToolStripMenuItem tsmiMoveUpLayer2;

        private ToolStripMenuItem tsmiFlipVer;

        private ToolStripMenuItem tsmiDefaultSize;

        /// <summary>
        /// 区域/监控事件处理
        /// </summary>
        public delegate void PickHandler(AIPathBaseSection fSection, AIPathBaseSection sSection, PointF fLocation, PointF sLocation);

        /// <summary>
        /// 区块选择事件处理
        /// </summary>
        public delegate void SectionSelectHandler(string strGuid);
    }
}
