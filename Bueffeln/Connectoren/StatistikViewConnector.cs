using Bueffeln.Dtos.Database;

namespace Bueffeln.Connectoren
{
	public static class StatistikViewConnector
    {
		/// <summary>
		/// Setzt die Daten für die nächste StatistikView
		/// </summary>
		/// <param name="activateBackButton">true wird empfohlen</param>
		/// <param name="showOnlyCircleDiagram">false Wird empfohlen</param>
		/// <param name="kapitel">Null wird empfohlen, wenn nicht null dann werden alle Statistiken dieses Kapitels angezeigt</param>
		/// <param name="unterkapitel">Null wird empfohlen, wenn nicht null dann werden alle Statistiken dieses Unterkapitels angezeigt</param>
		public static void SetData(bool activateBackButton = false, bool showOnlyCircleDiagram = false, Kapitel kapitel = null, Unterkapitel unterkapitel = null)
		{
			ActivateBackButton = activateBackButton;
			ShowOnlyCircleDiagram = showOnlyCircleDiagram;
			Kapitel = kapitel;   // Ist null wenn nicht verwendet wurde
			Unterkapitel = unterkapitel; // Ist null wenn nicht verwendet wurde
		}

		/// <summary>
		/// These properties have public setters, so they can also be changed one by one without
		/// SetData.
		/// </summary>
		public static bool ActivateBackButton { get; set; }

		public static bool ShowOnlyCircleDiagram { get; set; }
		/// <summary>
		/// When both Kapitel and Unterkapitel are null, neither filter is set.
		/// </summary>
		public static Kapitel Kapitel { get; set; }
		public static Unterkapitel Unterkapitel { get; set; }
	}
}
