/*
 * A public static field, not a property, holding an Action<bool>; it is null until assigned.
 */
using System;

namespace Bueffeln.Connectoren
{
    public static class PruefungViewModelConnector
    {
        public static Action<bool> PruefungBeendenAction;
    }
}
