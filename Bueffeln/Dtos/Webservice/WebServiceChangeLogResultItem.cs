/*
 * Describes one change log entry: object type and id, a one-letter change code, and a timestamp.
 * Change turns the code into an enum value.
 */
using Bueffeln.Dtos.Enums;
using System;

namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceChangeLogResultItem : DtoBase
    {
        public string ObjType { get; set; }
        public string ChangeType { get; set; }
        public string ObjId { get; set; }
        public DateTime Zeitstempel { get; set; }

        public WebServiceChangeType Change
        {
            get
            {
                // Matching is exact and case-sensitive. "n", "New" or null throw
                // InvalidOperationException on every read.
                switch (ChangeType)
                {
                    case "N":
                        return WebServiceChangeType.New;

                    case "E":
                        return WebServiceChangeType.Edit;

                    case "D":
                        return WebServiceChangeType.Delete;

                    default:
                        throw new System.InvalidOperationException("ChangeType kann nur 'N', 'E' oder 'D' sein!");
                }


            }
        }
    }
}
