// Written from its callers (MenuApp.OnShutdown, CommonHelp): loads an xml file and lists its elements by tag.
// Paths written with Windows separators ("Data\\UserConfig.xml") are read with this system's separator.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace JalleNia.CloudFamily.Utils
{
    public static class XMLOperating
    {
        /// <summary>
        /// A missing file gives an empty document.
        /// </summary>
        public static XmlDocument LoadXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(path))
            {
                doc.Load(path);
            }
            return doc;
        }

        public static List<XmlElement> GetAllElements(XmlDocument doc, string tag)
        {
            List<XmlElement> elements = new List<XmlElement>();
            foreach (XmlNode node in doc.GetElementsByTagName(tag))
            {
                elements.Add((XmlElement)node);
            }
            return elements;
        }
    }
}
