/*
 * Empty static method; calling it only references this class's assembly.
 */
namespace Bueffeln.Extensions.Taschenrechner
{
    public static class ReferenceDummy
    {
        public static void UseAssembly() { }
    }
}
