/*
 * Has an empty method, so callers can reference this assembly without side effects.
 */
namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche
{
	public static class ReferenceDummy
	{
		public static void UseAssembly()
		{
		}
	}
}
