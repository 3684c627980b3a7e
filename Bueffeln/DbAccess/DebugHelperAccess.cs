/*
 * Rewrites question and answer rows directly with UPDATE statements. It sets a question's update
 * time, and adds or removes text prefixes on answers.
 */
using System;
using Bueffeln.Dtos.Database;

namespace Bueffeln.DbAccess
{
    public class DebugHelperAccess : AccessBase, IDebugHelperAccess
    {
        public void SetFrageAktualisiertAm(string frageId, DateTime date)
        {
            DbExecute("UPDATE Frage SET FrageAktualisiertAm = ? WHERE obj_id = ?", Bueffeln.DateTimeExtensions.ToUnixTimestamp(date), frageId);
        }

        public void MarkCorrectAnswers()
        {
            // Adds the prefix "[x] " to correct answers, skipping texts that already start with
            // "[x]" or with "{", so repeated calls do not stack markers.
            DbExecute("UPDATE Antwort SET Antworttext = \"[x] \" || Antworttext WHERE IsKorrekt=1 AND Antworttext not like \"[x]%\" AND Antworttext not like \"{%\" ");
        }

        public void RemoveMarkerCorrectAnswers()
        {
            DbExecute("UPDATE Antwort SET Antworttext = replace(Antworttext, \"[x] \", \"\") WHERE IsKorrekt=1");
        }
        public void ShowAnswerNumber()
        {
            DbExecute("UPDATE Antwort SET Antworttext = \"[\" || Nr || \"] \" || Antworttext");
        }

        public void RemoveAnswerNumber()
        {
            // Strips "[Nr] " using each row's current Nr, so it undoes ShowAnswerNumber only where
            // Nr has not changed since then.
            DbExecute("UPDATE Antwort SET Antworttext = replace(Antworttext, \"[\" || Nr || \"] \", \"\" )");
        }
    }
}
