/*
 * Wraps a payload of type T with a status code and message.
 */
namespace JalleNia.CloudFamily.DataModel
{
    public class ServerStatusInfo<T>
    {
        public int code { get; set; }
        public string msg { get; set; }
        public T data { get; set; }
    }
}
