/*
 * Holds one static flag, shared application-wide, which stays false until set.
 */
namespace Bueffeln.Connectoren
{
	public static class GutscheinViewModelConnector
	{
		public static bool ActivateBackButton { get; set; }
	}
}
