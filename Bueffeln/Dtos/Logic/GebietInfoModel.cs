/*
 * Holds icon bytes, an IconID, an ID and a Name.
 */
namespace Bueffeln.Dtos.Logic
{
    public class GebietInfoModel
    {
        public byte[] Icon { get; set; }
        public string ID { get; set; }
        public string IconID { get; set; }
        public string Name { get; set; }
    }
}
