/*
 * Keeps an ordered list of drawable sections and a separate list of deleted ones, and creates,
 * adds, removes, moves, hit-tests and paints them. A tag section and its linked text section are
 * treated as a pair by Add, Delete, Refresh and MoveSection. A path section carries tag guids, so
 * deleting it, or moving it by a non-zero offset, also deletes the tag sections whose guid
 * matches. List order is both paint order and hit priority. Later entries paint over earlier ones
 * and win in HitClickChecked, and MoveSection re-appends what it moves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Serialization;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ArrowSections;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using RenvoRa.Types;
using Newtonsoft.Json;
using Rendering;

namespace RenvoRa
{
    /// <summary>
    /// 操作绘制区图形
    /// </summary>
    [Serializable]
    public class DrawInfoManager
    {
        /// <summary>
        /// When set, MoveSection sets the path section's own blMove flag before a plain Move.
        /// Translation moves ignore it.
        /// </summary>
        public  bool blMove=false;
        private List<BaseSection> _allSections = new List<BaseSection>();

        /// <summary>
        /// Binary and JSON serialization both skip this list. After binary deserialization, field
        /// initializers do not run and the field is null, which is why the OnDeserialized hook
        /// below recreates it.
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        private IList<BaseSection> _allDeletedSections = new List<BaseSection>();

        /// <summary>
        /// Without this, DeletedCount and Delete would throw NullReferenceException on a
        /// binary-deserialized manager.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedRestoreList(StreamingContext context)
        {
            if (_allDeletedSections == null)
            {
                _allDeletedSections = new List<BaseSection>();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. The bulk move and delete helpers copy it before
        /// looping because Delete and MoveSection change it.
        /// </summary>
        public List<BaseSection> AllSections => _allSections;

        [JsonIgnore]
        public IList<BaseSection> AllDeletedSections
        {
            get => _allDeletedSections;
            // Replaces the deleted list wholesale; Delete then records into whatever list was
            // assigned.
            set => _allDeletedSections = value;
        }

        public int Count => _allSections.Count;

        [JsonIgnore]
        public int DeletedCount => _allDeletedSections.Count;

        /// <summary>
        /// 当前选中的对象
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BaseSection CurrentSection { get; set; }

        /// <summary>
        /// 创建图片对象
        /// </summary>
        /// <param name="img">图片</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>图片对象</returns>
        public BaseSection CreateImageSection(Image img, int width, int height)
        {
            if (img == null)
            {
                return null;
            }

            var section = new ImgSection();
            // A zero in either dimension switches to the image's own size. For example, width 0
            // and height 50 gives img.Width by img.Height, and the 50 is ignored.
            if (width == 0 || height == 0)
            {
                section.Width = img.Width;
                section.Height = img.Height;
            }
            else
            {
                section.Width = width;
                section.Height = height;
            }

            // The Bitmap constructor rescales the image to the chosen size. The section keeps both
            // the bitmap and its byte form from ImageHelper.
            var bitmap = new Bitmap(img, section.Width, section.Height);
            section.TempImage = bitmap;
            section.Image = ImageHelper.ImageToBytes(bitmap);
            return section;
        }

        public BaseSection CreateImageSection(Image img, int width, int height, byte[] picture)
        {
            if (img == null)
            {
                return null;
            }

            var section = new ImgSection();
            if (width == 0 || height == 0)
            {
                section.Width = img.Width;
                section.Height = img.Height;
            }
            else
            {
                section.Width = width;
                section.Height = height;
            }

            var bitmap = new Bitmap(img, section.Width, section.Height);
            section.TempImage = bitmap;
            section.Image = ImageHelper.ImageToBytes(bitmap);
            return section;
        }

        /// <summary>
        /// 创建线对象
        /// </summary>
        /// <param name="lineWidth">线宽</param>
        /// <param name="lineColor">线颜色</param>
        /// <returns>线对象</returns>
        public BaseSection CreateLineSection(int lineWidth, Color lineColor, int type)
        {
            return new LineSection(lineWidth, lineColor, type);
        }

        /// <summary>
        /// 创建文本输入框对象
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontName">字体名称</param>
        /// <param name="fontColor">字体颜色</param>
        /// <param name="fontSize">字体大小</param>
        /// <returns>文本输入框对象</returns>
        public BaseSection CreateTextSection(string text, string fontName, Color fontColor, double fontSize)
        {
            // The size arrives as double but TextSection takes float, so precision beyond float is
            // dropped.
            return new TextSection(text, fontName, fontColor, (float)fontSize);
        }

        /// <summary>
        /// 创建文本输入框对象
        /// </summary>
        /// <param name="fontName">字体名称</param>
        /// <param name="fontColor">字体颜色</param>
        /// <param name="fontSize">字体大小</param>
        /// <returns>文本输入框对象</returns>
        public BaseSection CreateTextSection(string fontName, Color fontColor, double fontSize)
        {
            return new TextSection(fontName, fontColor, (float)fontSize);
        }
        public BaseSection CreateArrowSection(int lineWidth, Color lineColor, int type)
        {
            return new ArrowSection(lineWidth, lineColor, type);
        }

        /// <summary>
        /// 添加图形对象
        /// </summary>
        /// <param name="section">图形对象</param>
        public void Add(BaseSection section)
        {
            // A null section is ignored silently, whereas Delete, Refresh and MoveSection throw on
            // null.
            if (section == null)
            {
                return;
            }
            // The tag is appended immediately before its text section, so the text paints over the
            // tag and takes hit priority over it.
            if (section is TagSection)
            {
                _allSections.Add(section);
                TxtSection txtSecion = ((TagSection)section).tagFontSecion;
                if (txtSecion != null)
                {
                    _allSections.Add(((TagSection)section).tagFontSecion);
                }
            }
            else
            {
                _allSections.Add(section);
            }
        }

        /// <summary>
        /// 重新绘制选中的图形对象
        /// </summary>
        public void Refresh(BaseSection section)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }
            if (section is TagSection)
            {
                _allSections.Remove(section);
                TxtSection txtSecion = ((TagSection)section).tagFontSecion;
                if (txtSecion != null)
                {
                    _allSections.Remove(((TagSection)section).tagFontSecion);
                }
            }
            else if (section is AIPathBaseSection)
            {
                _allSections.Remove(section);
                var list = ((AIPathBaseSection)section).tagGuids;
                foreach (var i in list)
                {
                    DeleteItemFormSection(i);
                }
            }
            else
            {
                _allSections.Remove(section);
            }
        }

        /// <summary>
        /// 删除选中的图形对象
        /// </summary>
        public void Delete(BaseSection section)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }
            // Deleting a tag also deletes its text section and records both in the deleted list.
            if (section is TagSection)
            {
                _allSections.Remove(section);
                TxtSection txtSecion = ((TagSection)section).tagFontSecion;
                if (txtSecion != null)
                {
                    _allSections.Remove(((TagSection)section).tagFontSecion);
                    // Removing before adding keeps each section in the deleted list once and moves
                    // it to the end, so the list ends in order of most recent deletion.
                    if (_allDeletedSections.Contains(txtSecion))
                    {
                        _allDeletedSections.Remove(txtSecion);
                    }
                    _allDeletedSections.Add(txtSecion);
                }
            }
            else if (section is AIPathBaseSection)
            {
                _allSections.Remove(section);
                var list = ((AIPathBaseSection)section).tagGuids;
                foreach (var i in list)
                {
                    DeleteItemFormSection(i);
                }
            }
            else
            {
                _allSections.Remove(section);
            }
            // The same remove-then-add rule applies to the section itself.
            if (_allDeletedSections.Contains(section))
            {
                _allDeletedSections.Remove(section);
            }
            _allDeletedSections.Add(section);
        }
        /// <summary>
        /// Deletes only the first TagSection whose TagGuid matches. The break is required because
        /// Delete changes _allSections during this foreach, and continuing the loop would throw
        /// InvalidOperationException.
        /// </summary>
        private void DeleteItemFormSection(string guid)
        {
            foreach (var section in _allSections)
            {
                if (section is TagSection && ((TagSection)section).TagGuid == guid)
                {
                    Delete(section);
                    break;
                }
            }
        }

        /// <summary>
        /// 清除所有的图形对象
        /// </summary>
        public void Clear()
        {
            // Empties only the live list; the deleted list keeps its entries.
            _allSections.Clear();
        }

        /// <summary>
        /// 是否是关联图形
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public bool IsFixed(BaseSection section)
        {
            if (section == null)
            {
                return false;
            }
            else
            {
                return section.IsFixed;
            }
        }

        /// <summary>
        /// 插入图形对象
        /// </summary>
        /// <param name="section">图形对象</param>
        /// <param name="insertPoint">插入点</param>
        public void InsertSection(BaseSection section, PointF insertPoint)
        {
            if (section == null)
            {
                return;
            }

            section.Insert(insertPoint);
            Add(section);
        }

        /// <summary>
        /// 旋转选中的图形对象
        /// </summary>
        public void RotateSection(BaseSection section, int rotateAngle)
        {
            // The angle must lie strictly between -360 and 360 and be nonzero; 360, -360 and 0
            // return silently. Because this check comes before the null check, a null section with
            // angle 0 does not throw.
            if (!(rotateAngle > -360 && rotateAngle < 360) || rotateAngle == 0)
            {
                return;
            }

            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            section.Rotate(rotateAngle);
        }

        /// <summary>
        /// 缩放选中的图形对象
        /// </summary>
        public void ScalingSection(BaseSection section, int scaleWidth, int scaleHeight)
        {
            // Both scale values must be positive, or the call does nothing. As in RotateSection,
            // this check precedes the null check.
            if (scaleWidth <= 0 || !(scaleHeight > 0))
            {
                return;
            }

            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            section.Scale(scaleWidth, scaleHeight);
        }

        /// <summary>
        /// Only path sections are affected: each is translated and then finished with EndMove. The
        /// loop runs over a copy because MoveSection removes, re-adds and may delete entries.
        /// </summary>
        public void MoveAllSection(double deltaX, double deltaY)
        {
            List<BaseSection> tagSectionList = new List<BaseSection>();
            tagSectionList.AddRange(AllSections);
            foreach (var section in tagSectionList)
            {
                if (section is AIPathBaseSection)
                {
                    MoveSection(section, deltaX, deltaY, "", true);
                    section.EndMove();
                }
            }
        }
        /// <summary>
        /// Same as MoveAllSection, but limited to path sections whose Location.Y is greater than
        /// BaseSection.FirstLevel.
        /// </summary>
        public void MoveSecondLevelSection(double deltaX, double deltaY)
        {
            List<BaseSection> tagSectionList = new List<BaseSection>();
            tagSectionList.AddRange(AllSections);
            foreach (var section in tagSectionList)
            {
                if (section.Location.Y > BaseSection.FirstLevel)
                {
                    if (section is AIPathBaseSection)
                    {
                        MoveSection(section, deltaX, deltaY, "", true);
                        section.EndMove();
                    }
                }
            }
        }
        /// <summary>
        /// 删除第二层的标注对象
        /// </summary>
        public void DeleteSecondLevelTagSection()
        {
            // Deleting a tag also deletes its text section, which may still appear later in this
            // copy. Deleting it again leaves the live list unchanged, and the deleted list still
            // holds it only once.
            List<BaseSection> tagSectionList = new List<BaseSection>();
            tagSectionList.AddRange(AllSections);
            foreach (var section in tagSectionList)
            {
                if (section.Location.Y > BaseSection.FirstLevel)
                {
                    if (section is TagSection || section is TxtSection)
                    {
                        Delete(section);
                    }
                }
            }
        }

        /// <summary>
        /// Same as DeleteSecondLevelTagSection without the FirstLevel filter, so tags and texts at
        /// every level are deleted.
        /// </summary>
        public void DeleteAllTagSection()
        {
            List<BaseSection> tagSectionList = new List<BaseSection>();
            tagSectionList.AddRange(AllSections);
            foreach (var section in tagSectionList)
            {
                if (section is TagSection || section is TxtSection)
                {
                    Delete(section);
                }
            }
        }
        /// <summary>
        /// 移动选中的图形对象
        /// </summary>
        public void MoveSection(BaseSection section, double deltaX, double deltaY, string strGuid = "", bool isTranslation = false)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }
            // The section is removed first and re-added after moving, which places it, with any
            // tag text, at the end of the list. A section that was not in the list is moved but
            // not added.
            var isRemove = _allSections.Remove(section);
            // The text section is removed only when its tag was actually in the list, matching the
            // conditional Add below.
            if (isRemove && section is TagSection && ((TagSection)section).tagFontSecion != null)
            {
                _allSections.Remove(((TagSection)section).tagFontSecion);
            }
            // Path sections asked for translation use TranslateMove. Everything else, including
            // path sections when isTranslation is false, goes through Move.
            if (isTranslation && section is AIPathBaseSection)
            {
                ((AIPathBaseSection)section).TranslateMove(deltaX, deltaY);
            }
            else
            {
                if (!blMove)
                    section.Move(deltaX, deltaY);
                else
                {
                    if (section is AIPathBaseSection)
                    {
                        ((AIPathBaseSection)section).blMove = true;
                    }
                    section.Move(deltaX, deltaY);
                }
            }
            // Add re-appends a tag followed by its text section, keeping the pair adjacent.
            if (isRemove)
            {
                Add(section);
            }
            // After a real move, tags linked to the path are deleted except the one whose guid
            // equals strGuid. For example, with tagGuids {a, b} and strGuid "b", tags with guid a
            // are deleted and the tag with guid b is kept. A zero offset deletes none of them.
            if (section is AIPathBaseSection && (deltaX != 0 || deltaY != 0))
            {
                AIPathBaseSection aiPath = (AIPathBaseSection)section;
                if (aiPath.tagGuids != null && aiPath.tagGuids.Count > 0)
                {
                    // A copy is needed because Delete changes AllSections inside the nested loops.
                    // The path's tagGuids list itself is left unchanged.
                    List<BaseSection> blist = new List<BaseSection>();
                    blist.AddRange(AllSections);
                    foreach (var str in aiPath.tagGuids)
                    {
                        foreach (var section1 in blist)
                        {
                            if (section1 is TagSection)
                            {
                                if (((TagSection)section1).TagGuid == str && strGuid != str)
                                {
                                    Delete(section1);
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 检查指定点是否选中图形对象
        /// </summary>
        /// <param name="location">指定点</param>
        /// <returns>是否选中图形对象</returns>
        public BaseSection HitClickChecked(PointF location, Graphics g)
        {
            // The loop does not stop at the first hit, so the last matching entry wins. That entry
            // is the one painted on top; null means nothing was hit.
            BaseSection section = null;
            foreach (var item in AllSections)
            {
                if (item.PointIsInsection(location, g))
                {
                    section = item;
                }
            }

            return section;
        }
        public PointF GetEndpointInLine(BaseSection section, PointF location)
        {
            // PointF.Empty is the no-result value. A location equal to PointF.Empty, the origin,
            // is therefore treated as no point.
            PointF endPoint = PointF.Empty;
            if (section == null || location == PointF.Empty)
            {
                return endPoint;
            }

            // Lines look up an endpoint with GetEndpoint and arrows look up a handle with
            // HitTestHandle. Every other section type returns PointF.Empty.
            if (section.CurrentType == SectionType.Line)
            {
                LineSection line = section as LineSection;
                endPoint = line.GetEndpoint(location);
            }
            else if (section.CurrentType == SectionType.Arrow)
            {
                ArrowSection line = section as ArrowSection;
                endPoint = line.HitTestHandle(location);
            }
            return endPoint;
        }

        public void MoveEndPtInSection(BaseSection section, PointF sPoint, int deltaX, int deltaY)
        {
            // PointF.Empty as sPoint means no endpoint, the same value GetEndpointInLine returns
            // on a miss, so its result can be passed straight in.
            if (section == null || sPoint == PointF.Empty)
            {
                return;
            }

            // Only line and arrow sections react; other types are left unchanged.
            if (section.CurrentType == SectionType.Line)
            {
                LineSection line = section as LineSection;
                line.MoveEndPoint(sPoint, deltaX, deltaY);
            }
            else if (section.CurrentType == SectionType.Arrow)
            {
                ArrowSection line = section as ArrowSection;
                line.MoveHandle(sPoint, deltaX, deltaY);
            }
        }

        /// <summary>
        /// 绘制所有的图形对象 
        /// </summary>
        /// <param name="g">绘图区</param>
        public void Draw(Graphics g)
        {
            // With an empty list nothing is painted, not even CurrentSection.
            if (AllSections.Count <= 0)
                return;
            DrawWithOutFixDraw(g);
        }

        /// <summary>
        /// 绘制所有的图形对象(选中对象最后绘制)
        /// </summary>
        /// <param name="g">绘图区</param>
        private void DrawWithOutFixDraw(Graphics g)
        {
            // Read once so the skip test and the final draw use the same section, even if the
            // property changes during painting.
            var currentSection = CurrentSection;

            foreach (var section in AllSections)
            {
                // The selected section is skipped here and painted last, on top of everything,
                // with its selected arguments and background. It is painted even if it is not in
                // the list.
                if (section == currentSection)
                {
                    continue;
                }

                var drawArgs = section.GetNormalDrawArgs(g);
                section.Draw(drawArgs);
            }

            if (currentSection != null)
            {
                var drawArgs = currentSection.GetSelectedDrawArgs(g);
                currentSection.DrawBackground(drawArgs);
                currentSection.Draw(drawArgs);
            }
        }
    }
}
