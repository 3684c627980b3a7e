/*
 * Keeps the selected chapter ids in one comma-separated app setting and turns them into a quoted
 * id list for filtering. The quoted list is used only when more than one chapter exists; otherwise
 * the base filter is used. SetKapitelId and GetKapitelIds read and rewrite that setting. GetFilter
 * seeds the setting with the first chapter when it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Extensions.Landeshundegesetz.Logic;
using Bueffeln.Logic;

namespace Bueffeln.Extensions.Landeshundegesetz.Logic
{
    public class KapitelFilterHandler : Bueffeln.Logic.KapitelFilterHandler
    {
        public override string GetFilter()
        {
            var allKapitelRoot = BueffelnHelper.GetService<IKapitelAccess>(true).GetFullKapitelList(false);
            if (allKapitelRoot.Count > 1)
            {
                var kapitelList = GetKapitelIds();
                if (kapitelList.Count == 0)
                {
                    // With nothing selected, the first chapter is saved as the selection and also
                    // added to the local list, so this call already filters on it.
                    SetKapitelId(allKapitelRoot.First().obj_id);
                    kapitelList.Add(allKapitelRoot.First().obj_id);
                }

                // Each id is wrapped in single quotes with any embedded quote doubled, e.g. ids a
                // and b'c give 'a','b''c'.
                return string.Join(",", kapitelList.Select(id => "'" + id.Replace("'", "''") + "'"));
            }
            return base.GetFilter();
        }

        public static void SetKapitelId(string obj_id, bool remove = false)
        {
            var allValues = GetKapitelIds();
            if (remove)
            {
                allValues.RemoveAll(a => a == obj_id);
            }
            else
            {
                if (!allValues.Contains(obj_id))
                {
                    allValues.Add(obj_id);
                }
            }

            // The whole list is written back, so removing an absent id or adding a present one
            // stores the same value again.
            BueffelnHelper.GetService<ISettingsHandler>(true).SetAppPropertyValue(Constants.KEY_KAPITELLIST_AUSWAHL, string.Join(",", allValues));
        }

        public static List<string> GetKapitelIds()
        {
            // Empty entries are dropped and each entry is trimmed, so an unset setting gives an
            // empty list and "a, ,b" gives a and b.
            return BueffelnHelper.GetService<ISettingsHandler>(true).GetAppPropertyValue(Constants.KEY_KAPITELLIST_AUSWAHL, "").Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToList();
        }
    }
}
