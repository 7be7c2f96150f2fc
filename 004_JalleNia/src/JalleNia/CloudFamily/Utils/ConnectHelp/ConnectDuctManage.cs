/*
 * Supports a Windows Forms dialog for connecting Revit ducts and then applies the chosen fitting
 * to ducts in the model. Each button's Tag holds a ConnectDuctStyle name, which GetConnectStyle
 * and the GetButtonByConnStyle methods translate in either direction. The text-box helpers read or
 * pick inputs in top-to-bottom order by Y position. Fixed tables map a style to fitting family
 * names and preview image names, and GetConnDuctStyle searches those tables in reverse to find the
 * style for a family name. GetFamilySymbol finds a symbol in the document or loads its .rfa file
 * inside a SubTransaction, and SetDuctReduceFitting picks a symbol from the duct shape and applies
 * it to every duct.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System.Drawing;
using System.IO;
using Color = System.Drawing.Color;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// Has no fields, so each call depends only on its arguments and the controls or document
    /// passed in; the tables are rebuilt on every call.
    /// </summary>
    public class ConnectDuctManage
    {

        /// <summary>
        /// Simulates a user choosing the button: it raises the button's Click handlers first, then
        /// makes it the selected and focused control.
        /// </summary>
        public void SelectButton(Button button)
        {
            // Click comes first so that its handlers, such as recolouring or enabling text boxes,
            // run before focus moves to the button.
            button.PerformClick();
            button.Select();
            button.Focus();
        }

        /// <summary>
        /// 把选中按钮涂色为浅蓝色，其他按钮上本身的颜色
        /// </summary>
        /// <param name="gBox"></param>
        /// <param name="button"></param>
        public void ChangeButtnBackColor(GroupBox gBox, Button button)
        {
            // The group box's own background is the colour every unselected button goes back to.
            Color c = gBox.BackColor;
            // Looks only at direct children; buttons inside nested group boxes are left as they
            // are (ChangeButtnBackColor2 covers one nested level).
            foreach (var item in gBox.Controls)
            {
                Button b = item as Button;
                if (b == null)
                {
                    continue;
                }
                // Every button is reset first, so the one highlighted on the previous call loses
                // its blue.
                b.BackColor = c;
                if (b == button)
                {
                    b.BackColor = Color.LightSkyBlue;
                }
            }
        }

        /// <summary>
        /// 把选中按钮涂色为浅蓝色，其他按钮上本身的颜色
        /// </summary>
        /// <param name="gBox"></param>
        /// <param name="button"></param>
        public void ChangeButtnBackColor2(GroupBox gBox, Button button)
        {
            // Same reset-then-highlight as ChangeButtnBackColor, but it also reaches buttons one
            // level down inside child group boxes.
            Color c = gBox.BackColor;
            foreach (var item in gBox.Controls)
            {
                // Nested buttons are reset to the outer gBox colour, not to the colour of the
                // inner box that holds them; deeper levels are not visited.
                if (item is GroupBox)
                {
                    GroupBox g2 = item as GroupBox;
                    foreach (var item1 in g2.Controls)
                    {
                        Button b = item1 as Button;
                        if (b == null)
                        {
                            continue;
                        }
                        b.BackColor = c;
                        if (b == button)
                        {
                            b.BackColor = Color.LightSkyBlue;
                        }
                    }


                }
                else if (item is Button)
                {
                    Button b = item as Button;
                    if (b == null)
                    {
                        continue;
                    }
                    b.BackColor = c;
                    if (b == button)
                    {
                        b.BackColor = Color.LightSkyBlue;
                    }

                }
            }
        }

        /// <summary>
        /// 获取按钮所在group的textBox控件列表
        /// </summary>
        /// <param name="gBox"></param>
        /// <param name="button"></param>
        public List<string> GetGroupboxTextBoxList(GroupBox gBox, Button button)
        {
            // Results come out ordered by on-screen vertical position, not by the order of the
            // Controls collection.
            List<string> strValueList = new List<string>();
            // Keyed by Location.Y so that enumeration is ascending: text boxes at Y=40 with "200"
            // and Y=10 with "150" give ["150", "200"].
            SortedDictionary<int, string> dic = new SortedDictionary<int, string>();
            foreach (var item in gBox.Controls)
            {
                // Only child group boxes are searched; text boxes placed directly on gBox are
                // ignored here (GetGroupboxTextBoxList2 reads those).
                if (!(item is GroupBox))
                {
                    continue;
                }
                // Contains checks direct children only, so the box that qualifies is the one that
                // is the button's parent.
                if (!(item as GroupBox).Controls.Contains(button))
                {
                    continue;
                }

                foreach (var item1 in (item as GroupBox).Controls)
                {
                    if (item1 is TextBox)
                    {
                        TextBox tb = item1 as TextBox;

                        // Two text boxes with the same Y make Add throw ArgumentException, so
                        // inputs in one box must sit on distinct rows.
                        dic.Add(tb.Location.Y, tb.Text);
                    }
                }
            }
            foreach (var item in dic)
            {
                strValueList.Add(item.Value);
            }
            // Empty list when no child group box directly contains the button.
            return strValueList;
        }

        /// <summary>
        /// 获取切换连接形式时，第一个参数为空的控件，返回空或者控件
        /// </summary>
        /// <param name="gBox"></param>
        /// <param name="button"></param>
        public TextBox GetTextNullTextBox(GroupBox gBox, Button button)
        {
            // Finds the top-most empty text box in the button's group, for example so the caller
            // can focus it when the connection style changes.
            SortedDictionary<int, TextBox> dic = new SortedDictionary<int, TextBox>();
            foreach (var item in gBox.Controls)
            {
                if (!(item is GroupBox))
                {
                    continue;
                }
                if (!(item as GroupBox).Controls.Contains(button))
                {
                    continue;
                }

                foreach (var item1 in (item as GroupBox).Controls)
                {
                    if (item1 is TextBox)
                    {
                        TextBox tb = item1 as TextBox;
                        // Only an exactly empty string counts; a box holding spaces is treated as
                        // filled.
                        if (tb.Text == "")
                        {
                            // Only empty boxes are added, so a duplicate Y throws only when two
                            // empty boxes share a row.
                            dic.Add(tb.Location.Y, tb);
                        }
                    }
                }
            }
            // SortedDictionary enumerates by ascending key, so the first item is the empty box
            // with the smallest Y, which the loop returns at once.
            foreach (var item in dic)
            {
                return item.Value;
            }
            // Null when the group has no empty text box or no child group box contains the button.
            return null;
        }

        /// <summary>
        /// 获取按钮所在group的textBox控件列表
        /// </summary>
        /// <param name="gBox"></param>
        /// <param name="button"></param>
        public List<string> GetGroupboxTextBoxList2(GroupBox gBox, Button button)
        {
            List<string> strValueList = new List<string>();
            // Variant for a flat layout: reads the text boxes that are direct children of gBox,
            // with no button lookup.
            SortedDictionary<int, string> dic = new SortedDictionary<int, string>();
            foreach (var item in gBox.Controls)
            {
                if (item is TextBox)
                {
                    TextBox tb = item as TextBox;

                    // Same ordering by Y and the same exception on a duplicate Y as
                    // GetGroupboxTextBoxList.
                    dic.Add(tb.Location.Y, tb.Text);
                }
            }
            foreach (var item in dic)
            {
                strValueList.Add(item.Value);
            }
            return strValueList;
        }
        /// <summary>
        /// 获取切换连接形式时，第一个参数为空的控件，返回空或者控件
        /// </summary>
        /// <param name="gBox"></param>
        public TextBox GetTextNullTextBox2(GroupBox gBox)
        {
            // Flat-layout version of GetTextNullTextBox: the top-most empty text box directly on
            // gBox, or null.
            SortedDictionary<int, TextBox> dic = new SortedDictionary<int, TextBox>();
            foreach (var item in gBox.Controls)
            {
                if (item is TextBox)
                {
                    TextBox tb = item as TextBox;
                    if (tb.Text == "")
                    {
                        dic.Add(tb.Location.Y, tb);
                    }
                }
            }
            foreach (var item in dic)
            {
                return item.Value;
            }
            return null;
        }

        /// <summary>
        /// 获取连接形式
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public ConnectDuctStyle GetConnectStyle(Button button)
        {
            ConnectDuctStyle cds = ConnectDuctStyle.Empty;
            // The Tag must hold an exact, case-sensitive ConnectDuctStyle name; an unknown name
            // makes Enum.Parse throw and a null Tag throws at ToString, so the Empty default is
            // never what gets returned.
            cds = (ConnectDuctStyle)Enum.Parse(typeof(ConnectDuctStyle), button.Tag.ToString());
            return cds;
        }

        /// <summary>
        /// 根据连接形式，获取按钮
        /// </summary>
        /// <param name="connStyle"></param>
        /// <param name="gBox"></param>
        /// <returns></returns>
        public Button GetButtonByConnStyle(ConnectDuctStyle connStyle, GroupBox gBox)
        {
            // Reverse of GetConnectStyle: finds the direct child button whose Tag text equals the
            // enum name.
            Button button = null;
            foreach (var item in gBox.Controls)
            {
                Button b = item as Button;
                if (b == null)
                {
                    continue;
                }
                // Every button child must have a non-null Tag, or ToString throws before a match
                // is found.
                if (b.Tag.ToString() == connStyle.ToString())
                {
                    button = b;
                    break;
                }
            }
            // Null when no button carries the style.
            return button;
        }

        /// <summary>
        /// 根据连接形式，获取按钮
        /// </summary>
        /// <param name="connStyle"></param>
        /// <param name="gBox"></param>
        /// <returns></returns>
        public Button GetButtonByConnStyle2(ConnectDuctStyle connStyle, GroupBox gBox)
        {
            // Searches direct child buttons and the buttons inside child group boxes, one level
            // deep.
            Button button = null;
            foreach (var item in gBox.Controls)
            {
                if (item is GroupBox)
                {
                    GroupBox g2 = item as GroupBox;
                    foreach (var item1 in g2.Controls)
                    {
                        Button b = item1 as Button;
                        if (b == null)
                        {
                            continue;
                        }
                        if (b.Tag.ToString() == connStyle.ToString())
                        {
                            button = b;
                            // This break leaves only the inner loop, so the outer scan continues
                            // and a later match in another box, or a direct child button, replaces
                            // this result.
                            break;
                        }
                    }

                }
                else if (item is Button)
                {
                    Button b = item as Button;
                    if (b == null)
                    {
                        continue;
                    }
                    if (b.Tag.ToString() == connStyle.ToString())
                    {
                        button = b;
                        // A match among direct children ends the whole scan at once.
                        break;
                    }
                }
            }
            return button;
        }

        /// <summary>
        /// 设置相应按钮的spec参数文本框可编辑
        /// </summary>
        /// <param name="gBox"></param>
        /// <param name="button"></param>
        public void SetTextBoxEnabled(GroupBox gBox, Button button)
        {
            // Enables the text boxes of the child group box holding the button and disables those
            // in every other child group box, so only one set of inputs can be edited at a time.
            foreach (var item in gBox.Controls)
            {
                if (!(item is GroupBox))
                {
                    continue;
                }

                // Contains tests direct children, so a button nested deeper does not count as
                // belonging to this box.
                if ((item as GroupBox).Controls.Contains(button))
                {
                    foreach (var item1 in (item as GroupBox).Controls)
                    {
                        if (item1 is TextBox)
                        {
                            (item1 as TextBox).Enabled = true;
                        }
                    }
                }
                else
                {
                    // Text boxes placed directly on gBox are not touched by either branch.
                    foreach (var item2 in (item as GroupBox).Controls)
                    {
                        if (item2 is TextBox)
                        {
                            (item2 as TextBox).Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取管件名称
        /// </summary>
        /// <param name="connStyle"></param>
        /// <returns></returns>
        public string GetFittingName(ConnectDuctStyle connStyle)
        {
            // Gives one fitting family name per style; some styles share a name, and any style not
            // listed, Empty for example, returns "".
            string fittingName = "";
            switch (connStyle)
            {
                case ConnectDuctStyle.TShapeTee:
                    fittingName = "末端风口-圆形长颈";
                    break;
                case ConnectDuctStyle.RoundAngleTee:
                    fittingName = "变径三通 - 圆形";
                    break;
                case ConnectDuctStyle.RightAngleTee:
                    fittingName = "蝶阀对开";
                    break;
                case ConnectDuctStyle.IntubationTee:
                    fittingName = "蝶阀带拉杆";
                    break;
                case ConnectDuctStyle.YShapeTee:
                    fittingName = "风管三通 - 圆形";
                    break;
                case ConnectDuctStyle.CommonTee:
                    fittingName = "政管三通-圆形";
                    break;
                case ConnectDuctStyle.DiversionElbow:
                    fittingName = "政管三通-圆形";
                    break;
                case ConnectDuctStyle.SilencingElbow:
                    fittingName = "末端风口-标准版";
                    break;
                case ConnectDuctStyle.ArcElbow:
                    fittingName = "变径三通 - 圆形 - 普通 - 上下";
                    break;
                case ConnectDuctStyle.RoundAngleCross:
                    fittingName = "软接头-带帆布";
                    break;
                case ConnectDuctStyle.RightAngleCross:
                    fittingName = "政管三通-圆形";
                    break;
                case ConnectDuctStyle.IntubationCross:
                    fittingName = "软接头-连接件";
                    break;
                case ConnectDuctStyle.Side:
                    fittingName = "风口侧送";
                    break;
                case ConnectDuctStyle.Variable:
                    fittingName = "末端风口标准版-散风";
                    break;
                case ConnectDuctStyle.BackForth:
                    fittingName = "变径三通 - 圆形 - 普通 - 上下";
                    break;
                case ConnectDuctStyle.CircleSquare:
                    fittingName = "CircleSquare";
                    break;
                case ConnectDuctStyle.RightAngleTeeRound:
                    fittingName = "风管弯头 - 带边肋 - 圆形_3";
                    break;
                case ConnectDuctStyle.SlantingTeeRound:
                    fittingName = "变径三通 - 圆形";
                    break;
                case ConnectDuctStyle.CommonTeeRound:
                    fittingName = "政管三通-圆形";
                    break;
                case ConnectDuctStyle.ArcElbowRound:
                    fittingName = "变径三通 - 圆形 - 专业";
                    break;
                case ConnectDuctStyle.ShrimpElbowRound:
                    fittingName = "风管弯头 - 虾体圆形";
                    break;
                case ConnectDuctStyle.RoundAngleCorssRound:
                    fittingName = "软接头-带帆布";
                    break;
                case ConnectDuctStyle.IntubationCrossRound:
                    fittingName = "蝶阀带拉杆";
                    break;
                case ConnectDuctStyle.SlantingCrossRound:
                    fittingName = "风管四通 - 圆形";
                    break;
                case ConnectDuctStyle.SideRound:
                    fittingName = "风口侧送 - 圆形 - 普通";
                    break;
                case ConnectDuctStyle.VariableRound:
                    fittingName = "末端风口 - 散风";
                    break;
                case ConnectDuctStyle.BackForthRound:
                    fittingName = "变径三通 - 圆形 - 专业";
                    break;
                default:
                    break;
            }
            return fittingName;
        }

        /// <summary>
        /// 获取管件名称
        /// </summary>
        /// <param name="connStyle"></param>
        /// <returns></returns>
        public List<string> GetFittingNames(ConnectDuctStyle connStyle)
        {
            // Gives the candidate family names for a style, up to three; styles not listed give an
            // empty list rather than null.
            List<string> listFittingName = new List<string>();
            switch (connStyle)
            {
                case ConnectDuctStyle.TShapeTee:
                    listFittingName.Add("加压风口 - 长颈式 - 圆形");
                    listFittingName.Add("末端风口标准版");
                    listFittingName.Add("末端风口 - 排风");
                    break;
                case ConnectDuctStyle.RoundAngleTee:
                    listFittingName.Add("末端风口-圆形普通-散风 - 排风");
                    listFittingName.Add("末端风口-圆形普通-散风");
                    listFittingName.Add("风口侧送 - 圆形 - 普通");
                    break;
                case ConnectDuctStyle.RightAngleTee:
                    listFittingName.Add("蝶阀对开");
                    listFittingName.Add("方形300 - 挡烟垂壁");
                    listFittingName.Add("蝶阀C型阀 - 侧面专用");
                    break;
                case ConnectDuctStyle.IntubationTee:
                    listFittingName.Add("方形300 - 挡烟垂壁");

                    listFittingName.Add("蝶阀轻铝款");
                    listFittingName.Add("蝶阀短款");
                    break;
                case ConnectDuctStyle.YShapeTee:
                    listFittingName.Add("风管三通 - 圆形 - 专业 150");
                    listFittingName.Add("风管三通 - 圆形 - 专业 200");
                    listFittingName.Add("风管三通 - 圆形 - 专业 230");
                    break;
                case ConnectDuctStyle.CommonTee:
                    //变径三通
                    listFittingName.Add("变径三通 - 圆形 - 标准");
                    listFittingName.Add("变径三通 - 圆形 - 普通 - 上下");
                    listFittingName.Add("变径三通 - 圆形 - 普通 - Y型");
                    break;
                case ConnectDuctStyle.DiversionElbow:
                    //政管三通-圆形
                    listFittingName.Add("政管三通-圆形");
                    break;
                case ConnectDuctStyle.SilencingElbow:
                    //末端风口-标准版
                    listFittingName.Add("末端风口-标准版");
                    break;
                case ConnectDuctStyle.ArcElbow:
                    listFittingName.Add("变径三通 - 圆形 - 普通 - 上下");
                    break;
                case ConnectDuctStyle.RoundAngleCross:
                    //软接头-带帆布直径
                    listFittingName.Add("软接头-带帆布直径150长度100");
                    listFittingName.Add("软接头-带帆布直径150长度400");
                    listFittingName.Add("软接头-带帆布直径200长度100");
                    break;
                case ConnectDuctStyle.RightAngleCross:
                    listFittingName.Add("软接头-带帆布直径150长度300");
                    listFittingName.Add("软接头-带帆布直径150长度600");
                    listFittingName.Add("软接头-带帆布直径200长度200");
                    break;
                case ConnectDuctStyle.IntubationCross:
                    //软接头-连接件
                    listFittingName.Add("软接头-连接件直径200长度600");
                    listFittingName.Add("软接头-连接件直径300长度600");
                    listFittingName.Add("软接头-连接件直径350长度200");
                    break;
                case ConnectDuctStyle.Side:
                    //风口侧送
                    listFittingName.Add("风口侧送");
                    break;
                case ConnectDuctStyle.Variable:
                    //末端风口标准版-散风
                    listFittingName.Add("末端风口标准版-散风");
                    break;
                case ConnectDuctStyle.BackForth:
                    //变径三通 - 圆形 - 普通 - 上下
                    listFittingName.Add("变径三通 - 圆形 - 普通 - 上下");
                    break;
                case ConnectDuctStyle.CircleSquare:
                    listFittingName.Add("CircleSquare");
                    break;
                case ConnectDuctStyle.RightAngleTeeRound:
                    //风管弯头 - 带边肋 - 圆形
                    listFittingName.Add("风管弯头 - 带边肋 - 圆形_3");
                    listFittingName.Add("风管弯头 - 带边肋 - 圆形_2");
                    listFittingName.Add("风管弯头 - 带边肋 - 圆形");
                    break;
                case ConnectDuctStyle.SlantingTeeRound:
                    //变径三通 - 圆形 - 专业
                    listFittingName.Add("变径三通 - 圆形 - 专业");
                    listFittingName.Add("变径三通 - 圆形 - 专业 150-200");
                    listFittingName.Add("变径三通 - 圆形 - 专业 200-150");
                    break;
                case ConnectDuctStyle.CommonTeeRound:
                    //政管三通-圆形
                    listFittingName.Add("政管三通-圆形_2");
                    listFittingName.Add("政管三通-圆形-上下");
                    listFittingName.Add("政管三通-圆形-上下2");
                    break;
                case ConnectDuctStyle.ArcElbowRound:
                    listFittingName.Add("变径三通 - 圆形 - 专业");
                    break;
                case ConnectDuctStyle.ShrimpElbowRound:
                    //风管弯头 - 虾体圆形
                    listFittingName.Add("风管弯头 - 虾体圆形");
                    break;
                case ConnectDuctStyle.RoundAngleCorssRound:
                    //软接头-带帆布
                    listFittingName.Add("软接头-带帆布-专业-150");
                    listFittingName.Add("软接头-带帆布-专业-200");
                    listFittingName.Add("软接头-带帆布-专业-350");
                    break;
                case ConnectDuctStyle.IntubationCrossRound:
                    //蝶阀带拉杆_圆形
                    listFittingName.Add("蝶阀带拉杆_圆形350");
                    listFittingName.Add("蝶阀带拉杆-圆形350-线稿");
                    listFittingName.Add("蝶阀带拉杆_圆形200");
                    break;
                case ConnectDuctStyle.SlantingCrossRound:
                    //风管四通 - 圆形
                    listFittingName.Add("风管四通 - 圆形");
                    listFittingName.Add("风管四通_圆形_上下");
                    listFittingName.Add("风管四通_圆形_上下-L");
                    break;
                case ConnectDuctStyle.SideRound:
                    //风口侧送
                    listFittingName.Add("风口侧送 - 圆形 - 普通");
                    break;
                case ConnectDuctStyle.VariableRound:
                    //末端风口-散风
                    listFittingName.Add("末端风口 - 散风");
                    break;
                case ConnectDuctStyle.BackForthRound:
                    listFittingName.Add("变径三通 - 圆形 - 专业");
                    break;
                default:
                    break;
            }


            return listFittingName;
        }

        /// <summary>
        /// 获取RoundAngleTeeGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetRoundAngleTeeNames()
        {
            // Nine entries, one per button of that group; here all nine are the same string, so
            // EqualName matches this group on that single name.
            List<string> listFittingName = new List<string>()
            {
              "末端风口标准版_新1",  "末端风口标准版_新1",  "末端风口标准版_新1",  "末端风口标准版_新1",  "末端风口标准版_新1",  "末端风口标准版_新1",  "末端风口标准版_新1",  "末端风口标准版_新1",  "末端风口标准版_新1"
            };
            return listFittingName;
        }

        /// <summary>
        /// 获取RightAngleTeeGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetRightAngleTeeNames()
        {
            // Each Get…Names method returns nine names in a fixed order that GetConnFittingNames
            // uses to recognise a family name as belonging to that style.
            List<string> listFittingName = new List<string>()
            {
              "蝶阀-对开-新-1",  "蝶阀-对开-新-3",  "蝶阀-对开-新-5",  "蝶阀-对开-新-7",  "蝶阀-对开-新-9",  "蝶阀-对开-新-11",  "蝶阀-对开-新-13",  "蝶阀-对开-新-15",  "蝶阀-对开-新-17"
            };
            return listFittingName;
        }

        /// <summary>
        /// 获取IntubationTeeGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetIntubationTeeNames()
        {
            List<string> listFittingName = new List<string>()
            {
              "方风管阀门_高效_3G_新_1",  "方风管阀门_高效_3G_新_2",  "方风管阀门_高效_3G_新_3",  "方风管阀门_高效_3G_新_4",  "方风管阀门_高效_3G_新_5",  "方风管阀门_高效_3G_新_6",  "方风管阀门_高效_3G_新_7",  "方风管阀门_高效_3G_新_8",  "方风管阀门_高效_3G_新_9"
            };
            return listFittingName;
        }

        /// <summary>
        /// 获取YShapeTeeGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetYShapeTeeNames()
        {
            List<string> listFittingName = new List<string>()
            {
              "变径三通_上下_新_150_1",  "变径三通_上下_新_200_1",  "变径三通_上下_新_210_1",  "变径三通_上下_新_300_1",  "变径三通_上下_新_350_1",  "变径三通_上下_新_400_1",  "变径三通_上下_新_500_1",  "变径三通_上下_新_650_1",  "变径三通_上下_新_800_1",
            };
            return listFittingName;
        }

        /// <summary>
        /// 获取TShapeTeeGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetTShapeTeeNames()
        {
            List<string> listFittingName = new List<string>()
            {
              "变径三通_上下_新_150",  "变径三通_上下_新_200",  "变径三通_上下_新_210",  "变径三通_上下_新_300",  "变径三通_上下_新_350",  "变径三通_上下_新_400",  "变径三通_上下_新_500",  "变径三通_上下_新_650",  "变径三通_上下_新_800",
            };
            return listFittingName;
        }

        /// <summary>
        /// 获取GroundAngleCrossGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetRoundAngleCrossNames()
        {
            List<string> listFittingName = new List<string>()
            {
              "软接头-带变形缝与沉降_通用_圆_新_1",  "软接头-带变形缝与沉降_通用_圆_新_3",  "软接头-带变形缝与沉降_通用_圆_新_5",  "软接头-带变形缝与沉降_通用_圆_新_7",  "软接头-带变形缝与沉降_通用_圆_新_9",  "软接头-带变形缝与沉降_通用_圆_新_11",  "软接头-带变形缝与沉降_通用_圆_新_13",  "软接头-带变形缝与沉降_通用_圆_新_15",  "软接头-带变形缝与沉降_通用_圆_新_17"
            };
            return listFittingName;
        }

        /// <summary>
        /// 获取RightAngleCrossGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetRightAngleCrossCrossNames()
        {
            List<string> listFittingName = new List<string>()
            {
              "蝶阀_手柄式_新_1",  "蝶阀_手柄式_新_3",  "蝶阀_手柄式_新_5",  "蝶阀_手柄式_新_7",  "蝶阀_手柄式_新_9",  "蝶阀_手柄式_新_11",  "蝶阀_手柄式_新_13",  "蝶阀_手柄式_新_15",  "蝶阀_手柄式_新_17"
            };
            return listFittingName;
        }

        /// <summary>
        /// 获取IntubationCrossGroup Groupbox中的9个名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetIntubationCrossNames()
        {
            List<string> listFittingName = new List<string>()
            {
              "风管三通_慢转_新_外_150_1",  "风管三通_慢转_新_外_200_1",  "风管三通_慢转_新_外_250_1",  "风管三通_慢转_新_外_300_1",  "风管三通_慢转_新_外_320_1",  "风管三通_慢转_新_外_400_1",  "风管三通_慢转_新_外_500_1",  "风管三通_慢转_新_外_600_1",  "风管三通_慢转_新_外_800_1"
            };
            return listFittingName;
        }

        /// <summary>
        /// 根据连接样式，获取构件name列表
        /// </summary>
        /// <param name="connStyle"></param>
        /// <returns></returns>
        public List<string> GetConnFittingNames(ConnectDuctStyle connStyle)
        {
            // Covers only eight styles; every other style, Empty included, returns null, so
            // callers must not iterate the result without checking it.
            List<string> list = null;
            switch (connStyle)
            {
                case ConnectDuctStyle.TShapeTee:
                    list = GetTShapeTeeNames();
                    break;
                case ConnectDuctStyle.RoundAngleTee:
                    list = GetRoundAngleTeeNames();
                    break;
                case ConnectDuctStyle.RightAngleTee:
                    list = GetRightAngleTeeNames();
                    break;
                case ConnectDuctStyle.IntubationTee:
                    list = GetIntubationTeeNames();
                    break;
                case ConnectDuctStyle.YShapeTee:
                    list = GetYShapeTeeNames();
                    break;
                case ConnectDuctStyle.RoundAngleCross:
                    list = GetRoundAngleCrossNames();
                    break;
                case ConnectDuctStyle.RightAngleCross:
                    list = GetRightAngleCrossCrossNames();
                    break;
                case ConnectDuctStyle.IntubationCross:
                    list = GetIntubationCrossNames();
                    break;
                default:
                    break;
            }
            return list;
        }

        /// <summary>
        /// 根据连接样式，获取构件name，
        /// </summary>
        /// <param name="connStyle"></param>
        /// <returns></returns>
        public string GetConnFittingName(ConnectDuctStyle connStyle)
        {
            // For the same eight styles this returns the same names as GetFittingName, but other
            // styles give null here instead of "".
            string name = null;
            switch (connStyle)
            {
                case ConnectDuctStyle.TShapeTee:
                    name = "末端风口-圆形长颈";
                    break;
                case ConnectDuctStyle.RoundAngleTee:
                    name = "变径三通 - 圆形";
                    break;
                case ConnectDuctStyle.RightAngleTee:
                    name = "蝶阀对开";
                    break;
                case ConnectDuctStyle.IntubationTee:
                    name = "蝶阀带拉杆";
                    break;
                case ConnectDuctStyle.YShapeTee:
                    name = "风管三通 - 圆形";
                    break;
                case ConnectDuctStyle.RoundAngleCross:
                    name = "软接头-带帆布";
                    break;
                case ConnectDuctStyle.RightAngleCross:
                    name = "政管三通-圆形";
                    break;
                case ConnectDuctStyle.IntubationCross:
                    name = "软接头-连接件";
                    break;
                default:
                    break;
            }
            return name;
        }

        /// <summary>
        /// 根据specFamilyName，回得风管管件连接方式
        /// </summary>
        /// <param name="specFamilyName"></param>
        /// <returns></returns>
        public ConnectDuctStyle GetConnDuctStyle(string specFamilyName)
        {
            // Tries the eight table-backed styles in a fixed order and keeps the first whose
            // nine-name list contains specFamilyName exactly.
            ConnectDuctStyle connStyle = ConnectDuctStyle.Empty;
            // Example: "蝶阀-对开-新-5" fails the TShapeTee and RoundAngleTee lists and matches the
            // third entry of the RightAngleTee list, so RightAngleTee is returned.
            if (IsUsefulDuctStyle(ConnectDuctStyle.TShapeTee, specFamilyName))
            {
                connStyle = ConnectDuctStyle.TShapeTee;
            }
            else if (IsUsefulDuctStyle(ConnectDuctStyle.RoundAngleTee, specFamilyName))
            {
                connStyle = ConnectDuctStyle.RoundAngleTee;
            }
            else if (IsUsefulDuctStyle(ConnectDuctStyle.RightAngleTee, specFamilyName))
            {
                connStyle = ConnectDuctStyle.RightAngleTee;
            }
            else if (IsUsefulDuctStyle(ConnectDuctStyle.IntubationTee, specFamilyName))
            {
                connStyle = ConnectDuctStyle.IntubationTee;
            }
            else if (IsUsefulDuctStyle(ConnectDuctStyle.YShapeTee, specFamilyName))
            {
                connStyle = ConnectDuctStyle.YShapeTee;
            }
            else if (IsUsefulDuctStyle(ConnectDuctStyle.RoundAngleCross, specFamilyName))
            {
                connStyle = ConnectDuctStyle.RoundAngleCross;
            }
            else if (IsUsefulDuctStyle(ConnectDuctStyle.RightAngleCross, specFamilyName))
            {
                connStyle = ConnectDuctStyle.RightAngleCross;
            }
            else if (IsUsefulDuctStyle(ConnectDuctStyle.IntubationCross, specFamilyName))
            {
                connStyle = ConnectDuctStyle.IntubationCross;
            }
            // Empty when the name is in none of the eight lists, including null or "" input.
            return connStyle;
        }

        /// <summary>
        /// 成对出现的有效名称
        /// </summary>
        /// <param name="cds"></param>
        /// <param name="spec"></param>
        /// <returns></returns>
        private bool IsUsefulDuctStyle(ConnectDuctStyle cds, string spec)
        {
            bool b = false;
            // Called only with the eight styles GetConnFittingNames covers; any other style yields
            // a null list that EqualName could not iterate.
            List<string> fittingNames = GetConnFittingNames(cds);
            b = EqualName(fittingNames, spec);
            return b;
        }

        /// <summary>
        /// 穷举法，匹配有效的名称
        /// </summary>
        /// <param name="names"></param>
        /// <param name="currName"></param>
        /// <returns></returns>
        private bool EqualName(List<string> names, string currName)
        {
            bool bl = false;
            // Linear scan that stops at the first hit; order and repeated entries in the list make
            // no difference to the outcome.
            foreach (var item in names)
            {
                // string.Equals is ordinal and case-sensitive, so a family name differing only in
                // case or spacing does not match.
                if (item.Equals(currName))
                {
                    bl = true;
                    break;
                }
            }
            return bl;
        }

        /// <summary>
        /// 根据把手连接方式获取相应图片的路径
        /// </summary>
        /// <param name="connStyle"></param>
        /// <param name="pointSelect"></param>
        /// <returns></returns>
        public string GetImageName(ConnectDuctStyle connStyle, bool pointSelect)
        {
            // The ternary picks the highlighted "…Select" image when pointSelect is true,
            // otherwise the plain one.
            string name = "";
            switch (connStyle)
            {
                case ConnectDuctStyle.TShapeTee:
                    name = pointSelect ? "TShapeTeeSelect" : "TShapeTee";
                    break;
                case ConnectDuctStyle.RoundAngleTee:
                    name = pointSelect ? "RoundAngleTeeSelect" : "RoundAngleTee";
                    break;
                case ConnectDuctStyle.RightAngleTee:
                    name = pointSelect ? "RightAngleTeeSelect" : "RightAngleTee";
                    break;
                case ConnectDuctStyle.IntubationTee:
                    name = pointSelect ? "IntubationTeeSelect" : "IntubationTee";
                    break;
                case ConnectDuctStyle.YShapeTee:
                    name = pointSelect ? "YShapeTeeSelect" : "YShapeTee";
                    break;
                case ConnectDuctStyle.CommonTee:
                    name = pointSelect ? "CommonTeeSelect" : "CommonTee";
                    break;
                case ConnectDuctStyle.DiversionElbow:
                    name = pointSelect ? "DiversionElbowSelect" : "DiversionElbow";
                    break;
                case ConnectDuctStyle.SilencingElbow:
                    name = pointSelect ? "SilencingElbowSelect" : "SilencingElbow";
                    break;
                case ConnectDuctStyle.ArcElbow:
                    name = pointSelect ? "ArcElbowSelect" : "ArcElbow";
                    break;
                case ConnectDuctStyle.RoundAngleCross:
                    name = pointSelect ? "RoundAngleCrossSelect" : "RoundAngleCross";
                    break;
                case ConnectDuctStyle.RightAngleCross:
                    name = pointSelect ? "RightAngleCrossSelect" : "RightAngleCross";
                    break;
                case ConnectDuctStyle.IntubationCross:
                    name = pointSelect ? "IntubationCrossSelect" : "IntubationCross";
                    break;
                case ConnectDuctStyle.Side:
                    name = pointSelect ? "SideSelect" : "Side";
                    break;
                case ConnectDuctStyle.Variable:
                    name = pointSelect ? "VariableSelect" : "Variable";
                    break;
                case ConnectDuctStyle.BackForth:
                    name = pointSelect ? "BackForthSelect" : "BackForth";
                    break;
                case ConnectDuctStyle.CircleSquare:
                    name = pointSelect ? "CircleSquareSelect" : "CircleSquare";
                    break;
                case ConnectDuctStyle.RightAngleTeeRound:
                    name = pointSelect ? "RightAngleTeeRoundSelect" : "RightAngleTeeRound";
                    break;
                case ConnectDuctStyle.SlantingTeeRound:
                    name = pointSelect ? "SlantingTeeRoundSelect" : "SlantingTeeRound";
                    break;
                case ConnectDuctStyle.CommonTeeRound:
                    name = pointSelect ? "CommonTeeRoundSelect" : "CommonTeeRound";
                    break;
                case ConnectDuctStyle.ArcElbowRound:
                    name = pointSelect ? "ArcElbowRoundSelect" : "ArcElbowRound";
                    break;
                case ConnectDuctStyle.ShrimpElbowRound:
                    name = pointSelect ? "ShrimpElbowRoundSelect" : "ShrimpElbowRound";
                    break;
                case ConnectDuctStyle.RoundAngleCorssRound:
                    name = pointSelect ? "RoundAngleCorssRoundSelect" : "RoundAngleCorssRound";
                    break;
                case ConnectDuctStyle.IntubationCrossRound:
                    name = pointSelect ? "IntubationCrossRoundSelect" : "IntubationCrossRound";
                    break;
                case ConnectDuctStyle.SlantingCrossRound:
                    name = pointSelect ? "SlantingCrossRoundSelect" : "SlantingCrossRound";
                    break;
                // SideRound, VariableRound and BackForthRound reuse the images of Side, Variable
                // and BackForth; no separate round image is looked up.
                case ConnectDuctStyle.SideRound:
                    name = pointSelect ? "SideSelect" : "Side";
                    break;
                case ConnectDuctStyle.VariableRound:
                    name = pointSelect ? "VariableSelect" : "Variable";
                    break;
                case ConnectDuctStyle.BackForthRound:
                    name = pointSelect ? "BackForthSelect" : "BackForth";
                    break;
                // Styles not listed keep name as "", so the path ends in ".png" with no base name.
                default:
                    break;
            }
            // The file is resolved under a fixed subfolder of Product.FamilyImageLocation; whether
            // it exists is not checked here.
            string imageName = Path.Combine(Product.FamilyImageLocation, "风管自动链接管件", name + ".png");
            return imageName;
        }


        /// <summary>
        /// Unlike GetConnectStyle, parsing here ignores case, so "tshapetee" gives TShapeTee; an
        /// unknown name still throws.
        /// </summary>
        public ConnectDuctStyle GetDuctConnStyle(string connStr)
        {
            return (ConnectDuctStyle)Enum.Parse(typeof(ConnectDuctStyle), connStr, true);
        }

        /// <summary>
        /// Returns the symbol or null; on failure loadMSG receives a user-facing message for the
        /// caller, except after a failed LoadFamily, where it is left as it was.
        /// </summary>
        public FamilySymbol GetFamilySymbol(string fsName, Document doc, ref string loadMSG)
        {
            FamilySymbol fs = null;
            // A null or empty name means no fitting name was found, so nothing is searched or
            // loaded.
            if (string.IsNullOrEmpty(fsName))
            {
                loadMSG = "在风管中没有找到合适的参数，请手动添加";
                return fs;
            }
            // Tries the document first so that an already loaded family is not loaded again.
            fs = FamilyHelper.GetFamilySymbol(fsName, doc);
            if (fs == null)
            {
                // Only a file named exactly fsName + ".rfa" in this library folder is used; the
                // symbol is later looked up by that same name.
                string path_new = Path.Combine(Product.FamilyLocation, "云族管件", "风管自动链接管件", fsName + ".rfa");
                if (!File.Exists(path_new))
                {
                    loadMSG = "未找到所需的族文件，请检查族库";
                    return fs;
                }
                // SubTransaction can only start inside an open Transaction on doc, so the caller
                // must already have one running.
                SubTransaction st = new SubTransaction(doc);
                st.Start();
                Family f = null;
                // The load happens inside the subtransaction so that a failure can be rolled back
                // without affecting the caller's transaction.
                doc.LoadFamily(path_new, out f);
                if (f == null)
                {
                    // Nothing loaded means nothing to keep, so the subtransaction is undone and
                    // null is returned.
                    st.RollBack();
                    return null;
                }
                // The symbol is fetched again by name after loading; if no symbol of that name
                // exists in the new family this is still null, and the load is committed anyway.
                fs = FamilyHelper.GetFamilySymbol(fsName, doc);
                st.Commit();
            }
            return fs;
        }

        public string SetDuctReduceFitting(IList<Duct> ducts)
        {
            // Returns "" on success, or the error message that stopped the run.
            string mes = "";
            // The list must not be empty: the document and the shape both come from the first
            // duct, and the rest are assumed to match (BeSameShapeDucts can check this
            // beforehand).
            Document doc = ducts[0].Document;
            // Shape codes come from GetDuctShape: 0 round, 1 rectangular, 2 oval, -1 invalid.
            int shape = GetDuctShape(ducts[0]);
            string fn = "";
            if (shape == 1)
            {
                fn = GetFittingName(ConnectDuctStyle.Variable);
            }
            if (shape == 0)
            {
                fn = GetFittingName(ConnectDuctStyle.VariableRound);
            }
            // Oval and invalid shapes leave fn empty, so no fitting is tried.
            if (fn == "")
            {
                return "自动连接的管件有误！";
            }
            // This may load a family, so an open transaction is required here too.
            FamilySymbol fs = GetFamilySymbol(fn, doc, ref mes);
            if (fs == null) return mes;
            // The same symbol goes to every duct, each wrapped in a new PipeExtend and changed
            // through ChangeFirstTransition.
            foreach (var item in ducts)
            {
                PipeExtend<Duct> pe = new PipeExtend<Duct>(item);
                pe.ChangeFirstTransition(fs);
            }
            return mes;
        }

        public int GetDuctShape(Duct duct)
        {
            PipeExtend<Duct> ductE2 = new PipeExtend<Duct>(duct);
            // -1 stays the result for Invalid and for any profile value not listed.
            int shapeInt = -1;
            ConnectorProfileType shape = ductE2.Shape;
            // Maps Revit's ConnectorProfileType to the small integer codes that
            // SetDuctReduceFitting switches on.
            switch (shape)
            {
                case ConnectorProfileType.Invalid:
                    shapeInt = -1;
                    break;
                case ConnectorProfileType.Round:
                    shapeInt = 0;
                    break;
                case ConnectorProfileType.Rectangular:
                    shapeInt = 1;
                    break;
                case ConnectorProfileType.Oval:
                    shapeInt = 2;
                    break;
                default:
                    shapeInt = -1;
                    break;
            }
            return shapeInt;
        }

        public bool BeSameShapeDucts(List<Duct> listDuct)
        {
            bool be = true;
            ConnectorProfileType shape = ConnectorProfileType.Invalid;
            // A null or empty list counts as not same-shape, so a caller cannot go on with nothing
            // to connect.
            if (listDuct == null || listDuct.Count <= 0)
            {
                return false;
            }
            // Every duct is compared against the first one's shape; one duct alone returns true.
            for (int i = 0; i < listDuct.Count; i++)
            {
                PipeExtend<Duct> ductE2 = new PipeExtend<Duct>(listDuct[i]);
                if (i == 0)
                {
                    shape = ductE2.Shape;
                }
                else
                {
                    // Stops at the first mismatch; for round, round, rectangular the third duct
                    // sets the result to false.
                    if (ductE2.Shape != shape)
                    {
                        be = false;
                        break;
                    }
                }
            }
            return be;
        }

    }
}
