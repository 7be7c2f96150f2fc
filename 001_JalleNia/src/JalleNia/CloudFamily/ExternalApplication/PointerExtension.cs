/*
 * Unwraps a System.Reflection.Pointer into an IntPtr by invoking the non-public GetPointerValue
 * method on its runtime type.
 */
using Autodesk.Revit.DB;
using System;
using System.Reflection;

namespace JalleNia.CloudFamily.ExternalApplication
{
    /// <summary>
    /// 提供反射指常量的扩展
    /// </summary>
    public static class PointerExtension
    {
        public static IntPtr ToIntPtrs(Pointer p)
        {
            return (IntPtr)p.GetType().GetMethod("GetPointerValue", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p, null);
        }
    }
}
