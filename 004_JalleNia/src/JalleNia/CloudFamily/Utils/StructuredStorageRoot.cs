/*
 * Opens a compound (structured storage) file from a stream or read-only from a path, and exposes
 * its root as a StorageInfo through BaseRoot. StorageRoot is looked up by name, and its static
 * CreateOnStream/Open and instance Close are called through reflection in InvokeHelper. Any
 * failure while opening is wrapped in StructuredStorageException. Use BaseRoot before Dispose,
 * which closes that root.
 */
using System;
using System.Reflection;
using System.Runtime;
using System.IO;
using System.IO.Packaging;

namespace JalleNia.CloudFamily.Utils
{
    public class StructuredStorageRoot : IDisposable
    {
        /// <summary>
        /// Set once by a constructor; Dispose closes it.
        /// </summary>
        private StorageInfo rootStorageInfo;

        public StructuredStorageRoot(Stream stream)
        {
            try
            {
                // The target is null because CreateOnStream is static.
                rootStorageInfo = (StorageInfo)InvokeHelper(null, "CreateOnStream", new object[] { stream });
            }
            catch (Exception ex)
            {
                throw new StructuredStorageException("Could not open compound file.", ex);
            }
        }

        public StructuredStorageRoot(string fileName)
        {
            try
            {
                // Opens with read access and read sharing, so others may read the file at the same
                // time but nothing can be written through this root.
                rootStorageInfo = (StorageInfo)InvokeHelper(null, "Open", new object[] { fileName, FileMode.Open, FileAccess.Read, FileShare.Read });
            }
            catch (Exception ex)
            {
                throw new StructuredStorageException("Could not open compound file.", ex);
            }
        }

        private static object InvokeHelper(StorageInfo storageInfo, string methodName, params object[] methodArgs)
        {
            // throwOnError is true, so a missing type throws here, and the constructors wrap that
            // error.
            Type type = typeof(StorageInfo).Assembly.GetType("System.IO.Packaging.StorageRoot", true, false);

            // Both Static and Instance flags are set, so one helper serves the static open calls
            // (null target) and the instance Close call.
            object ret = type.InvokeMember(methodName,
                                           BindingFlags.Default | BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                           null, /* Binder */
                                           storageInfo,
                                           methodArgs);
            return ret;
        }

        private void Close()
        {
            InvokeHelper(rootStorageInfo, "Close");
        }

        public void Dispose()
        {
            Close();
        }

        public StorageInfo BaseRoot
        {
            get
            {
                return rootStorageInfo;
            }
        }
    }
}
