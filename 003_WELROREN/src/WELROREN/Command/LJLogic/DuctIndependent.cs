/*
 * Places independent tags on a Revit duct in the active view, driven by the choices on the
 * FrmDuctIndependent dialog. SetDuctTag moves GlobalPoint onto the duct and writes prefix, suffix
 * and height text into the duct's own parameters through SetProjectMarkPrefixInfo. Outside line
 * mode it then deletes the duct's existing duct tags, asks project_StartOrEnd for offsets and lets
 * FamilySymbolSetTag place one or two tags. Tag types are found by name through GetDuctTagByName,
 * which builds names from the dialog checkboxes and frm.MarkSetting and loads the family file when
 * the document lacks it. Offsets come from temporary tags whose text is measured and then deleted
 * or rolled back, so every call that creates, deletes or changes elements needs an open Revit
 * transaction. The methods read frm.MarkSetting and frm.commFont throughout, and one path writes
 * back into frm.MarkSetting.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;

using DotNetColor = System.Drawing.Color;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Form = System.Windows.Forms.Form;
using YJKR = WELROREN.Command.LJLogic;
using JalleNia.CloudFamily;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using RevitAPI2016 = JalleNia.CloudFamily.RevitAPI2016;
using WELROREN.Utils;
namespace WELROREN.Command.LJLogic
{

    /// <summary>
    /// Holds the dialog, the base point and the group element set for one tagging run; the base
    /// class supplies Doc and UiDoc used below. GlobalPoint is rewritten by SetDuctTag and read
    /// again by project_StartOrEnd, so SetDuctTag's projection must happen before the offsets are
    /// computed.
    /// </summary>
    public class DuctIndependent : IndependentBase
    {
        #region 接收数据参数
        /// <summary>
        /// 全局点位置
        /// </summary>
        public XYZ GlobalPoint = null;
        /// <summary>
        /// 标记点位置
        /// </summary>
        public XYZ MarkPoint { get; set; } = null;
        /// <summary>
        /// 方向向量
        /// </summary>
        public XYZ VVector { get; set; } = null;
        /// <summary>
        /// dialog 窗体
        /// </summary>
        public WelviVio.HVAC.FrmDuctIndependent frm = null;
        /// <summary>
        /// 标记组信息
        /// </summary>
        private ElementSet newgrp = new ElementSet();
        /// <summary>
        /// 标记高度
        /// </summary>
        private double fontHigtht = 1;
        /// <summary>
        /// 标记宽度
        /// </summary>
        private double fontWidth = 1;
        /// <summary>
        /// 公共字体
        /// </summary>
        private CommonFont commFont = null;
        /// <summary>
        /// 标记设置
        /// </summary>
        private DuctMarkSet MarkSetting = null;
        /// <summary>
        /// 管道列表
        /// </summary>
        public List<Duct> ListDuct { get; set; } = null;
        #endregion
        #region 核心业务参数
        private XYZ oppoVector = null;
        private DirectionVector directionVector = null;
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="sel"></param>
        public DuctIndependent(Document doc, Selection sel, UIApplication uiApp, UIDocument uiDoc, WelviVio.HVAC.FrmDuctIndependent frm, XYZ GlobalPoint, ElementSet newgrpElements, double fontHigtht, double fontWidth
            ) : base(doc, sel, uiApp, uiDoc)
        {
            this.frm = frm;
            this.GlobalPoint = GlobalPoint;
            // newgrp keeps the caller's ElementSet object itself, so SetDuctTag groups whatever
            // that set holds at the time it runs.
            newgrp = newgrpElements;
            this.fontHigtht = fontHigtht;
            this.fontWidth = fontWidth;
            // Both settings objects come from the fixed defaults below; the tagging methods
            // themselves read frm.commFont and frm.MarkSetting from the dialog.
            commFont = GetFontSetting();
            MarkSetting = GetDuctMarkSetting();
        }
        #region 提供的方法
        /// <summary>
        /// 获取字体设置值
        /// </summary>
        public CommonFont GetFontSetting()
        {
            // Returns a new object filled with fixed values on every call.
            // GetPipeTagWidthAndHeight reads FontHeight 3 and FontGWRotia 0.7 from it to size
            // text.
            CommonFont common = new CommonFont();
            common.Font = "宋体";
            common.FontHeight = 3;
            common.FontGWRotia = 0.7;
            common.Align = "下";
            common.LeadRotia = 1.1;
            common.Presice = "";
            common.LeadDistance = 2;
            common.TubeDistance = 2;
            return common;
        }
        /// <summary>
        /// 获取参数值
        /// </summary>
        public DuctMarkSet GetDuctMarkSetting()
        {

            // Builds fixed default tag settings: 水管管径 as content, DN as prefix, 无 as suffix and 底
            // as the split. A new object is returned on each call.
            DuctMarkSet common = new DuctMarkSet();
            common.MarkContent = "水管管径";
            common.OffsetPrefix = "DN";
            common.OffsetSuffix = "无";
            common.Splite = "底";
            common.TubeLength = 1000;
            common.DuctSuffix = "";
            common.DuctPrefix = "";
            common.UnitVisible = "false";
            common.PrefixSource = "项目单位";
            common.SignSource = "项目单位";
            common.SpliteSource = "项目单位";
            common.DrawMarkSign = "false";
            return common;
        }
        /// <summary>
        /// 设置风管标记
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="pts"></param>
        public void SetDuctTag(Duct duct, XYZ pts = null)
        {
            // Runs the tagging step for one duct in this order: base point, parameter text, then
            // either new tags or, in line mode, only grouping. SetProjectMarkPrefixInfo runs
            // before any tag is created or measured, so the parameters it sets are already in
            // place when tags are made.
            try
            {
                FamilySymbol ds = null;
                //获取风管
                JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> pe = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(duct);
                //判断是否选择一管一种方式
                if (frm.rboMultiple.Checked)
                {
                    // In multiple mode the passed point is discarded and the connector midpoint is
                    // used instead. For example, connectors at (0,0,0) and (10,0,0) give (5,0,0).
                    // The next step then projects this point, or the caller's point, onto the
                    // duct.
                    GlobalPoint = (pe.EndConnector.Origin + pe.StartConnector.Origin) / 2;
                }
                //转移点到风管
                GlobalPoint = pe.GetProject(GlobalPoint);

                //设置标记前缀信息
                SetProjectMarkPrefixInfo(duct, GetCompositionTagName());
                // Line mode with an enabled radio button places no tag here, and only the grouping
                // below runs. When rboLine is checked but disabled, tags are placed as in the
                // other modes.
                if (frm.rboLine.Checked && frm.rboLine.Enabled)
                {
                }

                else
                {
                    // Existing duct tags on this duct are removed first, so running the command
                    // again replaces its tags instead of stacking them.
                    RevitToolsHelp.DeleteTagOfElement(duct.Document, BuiltInCategory.OST_DuctTags, duct, "", false);
                    //新建标记
                    IndependentTag shouldPlacedTag = null;
                    IndependentTag anotherTag = null;
                    double lenTag = 0;
                    // project_StartOrEnd gets a null direction. Outside line mode it does not read
                    // that argument and returns a single offset vector, which FamilySymbolSetTag
                    // uses.
                    ds = FamilySymbolSetTag(duct, project_StartOrEnd(pe, null, ref lenTag), ref shouldPlacedTag, GlobalPoint, ref anotherTag);
                }

                //分组处理
                if (newgrp.Size > 0 && frm.rboLine.Checked && frm.rboLine.Enabled)
                {
                    // Runs only when newgrp holds elements and line mode is on. The SubTransaction
                    // needs an enclosing open Transaction.
                    SubTransaction sa1 = new SubTransaction(duct.Document);
                    sa1.Start();
                    Group group1 = RevitAPI2016.RevitVersionExtension.CreatHYGroup(duct.Document, newgrp);
                    LogicHelp.WriteMarkInfoToElement(group1, WELROREN.Utils.MarkType.DuctTag);
                    sa1.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any failure is passed on to the caller. Nothing here undoes parameter values or
                // tags already written for this duct.
                throw ex;
            }

        }

        private string Equipment_Output(Autodesk.Revit.DB.Mechanical.Duct pipe, FamilySymbol fs)
        {
            // Returns the text a tag of type fs would show on the duct, without leaving a tag
            // behind. The tag is placed at the connector midpoint inside a SubTransaction and
            // switched to fs. The document is regenerated, TagText is read, and the SubTransaction
            // is rolled back. Any exception, including one from a null fs at ChangeTypeId, rolls
            // back and returns an empty string.
            string result = "";

            JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> p = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(pipe);
            XYZ fitGlobal = (p.StartConnector.Origin + p.EndConnector.Origin) / 2;

            IndependentTag pipeTag = null;
            SubTransaction ss = new SubTransaction(Doc);
            try
            {
                ss.Start();
                XYZ pt = fitGlobal;
                pipeTag = RevitAPI2016.RevitVersionExtension.NewTag(Doc, Doc.ActiveView, new Reference(pipe), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, pt);
                pipeTag.ChangeTypeId(fs.Id);
                Doc.Regenerate();
                result = pipeTag.TagText;

                // Rolling back removes the temporary tag and its type change; only the copied
                // string survives.
                ss.RollBack();
            }
            catch (Exception ex)
            {

                ex.ToString();

                if (ss != null && ss.GetStatus() == TransactionStatus.Started)
                {
                    ss.RollBack();
                }
            }
            return result;
        }
        /// <summary>
        /// 获取标记内容
        /// </summary>
        /// <param name="duct"></param>
        /// <returns></returns>
        public string GetTagNameNew(Duct duct)
        {
            // Returns the longer of the two texts that the composition tag type and the air/speed
            // output tag type would show on the duct. With neither checkbox group ticked it
            // returns an empty string.
            string tagString = "";

            FamilySymbol fs = null;

            if (frm.chbCode.Checked || frm.chbSize.Checked || frm.chbLevel.Checked)
            {
                fs = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                    GetCompositionFamilyName(), GetCompositionTagName(), frm.MarkSetting.Splite == "底" ? true : false);
                tagString = Equipment_Output(duct, fs);
            }

            if (frm.chbSpeed.Checked || frm.chbAir.Checked)
            {
                fs = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                   GetCompositionFamilyName(), GetOutputTagName(), false);
                if (string.IsNullOrEmpty(tagString))
                {
                    tagString = Equipment_Output(duct, fs);
                }
                else
                {
                    String tag2 = Equipment_Output(duct, fs);
                    // Equal lengths keep the output text, because the comparison is strict. With
                    // 12 characters against 12, tag2 wins; with 12 against 9, the composition text
                    // stays.
                    tagString = tagString.Length > tag2.Length ? tagString : tag2;
                }
            }
            return tagString;
        }

        /// <summary>
        /// 判断是否上下标注
        /// </summary>
        /// <param name="comboPattern"></param>
        /// <returns></returns>
        private bool MarkVerticalFlag(string comboPattern)
        {
            // Compares the argument with ComboPattern.VerticalAndHorizontal. Callers pass
            // frm.MarkSetting.UnitVisible, so that setting decides whether the suffix text is
            // written before the bracket.
            if (comboPattern.Equals(ComboPattern.VerticalAndHorizontal))
            {
                return true;
            }
            return false;
        }
        private void SetProjectMarkPrefixInfo(Duct duct, string lines)
        {
            // Writes the text pieces of the tag into ljPipeMarkTwo, ljPipeMarkThree and
            // ljPipeMarkFive, or into the three height parameters. When chbLevel is unchecked
            // nothing at all is written. ToBool turns the checkbox's "True" or "False" back into
            // the same state.
            bool deflevel = ToBool(frm.chbLevel.Checked.ToString());
            if (!deflevel)
            {
                return;
            }
            //标记分割
            string sort_mark = frm.MarkSetting.Splite;
            Parameter para = null;

            //第一项
            if (sort_mark.Equals("底") || IsMarkAboveSameAsPrefix(sort_mark) ||
                    IsMarkBelowSameAsPrefix(sort_mark) || IsMarkCenterSameAsPrefix(sort_mark))
            {

                // 底 and the bracket styles share this branch. The duct must carry ljPipeMarkTwo
                // and ljPipeMarkThree, since Set is called on them without a null check; a missing
                // parameter ends in an exception that leaves SetDuctTag.
                para = duct.GetParameter("ljPipeMarkTwo");
                para.Set("...");

                // Only the 底 split reaches this block. The outer condition admits 底 or a bracket
                // style, and this condition excludes the bracket styles.
                if (!IsMarkAboveSameAsPrefix(sort_mark) && !IsMarkBelowSameAsPrefix(sort_mark) && !IsMarkCenterSameAsPrefix(sort_mark))
                {
                    para = duct.GetParameter("ljPipeMarkThree");
                    para.Set("...");

                    para = duct.GetParameter("ljPipeMarkTwo");
                    string paraStr = para.AsString();
                    // Every '(', '{' and '[' anywhere in the text becomes a space, and leading
                    // spaces are trimmed after each pass. So '(abc' becomes 'abc', while 'a(b'
                    // becomes 'a b'.
                    if (!string.IsNullOrEmpty(paraStr))
                    {
                        //处理
                        paraStr = paraStr.Replace('(', ' ').TrimStart();
                        paraStr = paraStr.Replace('{', ' ').TrimStart();
                        paraStr = paraStr.Replace('[', ' ').TrimStart();
                        para.Set(paraStr);
                    }
                }
                else
                {
                    // Bracket styles: SetValueInFront appends the matching opening bracket and
                    // three dots to ljPipeMarkTwo. Flags 1, 2 and 3 stand for round, square and
                    // curly brackets.
                    para = duct.GetParameter("ljPipeMarkTwo");

                    if (para != null && !para.IsReadOnly)
                    {
                        if (IsMarkAboveSameAsPrefix(sort_mark))
                        {
                            SetValueInFront(para, 1);
                        }
                        if (IsMarkBelowSameAsPrefix(sort_mark))
                        {
                            SetValueInFront(para, 3);
                        }
                        if (IsMarkCenterSameAsPrefix(sort_mark))
                        {
                            SetValueInFront(para, 2);
                        }
                    }
                }
            }
            else
            {
                //第二项
                para = duct.GetParameter("ljPipeMarkTwo");
                // Any other split value is written as literal text into ljPipeMarkTwo, and
                // ljPipeMarkThree gets three dots.
                para.Set(sort_mark);

                //第三项，判断是否含有字符串(或者等于)
                if (!IsMarkAboveSameAsPrefix(sort_mark) && !IsMarkBelowSameAsPrefix(sort_mark) && !IsMarkCenterSameAsPrefix(sort_mark))
                {
                    para = duct.GetParameter("ljPipeMarkThree");
                    para.Set("...");
                }
            }

            //末尾
            if (!frm.MarkSetting.OffsetSuffix.Equals("无"))
            {
                // Suffix handling runs for every split style once OffsetSuffix is not 无, and in
                // the bracket styles it overwrites ljPipeMarkThree. Example: suffix S, round style
                // and a true flag give 'S (...' in ljPipeMarkThree. They also append ' (...' to
                // ljPipeMarkTwo unless the content is 无标记.
                para = duct.GetParameter("ljPipeMarkThree");
                if (IsMarkAboveSameAsPrefix(sort_mark))
                {
                    if (MarkVerticalFlag(frm.MarkSetting.UnitVisible))
                    {
                        para.Set(frm.MarkSetting.OffsetSuffix + " (...");
                    }
                    else
                        para.Set("(...");
                    if (!frm.MarkSetting.MarkContent.Equals("无标记"))
                    {
                        para = duct.GetParameter("ljPipeMarkTwo");

                        if (para != null && !para.IsReadOnly)
                        {
                            SetValueInFront(para, 1);
                        }
                    }
                }
                else if (IsMarkBelowSameAsPrefix(sort_mark))
                {
                    if (MarkVerticalFlag(frm.MarkSetting.UnitVisible))
                    {

                        para.Set(frm.MarkSetting.OffsetSuffix + " {...");
                    }
                    else
                        para.Set("{...");
                    if (!frm.MarkSetting.MarkContent.Equals("无标记"))
                    {
                        para = duct.GetParameter("ljPipeMarkTwo");

                        if (para != null && !para.IsReadOnly)
                        {
                            SetValueInFront(para, 3);
                        }
                    }
                }
                else if (IsMarkCenterSameAsPrefix(sort_mark))
                {
                    if (MarkVerticalFlag(frm.MarkSetting.UnitVisible))
                    {

                        para.Set(frm.MarkSetting.OffsetSuffix + " [...");
                    }
                    else
                        para.Set("[...");
                    if (!frm.MarkSetting.MarkContent.Equals("无标记"))
                    {
                        para = duct.GetParameter("ljPipeMarkTwo");

                        if (para != null && !para.IsReadOnly)
                        {
                            SetValueInFront(para, 2);
                        }
                    }
                }
                else
                {
                    // Without a bracket style, the suffix alone replaces ljPipeMarkThree, and only
                    // when MarkVerticalFlag is true; otherwise the earlier three dots stay.
                    if (MarkVerticalFlag(frm.MarkSetting.UnitVisible))
                        para.Set(frm.MarkSetting.OffsetSuffix);
                }

            }

            //添加标标记
            if (frm.MarkSetting.MarkContent == ("管道标高"))
            {
                // With 管道标高 content, the prefix goes into ljPipeMarkFive and SetTagGroundHeight is
                // skipped; any other content writes the three height parameters instead. If
                // ljPipeMarkFive is missing or read-only, nothing more is done.
                para = duct.GetParameter("ljPipeMarkFive");
                Parameter paraTemp = null;
                if (para != null && !para.IsReadOnly)
                {
                    if (frm.MarkSetting.OffsetPrefix == ("无"))
                    {
                        // This changes the dialog's own setting, so every later duct and every
                        // later read of OffsetPrefix sees an empty string instead of 无.
                        frm.MarkSetting.OffsetPrefix = "";
                    }

                    // The height source follows the combo text: 地标高 reads D_Refer_Height, 绝对标高 the
                    // built-in offset, and 相对标高 D_OutputCode. Any other text leaves paraTemp null,
                    // which leads to the last branch below.
                    if (frm.cbmLevel.Text == ("地标高"))
                    {
                        paraTemp = duct.GetParameter("D_Refer_Height");
                    }
                    else if (frm.cbmLevel.Text == "绝对标高")
                    {
                        paraTemp = duct.GetParameter(BuiltInParameter.RBS_OFFSET_PARAM);
                    }
                    else if (frm.cbmLevel.Text == "相对标高")
                    {
                        paraTemp = duct.GetParameter("D_OutputCode");
                    }

                    // A non-negative value gets a space after the prefix, unless the prefix is
                    // itself one of the three level names. Example: prefix DN, round style and
                    // value 0.5 write '(DN ' to ljPipeMarkFive and reset ljPipeMarkTwo to three
                    // dots.
                    if (paraTemp != null && paraTemp.AsDouble() >= 0)
                    {
                        if (frm.MarkSetting.OffsetPrefix != "地标高" && frm.MarkSetting.OffsetPrefix != "绝对标高" && frm.MarkSetting.OffsetPrefix != "相对标高")
                        {
                            if (IsMarkAboveSameAsPrefix(sort_mark))
                            {
                                para.Set("(" + frm.MarkSetting.OffsetPrefix + " ");
                                para = duct.GetParameter("ljPipeMarkTwo");
                                para.Set("...");
                            }
                            else if (IsMarkCenterSameAsPrefix(sort_mark))
                            {
                                para.Set("[" + frm.MarkSetting.OffsetPrefix + " ");
                                para = duct.GetParameter("ljPipeMarkTwo");
                                para.Set("...");
                            }
                            else if (IsMarkBelowSameAsPrefix(sort_mark))
                            {
                                para.Set("{" + frm.MarkSetting.OffsetPrefix + " ");
                                para = duct.GetParameter("ljPipeMarkTwo");
                                para.Set("...");
                            }
                            else
                            {
                                para.Set(frm.MarkSetting.OffsetPrefix + " ");
                            }
                        }
                        else
                        {
                            // When the prefix is one of the level names, no space is added.
                            // Bracket styles again reset ljPipeMarkTwo to three dots.
                            if (IsMarkAboveSameAsPrefix(sort_mark))
                            {
                                para.Set("(" + frm.MarkSetting.OffsetPrefix);
                                para = duct.GetParameter("ljPipeMarkTwo");
                                para.Set("...");
                            }
                            else if (IsMarkCenterSameAsPrefix(sort_mark))
                            {
                                para.Set("[" + frm.MarkSetting.OffsetPrefix);
                                para = duct.GetParameter("ljPipeMarkTwo");
                                para.Set("...");
                            }
                            else if (IsMarkBelowSameAsPrefix(sort_mark))
                            {
                                para.Set("{" + frm.MarkSetting.OffsetPrefix);
                                para = duct.GetParameter("ljPipeMarkTwo");
                                para.Set("...");
                            }
                            else
                            {
                                para.Set(frm.MarkSetting.OffsetPrefix);
                            }
                        }
                    }
                    else
                    {
                        // Same text as the no-space branch above. It runs when the height value is
                        // negative or no height parameter was found.
                        if (IsMarkAboveSameAsPrefix(sort_mark))
                        {
                            para.Set("(" + frm.MarkSetting.OffsetPrefix);
                            para = duct.GetParameter("ljPipeMarkTwo");
                            para.Set("...");
                        }
                        else if (IsMarkCenterSameAsPrefix(sort_mark))
                        {
                            para.Set("[" + frm.MarkSetting.OffsetPrefix);
                            para = duct.GetParameter("ljPipeMarkTwo");
                            para.Set("...");
                        }
                        else if (IsMarkBelowSameAsPrefix(sort_mark))
                        {
                            para.Set("{" + frm.MarkSetting.OffsetPrefix);
                            para = duct.GetParameter("ljPipeMarkTwo");
                            para.Set("...");
                        }
                        else
                        {
                            para.Set(frm.MarkSetting.OffsetPrefix);
                        }
                    }
                }
            }
            else
            {
                //添加管底标高
                SetTagGroundHeight(duct);
            }
        }

        /// <summary>
        ///  添加前缀(...)
        /// </summary>
        /// <param name="para"></param>
        /// <param name="flag"></param>
        private void SetValueInFront(Parameter para, int flag)
        {
            // Removes every bracket of the chosen kind, trims both ends, and appends a space, the
            // bracket and three dots. Example for flag 1: '(abc' becomes ' abc', then 'abc', then
            // 'abc (...'. A flag other than 1, 2 or 3 leaves the parameter untouched.
            string paraText = para.AsString();

            switch (flag)
            {
                case 1:
                    para.Set(paraText.Replace('(', ' ').Trim() + " (...");
                    break;
                case 2:
                    para.Set(paraText.Replace('[', ' ').Trim() + " [...");
                    break;
                case 3:
                    para.Set(paraText.Replace('{', ' ').Trim() + " {...");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 字符串转换为布尔值
        /// </summary>
        /// <param name="sort_mark"></param>
        /// <returns></returns>
        private bool ToBool(string sort_mark)
        {
            // Case-insensitive match with "true". Any other string, such as "yes" or "1", gives
            // false.
            return sort_mark.ToLower().Equals("true");
        }


        /// <summary>
        /// 判断标记分割是否为花括号类型
        /// </summary>
        /// <param name="sort_mark"></param>
        /// <returns></returns>
        private bool IsMarkBelowSameAsPrefix(string sort_mark)
        {
            // Accepts both orders of prefix and bracket for this style. Callers pair it with the
            // curly brace '{' and flag 3.
            if (sort_mark.Equals(ComboTubeMarkSort.MarkOffsetPrefixBracketsUp) ||
                    sort_mark.Equals(ComboTubeMarkSort.MarkOffsetBracketsUpPrefix)
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断标记分割是否为方括号类型
        /// </summary>
        /// <param name="sort_mark"></param>
        /// <returns></returns>
        private bool IsMarkCenterSameAsPrefix(string sort_mark)
        {
            // Accepts both orders of prefix and bracket for this style. Callers pair it with the
            // square bracket '[' and flag 2.
            if (sort_mark.Equals(ComboTubeMarkSort.MarkOffsetPrefixBracketsMiddle) ||
                    sort_mark.Equals(ComboTubeMarkSort.MarkOffsetBracketsMiddlePrefix))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断标记分割是否为圆括号类型
        /// </summary>
        /// <param name="sort_mark"></param>
        /// <returns></returns>
        private bool IsMarkAboveSameAsPrefix(string sort_mark)
        {
            // Accepts both orders of prefix and bracket for this style. Callers pair it with the
            // round bracket '(' and flag 1.
            if (sort_mark.Equals(ComboTubeMarkSort.MarkOffsetPrefixBracketsDown) ||
                    sort_mark.Equals(ComboTubeMarkSort.MarkOffsetBracketsDownPrefix))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 编译管底标高
        /// </summary>
        /// <param name="duct"></param>
        private void SetTagGroundHeight(Duct duct)
        {
            // Writes three heights in internal feet. With a level value of 10 and a duct height of
            // 1: D_Refer_Height 10.5, D_Cur_BottomLv 10, D_Cur_TopLv 11. A missing or read-only
            // parameter is skipped.
            Parameter para = duct.GetParameter("D_Refer_Height");
            double height = 0;
            if (para != null && !para.IsReadOnly)
            {
                height = GetLevelValue(duct) + new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(duct).GetHeightOrDiameter() / 2;

                para.Set(height);
                Par_ParaValueSet(para, height);
            }

            //D_Cur_BottomLv
            para = duct.GetParameter("D_Cur_BottomLv");
            if (para != null && !para.IsReadOnly)
            {
                height = GetLevelValue(duct);

                para.Set(height);
                Par_ParaValueSet(para, height);

            }

            para = duct.GetParameter("D_Cur_TopLv");
            if (para != null && !para.IsReadOnly)
            {
                height = GetLevelValue(duct) + new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(duct).GetHeightOrDiameter();
                para.Set(height);
                Par_ParaValueSet(para, height);
            }
            // Regenerates so that later reads of the document, such as tag text, reflect the new
            // height values.
            Doc.Regenerate();
        }
        /// <summary>
        /// 参数赋值
        /// </summary>
        /// <param name="para"></param>
        /// <param name="height"></param>
        private void Par_ParaValueSet(Parameter para, double height)
        {
            // Writes only when the parameter exists and is writable.
            if (para != null && !para.IsReadOnly)
            {
                para.Set(height);
            }
        }

        /// <summary>
        /// 得到标高
        /// </summary>
        /// <returns></returns>
        private double GetLevelValue(Duct pipe)
        {
            // Duct level offset plus the reference level's elevation, in feet.
            return pipe.LevelOffset + pipe.ReferenceLevel.Elevation;
        }

        /// <summary>
        /// 设置标记
        /// </summary>
        /// <param name="pipe">管道</param>
        /// <param name="project_StartOrEnd">标记偏移向量</param>
        /// <param name="tag">返回第一个标记</param>
        /// <param name="globpt">标记基点</param>
        /// <param name="tag1">返回第二个标记</param>
        /// <returns>标记名</returns>
        private FamilySymbol FamilySymbolSetTag(Duct pipe, List<XYZ> project_StartOrEnd, ref IndependentTag tag, XYZ globpt, ref IndependentTag tag1)
        {
            // Places the tags for one duct at globpt plus offsets from project_StartOrEnd. The
            // three branches cover every checkbox combination: both groups give two tags, air or
            // speed only gives one output tag, and composition only or nothing gives one
            // composition tag. The return is the composition symbol, or the output symbol in the
            // second case. A symbol GetDuctTagByName cannot find ends in a NullReferenceException
            // at ChangeTypeId.
            FamilySymbol ds = null;

            if ((frm.chbCode.Checked || frm.chbSize.Checked || frm.chbLevel.Checked) && (frm.chbAir.Checked || frm.chbSpeed.Checked))
            {
                ds = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                       GetCompositionFamilyName(), GetCompositionTagName(), frm.MarkSetting.Splite == "底" ? true : false);
                XYZ offsetComposition = new XYZ();
                XYZ offsetOutput = new XYZ();
                // In line mode project_StartOrEnd supplies two entries, one per tag; in every
                // other mode only index 0 exists.
                if (frm.rboLine.Checked && frm.rboLine.Enabled)
                {
                    offsetComposition = project_StartOrEnd[0];
                    offsetOutput = project_StartOrEnd[1];
                }
                else
                {
                    double width1 = 0, height1 = 0;
                    GetPipeTagWidthAndHeight("VELVIREX-GJGC", Doc, ref width1, ref height1);
                    // The measured height is divided by 304.8, the millimetres in a foot, to give
                    // a Revit length. With font height 3, view scale 100 and a non-2016 document,
                    // height1 = 2 × 0.77193 × 100 × 3 ≈ 463.16, which is about 1.52 ft.
                    height1 = height1 / 304.8;
                    double alph = 2;
                    double B = 1;
                    // On-line mode centres the pair on the base point. The composition tag sits
                    // half a text height along the offset direction and the output tag half a
                    // height against it, so they are one height apart. If none of the three radio
                    // buttons is checked, both offsets stay zero.
                    if (frm.rboOnLine.Checked)
                    {
                        alph = 0.5;
                        B = -0.5;
                        offsetComposition = alph * height1 * project_StartOrEnd[0].Normalize();
                        offsetOutput = B * height1 * project_StartOrEnd[0].Normalize();
                    }
                    else if (frm.rboUpLine.Checked)
                    {
                        // Above-line mode keeps the output tag at the computed offset and moves
                        // the composition tag one text height further out; below-line mode swaps
                        // the two.
                        offsetComposition = B * project_StartOrEnd[0] + height1 * project_StartOrEnd[0].Normalize();
                        offsetOutput = B * project_StartOrEnd[0];
                    }
                    else if (frm.rboDownLine.Checked)
                    {
                        offsetComposition = B * project_StartOrEnd[0];
                        offsetOutput = B * project_StartOrEnd[0] + height1 * project_StartOrEnd[0].Normalize();
                    }
                }
                // ds1 is the air/speed output type, always looked up with isSplit false.
                FamilySymbol ds1 = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                   GetCompositionFamilyName(), GetOutputTagName(), false);
                // Both tags start with the category's default type and are switched to ds and ds1
                // just below.
                IndependentTag compositionTag = RevitAPI2016.RevitVersionExtension.NewTag(Doc, Doc.ActiveView, new Reference(pipe), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal,
                                                   globpt + offsetComposition);
                IndependentTag outputTag = RevitAPI2016.RevitVersionExtension.NewTag(Doc, Doc.ActiveView, new Reference(pipe), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal,
                                                    globpt + offsetOutput);
                compositionTag.ChangeTypeId(ds.Id);
                outputTag.ChangeTypeId(ds1.Id);
                LogicHelp.WriteMarkInfoToElement(compositionTag, WELROREN.Utils.MarkType.DuctTag);
                LogicHelp.WriteMarkInfoToElement(outputTag, WELROREN.Utils.MarkType.DuctTag);
                // tag receives the tag with the longer text and tag1 the other one. On equal
                // length, tag is the output tag, since the comparison is strict.
                tag = compositionTag.TagText.Length > outputTag.TagText.Length ? compositionTag : outputTag;
                tag1 = tag.Id.IntegerValue.Equals(compositionTag.Id.IntegerValue) ? outputTag : compositionTag;
            }
            else if (!frm.chbCode.Checked && !frm.chbSize.Checked && !frm.chbLevel.Checked && (frm.chbAir.Checked || frm.chbSpeed.Checked))
            {
                XYZ offsetOutput = project_StartOrEnd[0];
                // Output only: the offset is dropped in on-line mode so the tag sits on the base
                // point; otherwise the computed offset is kept.
                if (!frm.rboLine.Checked)
                {
                    if (frm.rboOnLine.Checked)
                    {
                        offsetOutput = new XYZ();
                    }
                }
                ds = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                    GetCompositionFamilyName(), GetOutputTagName(), false);
                tag = RevitAPI2016.RevitVersionExtension.NewTag(Doc, Doc.ActiveView, new Reference(pipe), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal,
                    globpt + offsetOutput);
                tag.ChangeTypeId(ds.Id);
                LogicHelp.WriteMarkInfoToElement(tag, WELROREN.Utils.MarkType.DuctTag);
            }
            else if (!(frm.chbCode.Checked || frm.chbSize.Checked || frm.chbLevel.Checked || frm.chbAir.Checked || frm.chbSpeed.Checked)
                || ((frm.chbCode.Checked || frm.chbSize.Checked || frm.chbLevel.Checked) && (!frm.chbAir.Checked && !frm.chbSpeed.Checked)))
            {
                // Composition only, or no checkbox ticked. In the second case the type name from
                // GetCompositionTagName is 无标记（异常）, and it resolves only if a type of that name
                // exists.
                XYZ offsetComposition = project_StartOrEnd[0];
                if (!frm.rboLine.Checked)
                {
                    if (frm.rboOnLine.Checked)
                    {
                        offsetComposition = new XYZ();
                    }
                }
                ds = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                     GetCompositionFamilyName(), GetCompositionTagName(), frm.MarkSetting.Splite == "底" ? true : false);
                tag = RevitAPI2016.RevitVersionExtension.NewTag(Doc, Doc.ActiveView, new Reference(pipe), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal,
                    globpt + offsetComposition);
                tag.ChangeTypeId(ds.Id);
                LogicHelp.WriteMarkInfoToElement(tag, WELROREN.Utils.MarkType.DuctTag);
            }

            return ds;
        }


        /// <summary>
        /// 获取字体宽高，使用截取字符数的方法
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="text"></param>
        /// <param name="textSize"></param>
        /// <param name="widthCoefficient"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void GetTextWidthAndHeight(Document doc, string text, double textSize, double widthCoefficient, ref double width, ref double height)
        {
            // Estimates text size from the byte count of the string, not from glyph metrics. The
            // ratio depends only on whether the document reports version 2016.
            double fontRatio = 0;
            if (RevitVersion.GetVersionNumber(doc) == "2016")
            {
                fontRatio = 0.57997;
            }
            else
            {
                fontRatio = 0.77193;
            }
            // Counts bytes under the system's default encoding, so with a double-byte code page
            // each CJK character counts twice.
            int length = System.Text.Encoding.Default.GetBytes(text).Length;
            width = fontRatio * doc.ActiveView.Scale * textSize * widthCoefficient * length;
            // Height reduces to 2 × fontRatio × scale × textSize and does not depend on the text.
            // Example: 13 ASCII characters, scale 100, size 3, coefficient 0.7 and the non-2016
            // ratio give width ≈ 2107.37 and height ≈ 463.16. Empty text gives width 0 and height
            // NaN from 0/0.
            height = width / widthCoefficient / length * 2;
        }

        /// <summary>
        /// 得到文字的宽高
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public void GetPipeTagWidthAndHeight(string text, Document doc, ref double width, ref double height)
        {
            // These locals hide the fields of the same names, so the size always comes from
            // GetFontSetting's fixed defaults, not from the constructor arguments.
            CommonFont commFont = GetFontSetting();
            double fontHigtht = commFont.FontHeight;
            double fontWidth = commFont.FontGWRotia;
            GetTextWidthAndHeight(doc, text, fontHigtht, fontWidth, ref width, ref height);
        }

        /// <summary>
        /// 获取组合标记类型名称
        /// </summary>
        /// <returns></returns>
        private string GetCompositionTagName()
        {
            // Builds the tag type name from the three composition checkboxes. Names containing 标高
            // get the level kind from FnGetProjectFamilyName as a suffix. Example: size and level
            // ticked with 绝对标高 selected give 尺寸_标高绝对标高. All eight combinations are covered, and
            // the empty one gives 无标记（异常）.
            string resultText = "";
            if (frm.chbCode.Checked && frm.chbSize.Checked && frm.chbLevel.Checked)
            {
                resultText = "尺寸_代号_标高" + FnGetProjectFamilyName();
            }
            else if (!frm.chbCode.Checked && frm.chbSize.Checked && frm.chbLevel.Checked)
            {
                resultText = "尺寸_标高" + FnGetProjectFamilyName();
            }
            else if (frm.chbCode.Checked && !frm.chbSize.Checked && frm.chbLevel.Checked)
            {
                resultText = "代号_标高" + FnGetProjectFamilyName();
            }
            else if (frm.chbCode.Checked && frm.chbSize.Checked && !frm.chbLevel.Checked)
            {
                resultText = "尺寸_代号";
            }
            else if (frm.chbCode.Checked && !frm.chbSize.Checked && !frm.chbLevel.Checked)
            {
                resultText = "代号";
            }
            else if (!frm.chbCode.Checked && frm.chbSize.Checked && !frm.chbLevel.Checked)
            {
                resultText = "尺寸";
            }
            else if (!frm.chbCode.Checked && !frm.chbSize.Checked && frm.chbLevel.Checked)
            {
                resultText = "标高" + FnGetProjectFamilyName();
            }
            else if (!frm.chbCode.Checked && !frm.chbSize.Checked && !frm.chbLevel.Checked)
            {
                resultText = "无标记（异常）";
            }

            return resultText;
        }
        /// <summary>
        /// 获取项目级别
        /// </summary>
        /// <returns></returns>
        private string FnGetProjectFamilyName()
        {
            // Maps the level combo's selected item to one of three names. An unknown item, or a
            // null SelectedItem whose ToString throws, falls back to 地标高.
            string str = "";
            try
            {
                if (frm.cbmLevel.SelectedItem.ToString() == "地标高")
                {
                    str = "地标高";
                }
                else if (frm.cbmLevel.SelectedItem.ToString() == ("绝对标高"))
                {
                    str = "绝对标高";
                }
                else if (frm.cbmLevel.SelectedItem.ToString() == "相对标高")
                {
                    str = "相对标高";
                }
                else
                {
                    str = "地标高";
                }
            }
            catch (Exception)
            {
                str = "地标高";
            }
            return str;
        }
        /// <summary>
        /// 获取项目标记标记类型
        /// </summary>
        /// <returns></returns>
        private string GetOutputTagName()
        {
            // Type name for the air/speed tag. It is empty when neither box is ticked, and
            // GetTagTextLength treats that as having no output type.
            string tagName = "";
            if (!frm.chbAir.Checked && !frm.chbSpeed.Checked)
            {
                tagName = "";
            }
            else
            {
                if (frm.chbAir.Checked && frm.chbSpeed.Checked)
                    tagName = "量_压_Revit";
                else if (frm.chbAir.Checked && !frm.chbSpeed.Checked)
                    tagName = "量_Revit";
                else if (!frm.chbAir.Checked && frm.chbSpeed.Checked)
                    tagName = "压_Revit";
            }

            return tagName;
        }

        /// <summary>
        /// 获取组合标记族名称
        /// </summary>
        /// <returns></returns>
        private string GetCompositionFamilyName()
        {
            //组成部分标记族名
            string tagName = "";
            // The family name combines three choices. Content 水管管径 selects the 公 families and any
            // other content the 标高 families. A 无 suffix picks a variant from the length of
            // frm.commFont.Presice, and MarkAbove picks the 上 or 下 form. Example: 水管管径, suffix 无,
            // a Presice of length 4 and split 底 give 上-公-1X2.
            if (frm.MarkSetting.MarkContent == ("水管管径"))
            {
                if (frm.MarkSetting.OffsetSuffix == "无")
                {
                    // Only a precision string of exactly 4 characters picks the 1X2 variant; any
                    // other length picks 2X2.
                    if (frm.commFont.Presice.Length == 4)
                    {
                        if (MarkAbove())
                        {
                            tagName = "上-公-1X2";
                        }
                        else
                        {
                            tagName = "下-公-1X2";
                        }
                    }
                    else
                    {
                        if (MarkAbove())
                        {
                            tagName = "上-公-2X2";
                        }
                        else
                        {
                            tagName = "下-公-2X2";
                        }
                    }
                }
                else
                {
                    if (MarkAbove())
                    {
                        tagName = "上-公-1";
                    }
                    else
                    {
                        tagName = "下-公-1";
                    }
                }
            }
            else
            {
                if (frm.MarkSetting.OffsetSuffix == "无")
                {
                    // Here the threshold is 5 characters: exactly 5 gives 1X, any other length
                    // gives 2X. When a suffix is set, the 1X form is used regardless of precision.
                    if (frm.commFont.Presice.Length == 5)
                    {
                        if (MarkAbove())
                        {
                            tagName = "上-标高-1X";
                        }
                        else
                        {
                            tagName = "下-标高-1X";
                        }
                    }
                    else
                    {
                        if (MarkAbove())
                        {
                            tagName = "上-标高-2X";
                        }
                        else
                        {
                            tagName = "下-标高-2X";
                        }
                    }
                }
                else
                {
                    if (MarkAbove())
                    {
                        tagName = "上-标高-1X";
                    }
                    else
                    {
                        tagName = "下-标高-1X";
                    }
                }
            }
            return tagName;
        }

        /// <summary>
        /// 判断是否是标记线上,分割符为底
        /// </summary>
        /// <returns></returns>
        private bool MarkAbove()
        {
            // True only for the exact split value 底. Every other value, including the bracket
            // styles, yields the 下 family.
            return frm.MarkSetting.Splite.Equals("底");
        }

        /// <summary>
        /// 取到项目中特定的类型，并且将其转换为列表
        /// </summary>
        public List<Element> GetElementByCategory(Document doc, Type type, BuiltInCategory builtInCategory)
        {
            // Collects every element of the given class and category in the document.
            // GetDuctTagByName calls it with FamilySymbol and OST_DuctTags to list the loaded tag
            // types.
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            return fec.OfClass(type).OfCategory(builtInCategory).ToElements().ToList();
        }
        /// <summary>
        /// 获取风管的标记
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="familyName"></param>
        /// <param name="symbolName"></param>
        /// <param name="isSplit"></param>
        /// <returns></returns>
        public FamilySymbol GetDuctTagByName(string typeName, string familyName, string symbolName, bool isSplit = false)
        {
            // Finds a duct tag type by family and type name, first among loaded types and then by
            // loading the family file. Returns null when neither gives a match. It also returns
            // null when the load throws or leaves no family, since those exceptions are swallowed.
            FamilySymbol fs = null;
            // With isSplit set, 下 family names are swapped for their 上 forms before any lookup;
            // for example, 下-公-1X2 becomes 上-公-1X2.
            if (familyName == "下-公-1X2" && isSplit)
            {
                familyName = "上-公-1X2";
            }
            else if (familyName == "下-标高-2X" && isSplit)
            {
                familyName = "上-标高-2X";
            }
            else if (familyName == "下-公-2X2" && isSplit)
            {
                familyName = "上-公-2X2";
            }
            else if (familyName == "下-标高-1X" && isSplit)
            {
                familyName = "上-标高-1X";
            }
            else if (familyName == "下-标高-2X" && isSplit)
            {
                familyName = "上-标高-1X";
            }
            // The file is expected at Product.FamilyLocation, then a 2016 folder, then a folder
            // named by typeName, then the family name plus .rfa.
            string path = System.IO.Path.Combine(Product.FamilyLocation, "2016", typeName, familyName + ".rfa");
            // Family names are compared with the part of familyName before its first '.', or with
            // the whole familyName when it has no '.'.
            string familyStem = familyName.Split('.')[0];
            Family f = null;
            bool valid = false;
            SubTransaction sa12 = null;
            try
            {
                //先检查当前文档
                List<Element> ducttags = GetElementByCategory(Doc, typeof(FamilySymbol), BuiltInCategory.OST_DuctTags);
                // The first loaded type whose family name equals the stem and whose own name
                // equals symbolName is returned at once, and no file is loaded.
                foreach (Element d in ducttags)
                {
                    if (((d as FamilySymbol).Family).Name == familyStem)
                    {
                        if (d.Name == symbolName)
                        {
                            fs = d as FamilySymbol;
                            return fs;
                        }
                    }
                }
                //不存在则加载
                sa12 = new SubTransaction(Doc);
                // LoadFamily runs in its own SubTransaction, which requires an open outer
                // Transaction. The finally block rolls it back if an exception left it started.
                sa12.Start();
                valid = Doc.LoadFamily(path, out f);
                sa12.Commit();
                // If LoadFamily left f null, this line throws. The exception is swallowed, f stays
                // null, and the method returns null.
                if (!f.IsValidObject) { return null; }
            }
            catch (Exception) { }
            finally
            {
                if (sa12 != null && sa12.GetStatus() != TransactionStatus.Committed && sa12.GetStatus() != TransactionStatus.RolledBack)
                {
                    sa12.RollBack();
                }
            }
            if (f != null)
            {
                // Searches the loaded family's types by the same stem and type name; no match
                // leaves the result null.
                List<FamilySymbol> fss = f.GetSymbols();
                foreach (FamilySymbol _fs in fss)
                {
                    if (_fs.Family.Name == familyStem)
                    {
                        if (_fs.Name == symbolName)
                        {
                            fs = _fs;
                            break;
                        }
                    }
                }
            }
            return fs;
        }
        /// <summary>
        /// 得到方向向量，需要根据项目中不同的类型进行分解
        /// </summary>
        /// <param name="pipe">管道</param>
        /// <param name="pd">方向向量</param>
        /// <param name="width">返回标记文字的宽度</param>
        /// <returns></returns>
        private List<XYZ> project_StartOrEnd(JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> pipe, DirectionVector pd, ref double width)
        {
            //修改标记的方向向量
            FamilySymbol ds = null;
            // Computes where tags go relative to the base point. It first measures the text a tag
            // on this duct would show, using a temporary tag at the origin. The tag's type is the
            // output type when air or speed is ticked and the composition type otherwise.
            ds = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                   GetCompositionFamilyName(), GetCompositionTagName(), frm.MarkSetting.Splite == "底" ? true : false);
            FamilySymbol ds1 = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                GetCompositionFamilyName(), GetOutputTagName(), false);
            IndependentTag tag1 = RevitAPI2016.RevitVersionExtension.NewTag(Doc, Doc.ActiveView, new Reference(pipe.Piping), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal,
                                                new XYZ(0, 0, 0));
            tag1.ChangeTypeId(ds.Id);

            if ((frm.chbCode.Checked || frm.chbSize.Checked || frm.chbLevel.Checked) && (frm.chbAir.Checked || frm.chbSpeed.Checked))
            {
                tag1.ChangeTypeId(ds1.Id);
            }
            else if (frm.chbCode.Checked == false && frm.chbSize.Checked == false && frm.chbLevel.Checked == false && (frm.chbAir.Checked == true || frm.chbSpeed.Checked == true))
            {
                tag1.ChangeTypeId(ds1.Id);
            }
            else if (!(frm.chbCode.Checked || frm.chbSize.Checked || frm.chbLevel.Checked || frm.chbAir.Checked || frm.chbSpeed.Checked)
                || ((frm.chbCode.Checked || frm.chbSize.Checked || frm.chbLevel.Checked) && (!frm.chbAir.Checked && !frm.chbSpeed.Checked)))
            {
                tag1.ChangeTypeId(ds.Id);
            }

            double height = 0;
            double wTemp = 0;
            MarkOperation markOperation = new MarkOperation();
            markOperation.GetTagTextWidthAndHeight(tag1.TagText, Doc, ref wTemp, ref height);
            width = WELROREN.Utils.LogicHelp.GetWidthByRevitVersion(Doc, wTemp);
            // The text width from MarkOperation is adjusted by GetWidthByRevitVersion, then scaled
            // by the lead ratio, 100 over the view scale, and 0.95. Example: adjusted width 200,
            // LeadRotia 1.1 and scale 100 give 200 × 1.1 × 100 / 100 × 0.95 = 209.
            width = width * frm.commFont.LeadRotia * 100 / Doc.ActiveView.Scale * 0.95;
            // The temporary tag is deleted in the current transaction rather than rolled back, so
            // this method needs an open Transaction.
            Doc.Delete(tag1.Id);

            List<XYZ> result = new List<XYZ>();

            // Line mode returns two vectors for the two stacked tags: half the text width along
            // pd.HorizontalVector, plus and minus a vertical offset. pd must be non-null here.
            // Every other mode returns one vector.
            if (frm.rboLine.Checked && frm.rboLine.Enabled)
            {
                int i = GetTagTextLength(pipe);
                // The vertical offset is the lead distance plus a quarter of the text height plus
                // 10, in millimetres, turned into feet. Example: LeadDistance 2 and height 100
                // give (2 + 25 + 10) / 304.8 ≈ 0.121 ft. It is flipped so its Y is not negative,
                // and when Y is near zero so its X is not positive.
                XYZ offs = (frm.commFont.LeadDistance + 0.5 * height / 2 + 10) / 304.8 * pd.VerticalVector;
                if (offs.Y < 0)
                {
                    offs = -offs;
                }
                else if (Math.Abs(offs.Y) < 0.001)
                {
                    if (offs.X > 0)
                    {
                        offs = -offs;
                    }
                }
                // Half the text width is scaled by view scale over 100 and converted from
                // millimetres to feet, then shifted by the vertical offset. The second entry takes
                // the opposite vertical side.
                result.Add(width / 2 * pd.HorizontalVector * (Convert.ToDouble(Doc.ActiveView.Scale) / 100) / 304.8 + offs);
                result.Add(width / 2 * pd.HorizontalVector * (Convert.ToDouble(Doc.ActiveView.Scale) / 100) / 304.8 - offs);
            }
            else
            {
                // Outside line mode the offset is perpendicular to the duct. frontDet comes from
                // the duct's direction. The distance is half the duct width or diameter plus the
                // tube distance, a quarter of the text height and a margin, converted to feet.
                XYZ fitGlobal = pipe.GetProject(GlobalPoint);
                XYZ verDet = (pipe.EndConnector.Origin - pipe.StartConnector.Origin).Normalize();
                XYZ frontDet = RevitToolsHelp.GetVectorByHorizontal(verDet);
                //剖面判断，如果是剖面上的风管，我们需要修改frontDet的方向
                if (UiDoc.ActiveView.ViewType == ViewType.Section)
                {
                    // In a section view the offset points straight up along Z and uses a 10 mm
                    // margin. Below-line mode points it downward, and every other mode points it
                    // upward.
                    int direction = 1;
                    Parameter drilLoc = UiDoc.ActiveView.get_Parameter(BuiltInParameter.ELEV_HEAD_DIR);
                    direction = drilLoc.AsInteger();
                    frontDet = new XYZ(0, 0, 1);
                    double offsetLen = pipe.GetWeightOrDiameter() / 2 + (frm.commFont.TubeDistance + 0.5 * height / 2 + 10) / 304.8;
                    if (frm.rboUpLine.Checked)
                    {
                        result.Add(offsetLen * frontDet);
                    }
                    else if (frm.rboDownLine.Checked)
                    {
                        result.Add(-offsetLen * frontDet);
                    }
                    else
                        result.Add(offsetLen * frontDet);
                }
                else
                {
                    // In plan, the perpendicular is flipped so it never points toward lower Y.
                    // When its Y change over twice its length is within 1e-5, it is flipped so it
                    // does not point toward positive X.
                    if (fitGlobal.Y > (fitGlobal + frontDet * 2).Y && Math.Abs(fitGlobal.Y - (fitGlobal + frontDet * 2).Y) > 0.00001)
                    {
                        frontDet = -1 * frontDet;
                    }
                    else if (Math.Abs(fitGlobal.Y - (fitGlobal + frontDet * 2).Y) < 0.00001)
                    {
                        if (frontDet.X > 0)
                        {
                            frontDet = -1 * frontDet;
                        }
                    }

                    // Example: duct width 1 ft, TubeDistance 2 and text height 100 give 0.5 + (2 +
                    // 25 + 20) / 304.8 ≈ 0.654 ft. Below-line mode negates the vector.
                    double offsetLen = pipe.GetWeightOrDiameter() / 2 + (frm.commFont.TubeDistance + 0.5 * height / 2 + 20) / 304.8;
                    if (frm.rboUpLine.Checked)
                    {
                        result.Add(offsetLen * frontDet);
                    }
                    else if (frm.rboDownLine.Checked)
                    {
                        result.Add(-offsetLen * frontDet);
                    }
                    else
                        result.Add(offsetLen * frontDet);
                }
            }
            // Callers read index 1 only in line mode, the one case that adds two entries.
            return result;
        }

        //此函数作用为得到标记的长度，比较管子的尺寸标记和压力风量标记的长度，得到最长的长度
        /// <summary>
        /// 得到标记文本的最大长度
        /// </summary>
        /// <param name="pipe">管道</param>
        /// <returns></returns>
        private int GetTagTextLength(JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> pipe)
        {
            // Returns the longer character count of the composition text and the output text for
            // the duct. Both are read from one temporary tag whose type is switched in turn and
            // then deleted, so an open Transaction is needed. Example: composition text of 8
            // characters and output text of 11 give 11.
            FamilySymbol fs1 = (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
              GetCompositionFamilyName(), GetCompositionTagName(), false);
            // No output type is looked up when GetOutputTagName is empty, so an unticked air/speed
            // pair adds nothing to the comparison.
            FamilySymbol fs2 = string.IsNullOrEmpty(GetOutputTagName()) ? null : (FamilySymbol)GetDuctTagByName(RevitType.DuctType,
                GetCompositionFamilyName(), GetOutputTagName(), false);
            IndependentTag tag1 = RevitAPI2016.RevitVersionExtension.NewTag(Doc, Doc.ActiveView, new Reference(pipe.Piping), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal,
                                                new XYZ());
            int length = 2;
            if (fs1 != null)
            {
                tag1.ChangeTypeId(fs1.Id);
                // A missing composition type or an empty composition text gives a starting length
                // of 2.
                length = tag1.TagText.Length > 0 ? tag1.TagText.Length : 2;
            }

            if (fs2 != null)
            {

                tag1.ChangeTypeId(fs2.Id);
                length = tag1.TagText.Length > length ? tag1.TagText.Length : length;
            }

            Doc.Delete(tag1.Id);
            return length;
        }
        #endregion

    }
}
