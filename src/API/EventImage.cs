/*
 * Holds one event image's URL and the size label it came with.
 */
namespace BelviLin.Common.API
{
    public class EventImage
    {
        public string Size { get; set; }
        public string Url { get; set; }
    }
}
