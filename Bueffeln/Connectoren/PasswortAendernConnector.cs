/*
 * Holds a static username and old password, both starting as empty strings, plus an async callback
 * slot.
 */
using System;

namespace Bueffeln.Connectoren
{
	public static class PasswortAendernConnector
	{
		public static string Benutzername { get; set; } = "";
		public static string PasswordOld { get; set; } = "";

		public static Func<System.Threading.Tasks.Task> ActionAfterPasswortGeaendert { get; set; }
	}
}
