/*
 * Holds the group key that marks a thema as Bodenseepatent content.
 */
namespace Bueffeln.Extensions.Bodenseepatent {

    public class Constants {

        public const string BODENSEE = "BODENSEESCHIFFERPATENT";
    }
}
