/*
 * Static helpers that turn doubles into trimmed strings, cut a leading number off text with a
 * unit, classify typed keys as numeric or not, strip whitespace, measure byte length, list
 * installed font family names, and split or join text on one character. The methods keep no shared
 * state and do not call one another, so they may be used in any order. The two that parse text as
 * numbers (RemoveZero, CutOffEfficacious) return their input unchanged when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// 字符串处理函数
    /// </summary>
    public class StringTools
    {
        /// <summary>
        /// 浮点型转字符串，保留小数点后三位数，若<10的-5次方则返回""
        /// </summary>
        /// <param name="dValue"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static string DoubleToString(double dValue,int precision = 3)
        {
            
            string resultStr;
            char perChar = '.';
            char[] splitChars = { '0' };

            // Any value whose magnitude is below 0.00001 yields an empty string rather than "0",
            // whatever the precision; for example 0.000001 returns "".
            if (Math.Abs(dValue) < 0.00001)
            {
                return "";
            }
            else
            {
                resultStr = dValue.ToString();
                resultStr = dValue.ToString("f8");
                int pointIndex = resultStr.IndexOf(perChar);

                if (pointIndex > 0)
                {
                    // precision builds a standard "f" format, so 3 gives "f3". With 0, "f0"
                    // contains no '.', and the check below then skips trimming, so "30" is not cut
                    // down to "3".
                    string resultFormat = string.Format("f{0}", precision); ////F3保留三位小数
                    resultStr = dValue.ToString(resultFormat);
                    if (resultStr.IndexOf(perChar) > 0)
                    {
                        // Trailing zeros go first, then a bare trailing '.'. For example 2.5
                        // becomes "2.500" and then "2.5"; 3 becomes "3.000", then "3.", then "3".
                        // Also 0.0004 passes the threshold but formats as "0.000" and ends as "0".
                        resultStr = resultStr.TrimEnd(splitChars);/////去掉小数点后的0
                        resultStr = resultStr.TrimEnd(new char[] {perChar});//////去掉小数点
                    }
                }

                return resultStr;
            }
        }

        /// <summary>
        /// 获取字符串的数字部分
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveUnit(string str)
        {
            // firstEnd stays true until the first '.' is seen. Only that one '.' is skipped as
            // part of the number, so a second '.' ends the scan.
            bool firstEnd = true;
            string tempStr = "";

            for (int i = 0; i < str.Length; i++)
            {
                ///若第一个为"."，则可以接受"."
                if (str[i] == '.' && firstEnd)
                {
                    firstEnd = false;
                    continue;
                }

                ///若不存在数字，则截取"."前所有字符
                if (!char.IsDigit(str[i]))
                {
                    // A leading '.' followed at once by a non-digit (e.g. ".kg") leaves nothing
                    // numeric, so tempStr stays empty. Otherwise everything before this character
                    // is kept, e.g. "12.5kg" gives "12.5" and "1.2.3" gives "1.2".
                    if (i == 1 && !firstEnd)
                    {
                        tempStr = "";
                    }
                    else
                    {
                        tempStr = str.Substring(0, i);
                    }
                    
                    break;
                }
            }

            // An empty tempStr means the loop found no cut point, or cut at index 0. The input
            // then comes back unchanged, so "123" and "kg" are both returned as given.
            if (tempStr.Length < 1 || tempStr == null)
            {
                return str;
            }
            else
            {
                return tempStr;
            }
        }
        /// <summary>
        ///   Remove Unnecessary Zero
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveZero(string str)
        {
            string tempStr = str;
            try
            {
                // Round-trips through double in the current culture to drop redundant zeros, e.g.
                // "1.500" becomes "1.5"; text that fails to convert is returned as is.
                tempStr = Convert.ToDouble(str).ToString();
            }
            catch (Exception)
            {

            }

            return tempStr;
        }
        /// <summary>
        /// 保留i位有效小数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="i">有效位数</param>
        /// <returns></returns>
        public static string CutOffEfficacious(string str, int i)
        {
            // Negative digit counts pass through untouched, since Math.Round would reject them.
            if (i < 0)
            {
                return str;
            }

            string tempStr = str;
            try
            {
                // Math.Round rounds half to even by default, so "0.125" with i = 2 gives "0.12".
                // Unparsable text, or i above 15, throws inside the try, and the original string
                // is returned.
                tempStr = Math.Round(double.Parse(str), i).ToString();
            }
            catch (Exception)
            {
            }

            return tempStr;
        }

        /// <summary>
        /// 字母验证
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsAlphabet(char key)
        {
            // Starts true, so any character not excluded below counts as a letter, including
            // spaces and punctuation other than '+', '-' and '.'.
            bool isAlphabet = true;

            if (char.IsDigit(key))/////数字键0-9
            {
                isAlphabet = false;
            }
            else if ('+' == key || '-' == key || '.' == key || 8 == key || '\r' == key)/////小键盘+-等
            {
                isAlphabet = false;
            }
            return isAlphabet;
        }
        /// <summary>
        /// 整数验证（数字键）
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsNumber(char key)
        {
            // Only digits, '.' and backspace (8) pass, so '+' and '-' are rejected. Each key is
            // judged alone, so a second '.' is not caught here.
            bool varification = false;
            if (char.IsDigit(key))/////数字键0-9
            {
                varification = true;
            }
            else if ('.' == key || 8 == key)/////若输入是点或者删除，则正确
            {
                varification = true;
            }
            return varification;
        }

        /// <summary>
        /// 去空格
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveSpace(string str)
        {
            string tempStr = "";

            // char.IsWhiteSpace also matches tabs, line breaks and other Unicode spaces, so all of
            // them are dropped, not just ' '.
            for (int i = 0; i < str.Length; i++)
            {
                if (char.IsWhiteSpace(str[i]))
                {
                    continue;
                }

                tempStr = tempStr + str[i];
            }

            return tempStr;
        }

        /// <summary>
        /// 正确获取字符串的byte长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetStringByteLength(string str)
        {
            // The count follows Encoding.Default, so the same text can give different lengths
            // under different default encodings; under a double-byte code page each CJK character
            // counts as 2.
            return Encoding.Default.GetByteCount(str);
        }

        /// <summary>
        /// 获取windows系统的字体名
        /// </summary>
        /// <returns></returns>
        public static List<string> GetWindowsFontNames()
        {
            InstalledFontCollection fonts = new InstalledFontCollection();
            var familys = fonts.Families;
            List<string> fontNames = new List<string>();

            int count = familys.Length;
            for (int i = 0; i < count; i++)
            {
                string fontName = familys[i].Name;
                fontNames.Add(fontName);
            }

            // The names come back in the reverse of the order that
            // InstalledFontCollection.Families supplies them.
            fontNames.Reverse();

            return fontNames;
        }

        /// <summary>
        /// 获取分割好的字符串数组
        /// </summary>
        /// <param name="splitChar">分割符号</param>
        /// <param name="str">分割字符串</param>
        /// <returns></returns>
        public static List<string> GetSplitedString(char splitChar, string str)
        {
            List<string> listStr = new List<string>();
            // Null or empty input returns null, not an empty list, so callers must check for null.
            // Otherwise empty pieces are kept, e.g. "a,,b" gives "a", "" and "b".
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            listStr = str.Split(splitChar).ToList();

            return listStr;
        }
        /// <summary>
        /// 获取连接后的字符串
        /// </summary>
        /// <param name="jointChar">连接符号</param>
        /// <param name="listStr">链接集合</param>
        /// <returns></returns>
        public static string GetJointedString(char jointChar, List<string> listStr)
        {
            string str = string.Empty;
            // A null or empty list yields string.Empty. Null items inside the list are joined as
            // empty text.
            if (listStr == null || listStr.Count < 1)
            {
                return str;
            }

            str = string.Join(jointChar.ToString(), listStr);

            return str;
        }
    }
}
