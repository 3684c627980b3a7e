/*
 * Key-value row keyed by obj_id, with gebiet_id and thema_id strings; none of its columns carry
 * UpdatedByWebService.
 */
using SQLite;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Database
{
    public class DbSetting : DtoBase
    {
        [PrimaryKey, NotNull]
        public string obj_id { get; set; }
        public string gebiet_id { get; set; }

        public string thema_id { get; set; }
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
