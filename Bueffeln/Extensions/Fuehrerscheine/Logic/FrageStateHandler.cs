/*
 * Builds the header text shown for a question: its OrgId by default, or in exam mode a numbered
 * label with points when the question belongs to the current exam set.
 */
using System.Linq;

using Bueffeln.Dtos.Database;

namespace Bueffeln.Extensions.Fuehrerscheine.Logic {
    public class FrageStateHandler : Bueffeln.Logic.FrageStateHandler {

        protected override string GetFrageHeaderText(Frage frage) {
            string text = frage.OrgId;
            if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung) {
                //Prüfungsmodus
                Frage_Key frage_key = BueffelnHelper.GetService<IPruefungsModusHandler>().GetPruefungsfragen()
                                     .Where(a => a.obj_id == frage.obj_id).FirstOrDefault();
                if (frage_key != null) {
                    // E.g. Nr 3, OrgId X1 and 4 points give "Nr. 3 [X1, 4 Pt.]". If the question
                    // isn't in the exam set, the plain OrgId is kept.
                    text = string.Format("Nr. {0} [{1}, {2} Pt.]", frage_key.Nr, text, frage.Punkte);
                }
            }

            return text;
        }
    }
}
