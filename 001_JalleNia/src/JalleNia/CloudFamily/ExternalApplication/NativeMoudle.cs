/*
 * Finds non-public static methods by name among the module-level methods of the first module of
 * the Revit API assembly or the Revit UI assembly. These are located through the Document and
 * UIDocument types. The lookup returns the first method with that name, or null when none exists;
 * NativeCore then invokes the result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using System.Reflection;

namespace JalleNia.CloudFamily.ExternalApplication
{
    public class NativeMoudle
    {
        /// <summary>
        /// 从API程序集中获取指定的方法
        /// </summary>
        /// <param name="name">方法名称</param>
        /// <returns></returns>
        public static MethodInfo GetAPIMoudlerMethod(string name)
        {
            var module = getAPIMoudle();
            // Only the name is compared, so with several overloads of the same name the first one
            // listed is returned.
            var methods = module.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where(m => m.Name == name);
            return methods.Count() == 0 ? null : methods.First();
        }
        /// <summary>
        /// 从UI程序集中获取指定的方法
        /// </summary>
        /// <param name="name">方法名称</param>
        /// <returns></returns>
        public static MethodInfo GetUIMoudlerMethod(string name)
        {
            var module = getUIMoudle();
            var methods = module.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where(m => m.Name == name);
            return methods.Count() == 0 ? null : methods.First();
        }

        internal static Module getAPIMoudle()
        {
            return typeof(Document).Assembly.Modules.First();
        }

        internal static Module getUIMoudle()
        {
            return typeof(UIDocument).Assembly.Modules.First();
        }
    }
}
