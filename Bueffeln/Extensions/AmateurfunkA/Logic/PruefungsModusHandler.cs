/*
 * Picks the exam length and the exam questions from two stored settings, PruefungBereich and
 * ErweiterungLernen, which are read fresh on every call. Both methods branch on the same keys, so
 * changing one switch usually needs the matching change in the other. 210 pairs with all three
 * question requests, 90 with only the first request, and 60 with a single request for 34. Unknown
 * or missing areas fall back on ErweiterungLernen. The chosen questions get plain output text and
 * are returned through Scramble.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln.Extensions.AmateurfunkA.Logic
{
    public class PruefungsModusHandler : Bueffeln.Logic.PruefungsModusHandler
    {
        public override int GetPruefungsdauer()
        {
            string selectedBereich = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("PruefungBereich", "None").ToString();
            bool lernErweiterung = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("ErweiterungLernen", false);
            // Example: PruefungBereich "Kap2" returns 60. An unknown value such as "Foo" behaves
            // like "None", giving 210 unless ErweiterungLernen is true, in which case it gives 90.
            switch (selectedBereich)
            {
                case "All":
                    return 210;

                case "Ext":
                case "Kap1":
                    return 90;

                case "Kap2":
                case "Kap3":
                    return 60;

                case "None":
                default:
                    if (!lernErweiterung)
                    {
                        return 210;
                    }
                    else
                    {
                        return 90;
                    }
            }
        }

        public override List<Frage_Suchergebnis> GetNewPruefungsFragen()
        {
            string selectedBereich = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("PruefungBereich", "None").ToString();
            bool lernErweiterung = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("ErweiterungLernen", false);
            
            List<Frage_Suchergebnis> fragen = new List<Frage_Suchergebnis>();
            // Each branch adds to one list. "All" makes three calls asking for 51, 34 and 34,
            // using the same ids the default branch uses when ErweiterungLernen is false.
            switch (selectedBereich)
            {
                case "All":
                    fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("ba1f1983-144b-428d-b382-19b50b939a85", 51)); // Klasse E
                    fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("03c185c3-4646-4a21-8bc3-932aef5fd277", 34)); // Kap. 1
                    fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("a52545b3-e004-4197-9dfa-e8e40529ffe9", 34)); // Kap. 3
                    break;
                case "Ext":
                case "Kap1":
                    fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("ba1f1983-144b-428d-b382-19b50b939a85", 51)); // Klasse E
                    break;
                case "Kap2":
                    fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("03c185c3-4646-4a21-8bc3-932aef5fd277", 34)); // Kap. 1
                    break;
                case "Kap3":
                    fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("a52545b3-e004-4197-9dfa-e8e40529ffe9", 34)); // Kap. 3
                    break;
                case "None":
                default:
                    // The default branch always takes the first id and adds the other two only
                    // when ErweiterungLernen is false, matching the 210 or 90 chosen in
                    // GetPruefungsdauer.
                    fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("ba1f1983-144b-428d-b382-19b50b939a85", 51)); // Klasse E
                    if (!lernErweiterung)
                    {
                        fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("03c185c3-4646-4a21-8bc3-932aef5fd277", 34)); // Kap. 1
                        fragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel("a52545b3-e004-4197-9dfa-e8e40529ffe9", 34)); // Kap. 3
                    }
                    break;
            }

            foreach (var f in fragen)
            {
                // Fills AusgabeText on each returned object from its Fragentext via the BB code
                // converter, passing true, before the list is scrambled.
                f.AusgabeText = BueffelnHelper.GetService<IBbCodeConverter>().ToPlainText(f.Fragentext, true);
            }

            return fragen.Scramble();
        }
    }
}
