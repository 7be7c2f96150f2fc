// Written from its caller (MenuTool.GetRibbonMenu): an xml file queried with XPaths relative to its root element.
using System.Xml;

namespace JalleNia.CloudFamily.Utils
{
    public class XmlHelper
    {
        private readonly XmlDocument doc = new XmlDocument();

        public XmlHelper(string path)
        {
            doc.Load(path);
        }

        public XmlNodeList GetNodes(string xpath)
        {
            return doc.DocumentElement.SelectNodes(xpath);
        }
    }
}
