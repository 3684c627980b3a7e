/*
 * Holds three strings; ThemaAcessType carries its numeric access code as text, not as an int.
 */
namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetUserThemenResult : DtoBase
    {
        public string ThemaGruppenKz { get; set; }
        public string Store { get; set; }
        public string ThemaAcessType { get; set; } //1 = Zeitraum | 2 = Fragenzahl | 3 = Permanente
    }
}
