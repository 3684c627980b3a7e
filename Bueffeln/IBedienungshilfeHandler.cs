/*
 * Declares a parameterless contract that loads a list of Bedienungshilfe DTOs.
 */
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IBedienungshilfeHandler
    {
        List<Dtos.Gui.Bedienungshilfe> LoadBedienungshilfe();
    }
}
