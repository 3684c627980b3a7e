/*
 * Holds an obj_id, a Bezeichnung and an Icon_id, all strings.
 */
namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetGebiete : DtoBase
    {
        public string obj_id { get; set; }
        public string Bezeichnung { get; set; }
        public string Icon_id { get; set; }
    }
}
