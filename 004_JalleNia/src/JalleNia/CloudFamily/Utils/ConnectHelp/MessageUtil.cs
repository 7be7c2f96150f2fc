// Stands in for WELROREN.JM.MessageUtil, the message table DuctConnectHelp.CrossFittingY reads by number: it is
// the product's table that RevitMessages already stands in for, where a message is its number.
using JalleNia.CloudFamily.Utils;

namespace WELROREN.JM
{
    public static class MessageUtil
    {
        public static string Message(int id)
        {
            return RevitMessages.Instance.GetMessage(id);
        }
    }
}
