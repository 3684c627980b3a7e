namespace Bueffeln.Dtos.Webservice
{
    /// <summary>
    /// Plain strings with no checks; links and picture paths arrive exactly as the server sends
    /// them.
    /// </summary>
    public class WebServiceThemaFeedResult : DtoBase
    {
        /// <summary>
        /// ThemaId welche das Feed zu diesem Thema besitzt
        /// </summary>
        public string ThemaId { get; set; }

        /// <summary>
        /// Gibt an ob das Feed dieses Themas des Benutzers aktiviert hat oder nicht
        /// </summary>
        public bool FeedActive { get; set; }

        /// <summary>
        /// z.B. Button-Bezeichnung, welche einen Link öffnet
        /// </summary>
        public string ActionLinkCaption { get; set; }
        /// <summary>
        /// z.B. https://facebook.com
        /// </summary>
        public string ActionLink { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// z.B. Der Lernapp
        /// </summary>
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        /// <summary>
        /// Dateipfad zu einem Bild, welches als URL irgendwo abliegt
        /// </summary>
        public string Picture { get; set; }
        /// <summary>
        /// z.B. Text welcher im Feed als Haupttext angezeigt wird
        /// </summary>
        public string Message { get; set; }
    }

}
