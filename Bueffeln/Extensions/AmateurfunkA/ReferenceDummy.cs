/*
 * Exposes an empty method; calling it does nothing but reference this assembly.
 */
namespace Bueffeln.Extensions.AmateurfunkA
{
    public static class ReferenceDummy
    {
        public static void UseAssembly() { }
    }
}
