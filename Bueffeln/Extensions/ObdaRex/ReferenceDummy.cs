/*
 * Calls the static UseAssembly method on a ReferenceDummy class in each of eight other namespaces,
 * in turn. The calls take no arguments and return nothing. Whatever they do happens inside those
 * methods.
 */
namespace Bueffeln.Extensions.ObdaRex
{
    public static class ReferenceDummy
    {
        public static void UseAssembly()
        {
            Taschenrechner.ReferenceDummy.UseAssembly();
            Amateurfunk.ReferenceDummy.UseAssembly();
            Bodenseepatent.ReferenceDummy.UseAssembly();
            Fuehrerscheine.ReferenceDummy.UseAssembly();
            Jagdscheine.ReferenceDummy.UseAssembly();
            ZenvaLor.Fahrtbereiche.ReferenceDummy.UseAssembly();
            Giftschein.ReferenceDummy.UseAssembly();
            Landeshundegesetz.ReferenceDummy.UseAssembly();
        }
    }
}
