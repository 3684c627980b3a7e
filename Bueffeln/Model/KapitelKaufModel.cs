/*
 * Holds the Beschreibung and TextKapitelKaufen strings and a Kapitel object, each set through
 * DtoBase.RaisePropertyChanged. The static CurrentKapitelKaufModel keeps one instance reachable
 * without a reference, and assigning another instance replaces it.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Model
{
    public class KapitelKaufModel : DtoBase
    {        
        // aktuelle Fragekatalog ist notwendig, um noch eine JavascriptReference setzen zu können.
        public static KapitelKaufModel CurrentKapitelKaufModel { get; set; }

        private string beschreibung;
        public string Beschreibung { get => beschreibung; set => RaisePropertyChanged(value, ref beschreibung, nameof(Beschreibung)); }        

        private string textKapitelKaufen;
        public string TextKapitelKaufen { get => textKapitelKaufen; set => RaisePropertyChanged(value, ref textKapitelKaufen, nameof(TextKapitelKaufen)); }

        private Kapitel kapitel;
        public Kapitel Kapitel { get => kapitel; set => RaisePropertyChanged(value, ref kapitel, nameof(Kapitel)); }
    }
}
