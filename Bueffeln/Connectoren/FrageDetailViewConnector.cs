/*
 * Holds one static, settable id string that can be read anywhere in the app.
 */
namespace Bueffeln.Connectoren
{
	public static class FrageDetailViewConnector
	{
		public static string FrageId { get; set; }
	}
}
