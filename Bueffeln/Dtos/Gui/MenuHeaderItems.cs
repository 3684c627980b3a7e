/*
 * Bundles four MenuItem entries into one DtoBase object and holds no logic of its own.
 */
namespace Bueffeln.Dtos.Gui
{
    public class MenuHeaderItems : DtoBase
    {
        public MenuItem Item1 { get; set; }
        public MenuItem Item2 { get; set; }
        public MenuItem Item3 { get; set; }
        public MenuItem Item4 { get; set; }
    }
}
