/*
 * Holds static texts and a score, defaulting to null and 0, plus an UpdateScore callback slot.
 */
using System;

namespace Bueffeln.Connectoren
{
	public static class LernOMeterViewConnector
	{
		public static string AllesLernenText { get; set; }
		public static string SubText { get; set; }
		public static double Score { get; set; }

		public static Action UpdateScore { get; set; }
	}
}
