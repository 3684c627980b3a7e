/*
 * Holds static delegates that callers invoke without a reference to whatever assigned them; each
 * is null until set, and each new assignment replaces the previous one.
 */
using Bueffeln.Dtos.Database;
using System;

namespace Bueffeln.Connectoren
{
	public static class FrageViewModelConnector
	{
		public static Action SaveUserInputAction { get; set; }

		public static Action<Frage_Key> ChangeToFrageAction { get; set; }
		public static Action<int> CurrentFrageUpdate { get; set; }
		/// <summary>
		/// Unlike the other members, this one returns a bool to whoever invokes it.
		/// </summary>
		public static Func<bool> BackAction { get; set; }
		public static Action ShowMenu { get; set; }

		public static Action<int> SaveUserInput { get; set; }
		public static Action<string, bool> FrageMarkiert { get; set; }
	}
}
