/*
 * An empty DtoBase model that adds no members to its base.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class HighscoreModel : DtoBase
    {
        public HighscoreModel()
        { }
    }
}
