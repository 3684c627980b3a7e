/*
 * Holds a static id string and a callback that returns a Task; both are null until assigned.
 */
using Bueffeln.Dtos.Database;
using System;

namespace Bueffeln.Connectoren
{
	public static class ThemaViewConnector
	{
		public static string ThemaId { get; set; }
		public static Func<System.Threading.Tasks.Task> ScreenshotMode_DownloadDbAction { get; set; }
	}
}
