/*
 * Holds a static callback slot with no parameters; it is null until some code assigns it.
 */
using System;

namespace Bueffeln.Connectoren
{
    public static class SucheViewModelConnector
    {
        public static Action GemerkteFragenOeffnen { get; set; }
    }
}
