/*
 * Holds two static delegate slots that take a Frage_Key; each is null until assigned.
 */
using Bueffeln.Dtos.Database;
using System;

namespace Bueffeln.Connectoren
{
	public static class PruefungViewConnector
	{
		public static Action<Frage_Key> ChangeToFrageAction { get; set; }
		public static Action<Frage_Key> SetSelectedMenuItemAction { get; set; }
	}
}
