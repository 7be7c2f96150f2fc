/*
 * Pairs a numeric code and message with one Account as data.
 */
namespace JalleNia.CloudFamily.DataModel
{
    public class StatusInfo
    {
        public int code { set; get; }
        public string msg { set; get; }
        public Account data { set; get; }

    }

}
