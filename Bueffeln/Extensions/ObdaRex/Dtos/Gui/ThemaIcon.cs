/*
 * One row of ThemaAccess.GetThemenIcons: a theme id and the raw bytes of its AppIcon image.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Extensions.ObdaRex.Dtos.Gui
{
    public class ThemaIcon : DtoBase
    {
        public string themaId { get; set; }

        public byte[] Icon { get; set; }
    }
}
