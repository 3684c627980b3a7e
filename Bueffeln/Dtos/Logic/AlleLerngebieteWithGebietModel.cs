/*
 * Has the same ten properties as AlleLerngebieteModel but is a separate type with no conversion,
 * so values are copied property by property.
 */
namespace Bueffeln.Dtos.Logic
{
    public class AlleLerngebieteWithGebietModel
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
