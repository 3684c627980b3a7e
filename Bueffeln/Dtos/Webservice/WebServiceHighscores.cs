/*
 * Declares a result holding highscore items plus an error message, and the item type with an
 * alias, a date, and two integers, Fehlerpunkte and Dauer.
 */
using System;
using System.Collections.Generic;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceHighscoresResult : DtoBase
    {
        public List<WebServiceHighscoresResultItem> Highscores { get; set; } = new List<WebServiceHighscoresResultItem>();
        public string ErrorMessage { get; set; }
    }

    public class WebServiceHighscoresResultItem : DtoBase
    {
        public string Alias { get; set; }
        public DateTime Date { get; set; }
        public int Fehlerpunkte { get; set; }
        public int Dauer { get; set; }
    }
}
