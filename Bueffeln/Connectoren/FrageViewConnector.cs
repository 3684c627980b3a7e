/*
 * Holds static delegates, including a getter for the web view, that callers invoke without holding
 * a reference; each is null until assigned.
 */
using Bueffeln.Controls;
using System;

namespace Bueffeln.Connectoren
{
	public static class FrageViewConnector
	{
		public static Func<HybridWebView> GetCurrentWebView { get; set; }

		public static Action FixiereHeaderColor { get; set; }
		public static Action<Action> SaveUserInputAction { get; set; }
	}
}
