/*
 * Reads theme areas and theme icons through AccessBase.DbQuery for
 * ThemenAuswahlViewModel.LoadThemenGebiete, mapping each result row onto a DTO.
 */
using Bueffeln.DbAccess;
using Bueffeln.Extensions.ObdaRex.Dtos;
using Bueffeln.Extensions.ObdaRex.Dtos.Gui;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.Extensions.ObdaRex.DbAccess
{
    public class ThemaAccess : AccessBase
    {
        public List<ThemaIcon> GetThemenIcons()
        {
            // Only Bild rows of Type AppIcon count, and a theme with several such rows yields
            // several rows.
            return DbQuery<ThemaIcon>("SELECT t.obj_id AS ThemaId, b.Daten AS Icon FROM Thema t INNER JOIN Bild b ON b.thema_id = t.obj_id WHERE b.Type = 'AppIcon'");
        }

        public List<ThemenGebiet> GetThemenGebiete()
        {
            // UNION needs Gebiet and Mandant to have matching columns and drops identical rows;
            // the merged set is sorted by Bezeichnung.
            return DbQuery<ThemenGebiet>("SELECT * FROM (SELECT * FROM Gebiet UNION SELECT * FROM Mandant) ORDER BY Bezeichnung");
        }

        public Bueffeln.Dtos.Database.Gebiet GetGebiet(string thema_id)
        {
            // Returns null when the theme has no matching Gebiet row.
            return DbQuery<Bueffeln.Dtos.Database.Gebiet>("SELECT tg.obj_id AS obj_id, tg.Bezeichnung AS Bezeichnung " +
                "FROM Gebiet tg INNER JOIN Thema t ON tg.obj_id = t.gebiet_id WHERE t.obj_id = ?", thema_id).FirstOrDefault();
        }
    }
}
