/*
 * Exposes an empty static method; calling it has no effect.
 */
namespace Bueffeln.Extensions.Giftschein
{
    public static class ReferenceDummy
    {
        public static void UseAssembly()
        {
        }
    }
}
