/*
 * Holds the group code that marks a topic as the Giftschein topic.
 */
namespace Bueffeln.Extensions.Giftschein
{
    public class Constants
    {
        public const string GIFTSCHEIN = "GIFTSCHEIN";
    }
}
