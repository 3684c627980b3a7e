namespace Bueffeln.Dtos
{
    /// <summary>
    /// Representiert ein Anhang einer Email.
    /// </summary>
    public class EmailAttachment
    {
        /// <summary>
        /// Mime Type des Inhaltes
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Dateiname der ausgeliefert wird, mit Endung (z.B. ".jpg")
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Binary representation des Inhaltes (Datei-Inhalt)
        /// </summary>
        public byte[] FileContent { get; set; }
    }
}
