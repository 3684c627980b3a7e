/*
 * Replaces the base GetFilter with one chosen on each call: the current topic is looked up, and
 * the call goes to the class A handler when its GruppenKz is the class A code, otherwise to a
 * plain base handler.
 */
using Bueffeln.Extensions.AmateurfunkA.Logic;

namespace Bueffeln.Extensions.Amateurfunk.Logic
{
    public class KapitelFilterHandler: Bueffeln.Logic.KapitelFilterHandler
    {
        private Bueffeln.Logic.KapitelFilterHandler Handler
        {
            get
            {
                if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == "AMATEURFUNKKLASSEA")
                {
                    return new AmateurfunkA.Logic.KapitelFilterHandler();
                }
                else
                {
                    // Fully qualified because the bare name would mean this class, and GetFilter
                    // would then call itself forever.
                    return new Bueffeln.Logic.KapitelFilterHandler();
                }
            }
        }
        public override string GetFilter()
        {
            return Handler.GetFilter();
        }
    }
}
