/*
 * Declares an empty public class that has only a parameterless constructor.
 */
namespace Bueffeln.Extensions.ObdaRex
{
    public class Constants
    {
        public Constants()
        {
        }
    }
}
