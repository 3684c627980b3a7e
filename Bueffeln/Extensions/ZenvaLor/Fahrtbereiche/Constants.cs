/*
 * Holds the two Thema ids that switch on this extension's Fahrtbereich handling.
 */
namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche
{
	public class Constants
	{
		public const string FB1 = "fcb30bff-2c67-4b78-8bdb-77634256b79f";
		public const string FB2 = "52151d2f-58c4-4342-8a92-45a4aec04b94";
	}
}
