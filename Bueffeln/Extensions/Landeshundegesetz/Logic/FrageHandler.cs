/*
 * Subclass of the base question handler whose only change is to return 0.05 as the default topic
 * sample fraction.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Extensions.Landeshundegesetz.Logic;
using Bueffeln.Logic;

namespace Bueffeln.Extensions.Landeshundegesetz.Logic
{
    public class FrageHandler : Bueffeln.Logic.FrageHandler
    {
        protected override float GetDefaultThemaProbeProzent()
        {
            return 0.05f;
        }
    }
}
