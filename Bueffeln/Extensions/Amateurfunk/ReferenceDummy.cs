/*
 * Exposes an empty static method that callers can invoke; it does nothing.
 */
namespace Bueffeln.Extensions.Amateurfunk
{
    public static class ReferenceDummy
    {
        public static void UseAssembly() { }
    }
}
