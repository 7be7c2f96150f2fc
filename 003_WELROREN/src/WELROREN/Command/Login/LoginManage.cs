// Written from its caller (LoginOutCmd): signs the user out on this machine by removing the login that
// CommonHelp.GetUserTime reads (the USER_NODE entries of USER_INFO_FILE in the install folder).
using System.IO;
using System.Xml;
using JalleNia.CloudFamily.Utils;

namespace WELROREN.Command.Account
{
    public static class LoginManage
    {
        public static void LoginOut()
        {
            string fileName = Path.Combine(Product.InstallLocation, "USER_INFO_FILE");
            if (!File.Exists(fileName))
            {
                return;
            }
            XmlDocument xmlDoc = XMLOperating.LoadXml(fileName);
            foreach (XmlElement node in XMLOperating.GetAllElements(xmlDoc, "USER_NODE"))
            {
                node.ParentNode.RemoveChild(node);
            }
            xmlDoc.Save(fileName);
        }
    }
}
