/*
 * Display details sent alongside a status in the notification callback; it has no attributes, so
 * its public properties are serialized.
 */
namespace Calnoren.Service.Management.Contract
{
    public class NotificationMetadata
    {
        public bool External { get; set; }

        public bool Center { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public string Position { get; set; }

        public string MessageId { get; set; }

        public string Uri { get; set; }
    }
}
