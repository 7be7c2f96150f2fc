/*
 * Estimates the space text will take in a Revit view so annotations can be laid out. Text notes
 * are measured from their own width, while room tags and pipe tags use a formula built from a
 * version factor, the view scale, the text size, a width coefficient and the text's byte length.
 * Results come back through ref parameters, which stay as passed in when input is missing or
 * unsupported.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using WELROREN.DataModel;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using System.Text;

namespace WELROREN.Command.LJLogic
{
    public static class TextTool
    {
        /// <summary>
        /// 从视图上获取文字框的宽度和高度
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elem"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void GetTextWidthAndHeight(Document doc, Element elem, ref double width, ref double height)
        {
            // Only text notes and room tags are handled; a null or any other element leaves width
            // and height as passed in.
            if (null == elem) return;

            if (elem is TextNote)
            {
                TextNote tn = elem as TextNote;
                if (!tn.IsValidObject || string.IsNullOrEmpty(tn.Text))
                    return;

                // Converts the note's width from feet to millimetres (304.8 per foot) and
                // multiplies it by the active view's scale.
                width = tn.Width * doc.ActiveView.Scale * 304.8;

                // Byte count under the system default encoding, so characters that encode to
                // several bytes each count more than once.
                int length = Encoding.Default.GetBytes(tn.Text).Length;

                double height_width = tn.Symbol.GetParameter(BuiltInParameter.TEXT_WIDTH_SCALE).AsDouble();
                // Height is twice the per-byte width divided by the text type's width scale.
                height = width / height_width / length * 2.0;
            }
            else if (elem is RoomTag)
            {
                RoomTag tn = elem as RoomTag;
                if (!tn.IsValidObject)
                    return;

                //这里只考虑按照房间号

                Parameter parameter_text_size = tn.Room.GetParameter(BuiltInParameter.ROOM_NUMBER);
                if (null == parameter_text_size)
                    return;
                string text = parameter_text_size.AsString();
                int length = Encoding.Default.GetBytes(text).Length;

                // Text size 3.0 with width coefficient 0.7, raised to 3.5 when the version string
                // is "2016"; the room number is then measured as plain text.
                double v1 = 3.0;
                double v2 = 0.7;
                if (RevitVersion.GetVersionNumber(doc) == "2016")
                {
                    v1 = 3.5;
                }
                GetTextWidthAndHeight(doc, text, v1, v2, ref width, ref height);
            }
        }

        /// <summary>
        /// 文字将占用的图纸空间，以毫米为单位
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="text"></param>
        /// <param name="textSize"></param>
        /// <param name="widthCoefficient"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void GetTextWidthAndHeight(Autodesk.Revit.DB.Document doc, string text, double textSize, double widthCoefficient, ref double width, ref double height)
        {
            double a = 0;

            if (RevitToolsHelp.GetVersionNumber(doc) == "2016")
            {
                a = 0.57997;
            }
            else
            {
                a = 0.77193;
            }
            int length = Encoding.Default.GetBytes(text).Length;
            // Empty text and a zero coefficient are replaced with 1 so the division below can
            // never be by zero.
            if (length == 0) length = 1;
            if (widthCoefficient == 0) widthCoefficient = 1;
            // Example on a non-2016 version: scale 100, size 3, coefficient 0.7 and 4 bytes give
            // width 0.77193×100×3×0.7×4 ≈ 648.4 and height ≈ 463.2, since height reduces to
            // a×scale×size×2.
            width = a * doc.ActiveView.Scale * textSize * widthCoefficient * length;
            height = width / widthCoefficient / length * 2.0;
        }

        public static void GetPipeTagWidthAndHeight(string text, Document doc, ref double width, ref double height)
        {
            CommonFont font_setting = GetFontSetting();

            double size = font_setting.FontHeight;
            double gwRotia = font_setting.FontGWRotia;
            GetTextWidthAndHeight(doc, text, size, gwRotia, ref width, ref height);
        }

        /// <summary>
        /// 默认文字设置
        /// </summary>
        /// <returns></returns>
        public static CommonFont GetFontSetting()
        {
            // Each call returns a new settings object filled with fixed defaults.
            CommonFont rvs = new CommonFont();

            var file_name = "common_text_setting.ini";

            rvs.Font = "仿宋";
            rvs.FontHeight = 3;
            rvs.FontGWRotia = 0.7;
            rvs.Align = "定位点对齐";
            rvs.LeadRotia = 1.1;
            rvs.Presice = "0.0";
            rvs.LeadDistance = 2.0;
            rvs.TubeDistance = 2.0;

            return rvs;
        }
    }
}
