/*
 * An empty DtoBase model that adds no members to its base.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Model
{
    public class BedienungshilfeModel : DtoBase
    {
        public BedienungshilfeModel()
        { }
    }
}
