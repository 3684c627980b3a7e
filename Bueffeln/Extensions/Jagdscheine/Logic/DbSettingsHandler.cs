/*
 * Supplies default database settings for the Jagdschein extension: it takes the base defaults and
 * sets AntwortReihenfolgeBeibehalten according to IsJagdschein.
 */
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Extensions.Jagdscheine.Logic
{
    public class DbSettingsHandler : Bueffeln.Logic.DbSettingsHandler
    {
        protected override DbSettings GetDefaultValues()
        {
            DbSettings settings = base.GetDefaultValues();

            if (IsJagdschein()) { settings.AntwortReihenfolgeBeibehalten = true; }
            else { settings.AntwortReihenfolgeBeibehalten = false; }

            return settings;
        }

        /// <summary>
        /// Returns true in every case.
        /// </summary>
        private bool IsJagdschein()
        {
            return true;
        }
    }
}
