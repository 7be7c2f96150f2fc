/*
 * Checks WinForms input controls by their Text: one pair of methods reports blank text, and the
 * other pair reports whether the text parses as a number above zero. The single-control checks
 * move keyboard focus to a failing control. The list versions call them in order and stop at the
 * first failure, so focus ends on the first bad control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// 对窗体文本框进行为空判定
    /// </summary>
    public class ControlJudgement
    {
        /// <summary>
        /// 文本框非空判定
        /// </summary>
        /// <param name="tb"></param>
        /// <returns></returns>
        public static bool IsControlEmpty(Control tb)
        {
            // Whitespace-only text counts as empty, so "   " returns true and takes focus.
            bool varification = false;
            if (tb.Text.Trim() == "")
            {                
                varification = true;
                tb.Focus();
            }
            return varification;
        }

        /// <summary>
        /// 判定文本框集合中是否有文本框为空
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool IsAllControlEmpty(List<Control> list)
        {
            bool varification = false;
            // An empty list returns false, meaning no blank control was found. Only the first
            // blank control triggers the message.
            if (list.Count > 0)
            {
                foreach (Control tb in list)
                {
                    if (IsControlEmpty(tb))
                    {
                        varification = true;
                        MyMessageBox.Information("文本框不能为空!");
                        break;
                    }
                }
            }

            return varification;
        }

        /// <summary>
        /// 是否正数值
        /// </summary>
        /// <param name="tb"></param>
        /// <returns></returns>
        public static bool IsControlNumber(Control tb)
        {
            bool varification = true;
            try
            {
                double dn1 = Convert.ToDouble(tb.Text.Trim());

                // "0" and "-3" parse but fail here. Unlike the catch branch, this path also
                // focuses the control.
                if (dn1 <= 0)
                {
                    varification = false;
                    tb.Focus();
                }
                return varification;
            }
            catch (Exception)
            {
                varification = false;
                return varification;
            }
        }

        /// <summary>
        /// 是否集合中的文本框都为数值
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool IsAllControlNumber(List<Control> list)
        {
            bool varification = false;
            // An empty list also returns false, the same result as finding an invalid control.
            if (list.Count > 0)
            {
                foreach (Control tb in list)
                {
                    if (!IsControlNumber(tb))
                    {
                        varification = false;
                        break;
                    }
                    else
                    {
                        varification = true;
                    }
                }
            }

            return varification;
        }
    }
}
