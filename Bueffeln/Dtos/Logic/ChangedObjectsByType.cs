/*
 * Groups the new, changed and deleted items for the one object type named in ObjType. New and
 * changed entries are untyped objects, deletions are plain strings, and all three lists are
 * non-null after construction.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos.Logic
{
    public class ChangedObjectsByType : DtoBase
    {
        public ChangedObjectsByType()
        {
            NewItems = new List<object>();
            ChangedItems = new List<object>();
            DeletedItems = new List<string>();
        }

        public List<object> NewItems { get; set; } = new List<object>();
        public List<object> ChangedItems { get; set; } = new List<object>();
        public List<string> DeletedItems { get; set; } = new List<string>();

        /// <summary>
        /// z.B. SA00_FRAGE
        /// </summary>
        public string ObjType { get; set; }
    }
}
