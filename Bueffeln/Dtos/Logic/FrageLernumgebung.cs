/*
 * Holds a question id, a follow-up date, a score, and a due flag derived from them on request.
 */
using System;

namespace Bueffeln.Dtos.Logic
{
    public class FrageLernumgebung : DtoBase
    {

        public FrageLernumgebung()
        {
            FollowUpDate = DateTime.MinValue;
        }


        public string frage_id { get; set; }

        public DateTime FollowUpDate { get; set; }

        public double Score { get; set; }

        public bool IsFaellig { get; set; }


        public void SetIsFaellig()
        {
            // Due needs a date that is set and not in the future, plus Score below 0.99. The
            // constructor's DateTime.MinValue default never counts as due.
            this.IsFaellig = FollowUpDate > DateTime.MinValue && FollowUpDate <= DateTime.Now && this.Score < 0.99;
        }

    }
}
