/*
 * Sets the surface color or the surface transparency of a Revit element in the active view through
 * extension methods on Element. The color path finds a solid fill pattern in the element's
 * document, keeps it in a static field across calls, and passes it with the color to a
 * version-specific helper.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils
{
    public static class ElementColorUtils
    {
        //实体填充图案
        private static FillPatternElement fillPatternElement = null;
        /// <summary>
        /// 设置构件的表面颜色，颜色用RGB形式表示，风格为solid。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetElementColor(this Element element, Color color)
        {
            Debug.Assert(element != null);
            Document doc = element.Document;

            //准备实体填充图案
            var collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FillPatternElement));
            //填充图案类对象
            if (fillPatternElement == null || !fillPatternElement.IsValidObject || !fillPatternElement.Document.Equals(doc))
                fillPatternElement = collector.First(m => (m as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;

            RevitVersionExtension.SetElementColor(doc, fillPatternElement, element, color);
        }

        /// <summary>
        /// 设置构件的透明度，0表示不透明，100表示完全透明
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetElementTransparency(this Element element, int transparency)
        {
            Debug.Assert(element != null);
            Debug.Assert(transparency >= 0 && transparency <= 100);

            var doc = element.Document;
            // Starts from the element's current overrides in the active view, so only the
            // transparency changes and any other overrides are kept.
            OverrideGraphicSettings newOgs = doc.ActiveView.GetElementOverrides(element.Id);
            newOgs.SetSurfaceTransparency(transparency);
            doc.ActiveView.SetElementOverrides(element.Id, newOgs);
        }
    }
}
