/*
 * One Gebiet or Mandant row from GetThemenGebiete; LoadThemenGebiete loads the group icon through
 * Icon_id unless it is empty.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Extensions.ObdaRex.Dtos
{
    public class ThemenGebiet : DtoBase
    {
        public string obj_id { get; set; }
        public string Bezeichnung { get; set; }
        public string Icon_id { get; set; }

    }
}
