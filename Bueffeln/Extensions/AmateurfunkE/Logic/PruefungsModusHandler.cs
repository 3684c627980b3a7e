/*
 * Chooses the exam duration and question set for the AmateurfunkE extension from the stored app
 * setting "PruefungBereichAmateurfunkE", which the extension's PruefungsModusView writes. Both
 * overrides read that setting and use "All" when it is unset. GetNewPruefungsFragen collects
 * questions per chapter id, fills each question's display text, and returns the result of
 * Scramble.
 */
using System.Collections.Generic;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Extensions.AmateurfunkE.Logic
{
    public class PruefungsModusHandler : Bueffeln.Logic.PruefungsModusHandler
    {

        public override int GetPruefungsdauer()
        {
            // Any stored value other than "All" yields 60. A missing setting falls back to "All"
            // and yields 180.
            if (BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<string>("PruefungBereichAmateurfunkE", "All").ToString() != "All")
            {
                return 60;
            }
            return 180;
        }

        public override List<Frage_Suchergebnis> GetNewPruefungsFragen()
        {


            var pruefungsbereich = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<string>("PruefungBereichAmateurfunkE", "All").ToString();

            List<Frage_Suchergebnis> tmpFragen = new List<Frage_Suchergebnis>();

            // Each case asks for questions of one chapter id, always with the count argument 34.
            // "All" and any unrecognised value concatenate the three chapter lists in the order
            // Kap1, Kap2, Kap3.
            switch (pruefungsbereich)
            {
                case "Kap1":
                    tmpFragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("2d4f95de-ff9a-42bc-a662-00eaa7210c20", 34));
                    break;
                case "Kap2":
                    tmpFragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("8de41395-3867-4d9f-9ea0-4482b63b5bf4", 34));
                    break;
                case "Kap3":
                    tmpFragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("7b52a14f-67f2-40e6-8133-60c6e9dd4c99", 34));
                    break;
                case "All":
                default:
                    tmpFragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("2d4f95de-ff9a-42bc-a662-00eaa7210c20", 34));
                    tmpFragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("8de41395-3867-4d9f-9ea0-4482b63b5bf4", 34));
                    tmpFragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("7b52a14f-67f2-40e6-8133-60c6e9dd4c99", 34));
                    break;
            }

            // AusgabeText is filled for every question by converting its BB-code Fragentext to
            // plain text before the list is returned.
            foreach (var frage in tmpFragen)
            {
                frage.AusgabeText = BueffelnHelper.GetService<IBbCodeConverter>().ToPlainText(frage.Fragentext, true);

            }

            return tmpFragen.Scramble();
        }


      
    }
}
