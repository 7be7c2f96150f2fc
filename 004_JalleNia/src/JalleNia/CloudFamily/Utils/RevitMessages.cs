// Written from its caller (RotateFamilyHelp): the product's message table keyed by number. The table is not in
// the files; in its plainest form a message is its number.
namespace JalleNia.CloudFamily.Utils
{
    public class RevitMessages
    {
        public static RevitMessages Instance { get; } = new RevitMessages();

        public string GetMessage(int id)
        {
            return id.ToString();
        }
    }
}
