/*
 * Maps each view key to a CalledFrom value in one static dictionary; setting a key that already
 * exists overwrites its value instead of adding a duplicate.
 */
using System.Collections.Generic;

namespace Bueffeln.Connectoren
{
	public static class CalledFromConnector
	{
		public static void SetCalledFrom(string viewKey, CalledFrom calledFrom)
		{
			if (_calledFrom.ContainsKey(viewKey))
			{
				_calledFrom[viewKey] = calledFrom;
				return;
			}

			_calledFrom.Add(viewKey, calledFrom);
		}

		public static CalledFrom GetCalledFrom(string viewKey)
		{
			if (_calledFrom.ContainsKey(viewKey))
			{
				return _calledFrom[viewKey];
			}

			// Keys that were never set fall back to Aktuell.
			return CalledFrom.Aktuell;
		}

		private static Dictionary<string, CalledFrom> _calledFrom = new Dictionary<string, CalledFrom>();
	}
}
