/*
 * Calls a non-public static Revit method by name through reflection, with the flag choosing the
 * API or the UI assembly via NativeMoudle. Any exception, including the one raised when no method
 * of that name is found, turns into a false result.
 */
using Autodesk.Revit.DB;
using System;
using System.Reflection;

namespace JalleNia.CloudFamily.ExternalApplication
{
    public class NativeCore
    {
        public static bool InvokeMoudle(string mName, object[] paramters, bool apiMoudle = true)
        {
            try
            {
                MethodInfo method = null;
                if (apiMoudle) method = NativeMoudle.GetAPIMoudlerMethod(mName);
                else method = NativeMoudle.GetUIMoudlerMethod(mName);
                method.Invoke(null, paramters);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
