/*
 * Gets a native parameter-definition pointer from a Revit Parameter by reflecting on its
 * non-public getParamDef method, then passes that pointer and a visibility flag to
 * NativeCore.InvokeMoudle.
 */
using Autodesk.Revit.DB;
using System;
using System.Reflection;

namespace JalleNia.CloudFamily.ExternalApplication
{
    /// <summary>
    /// 提供参数扩展方法
    /// </summary>
    public static class ParameterExtension
    {
        public static bool SetVisibility(Parameter parameter, bool visible)
        {
            var ptr = ToParamDef(parameter);
            // A zero pointer means ToParamDef failed, so SetVisibility returns false without the
            // native call.
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            return NativeCore.InvokeMoudle("ParamDef.setUserVisible", new object[] { ptr, visible }, true);
        }

        /// <summary>
        /// 获取参数定义的指针
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static IntPtr ToParamDef(Parameter parameter)
        {
            try
            {
                MethodInfo method = typeof(Parameter).GetMethod("getParamDef", BindingFlags.Instance | BindingFlags.NonPublic);
                return PointerExtension.ToIntPtrs((Pointer)method.Invoke(parameter, null));
            }
            catch
            {
                // Any failure, such as the method being absent or the cast failing, yields
                // IntPtr.Zero instead of an exception.
                return IntPtr.Zero;
            }
        }
    }
}
