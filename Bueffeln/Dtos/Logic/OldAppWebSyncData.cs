/*
 * Holds a user, a password, and the date and user of the last sync.
 */
using System;

namespace Bueffeln.Dtos.Logic
{
    public class OldAppWebSyncData : DtoBase
    {
        public string User { get; set; }
        public string Password { get; set; }
        public DateTime LastSyncDate { get; set; }
        public string LastSyncUser { get; set; }
    }

}
