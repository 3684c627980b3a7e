/*
 * A static EventHandler<string> property, not an event, so each assignment replaces the previous
 * handler.
 */
using System;

namespace Bueffeln.Connectoren
{
	public static class LoginViewConnector
	{
		public static EventHandler<string> SetLoginName { get; set; }
	}
}
