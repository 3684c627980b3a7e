/*
 * Bundles icon bytes, three ids, a name, price text and four flags; Preis is a string rather than
 * a number. GebietModel.themen holds these entries.
 */
namespace Bueffeln.Dtos.Logic
{
    public class AlleLerngebieteModel
    {
        public byte[] Icon { get; set; }
        public string ID { get; set; }
        public string InAppId { get; set; }
        public string Name { get; set; }
        public bool Downloaded { get; set; }
        public bool Kostenlos { get; set; }
        public string Preis { get; set; }
        public bool Gekauft { get; set; }
        public bool Abboniert { get; set; }
        public string GebietID { get; set; }
    }
}
