/*
 * Holds the two GruppenKz values that the view and filter factories test for.
 */
namespace Bueffeln.Extensions.Amateurfunk
{
    public class Constants
    {
        public const string AMATEURFUNK_A = "AMATEURFUNKKLASSEA";
        public const string AMATEURFUNK_E = "AMATEURFUNKKLASSEE";
    }
}
