/*
 * Each exam-mode call first resolves Handler from the current topic, then passes the call on
 * unchanged and returns its result. The chosen handler lives in one field shared by all calls, so
 * state such as the loaded exam questions stays with it as long as the topic's group keeps the
 * same handler type.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Extensions.AmateurfunkA.Logic;
using Bueffeln.Extensions.AmateurfunkE.Logic;
using System.Collections.Generic;

namespace Bueffeln.Extensions.Amateurfunk.Logic
{
    /// <summary>
    /// Forwards every exam-mode call to a handler chosen by the current topic's group code.
    /// </summary>
    public class PruefungsModusHandler: Bueffeln.Logic.PruefungsModusHandler
    {
        private Bueffeln.Logic.PruefungsModusHandler handler;

        /// <summary>
        /// Keeps the handler across calls so exam state survives; it is replaced only when the
        /// group code no longer matches its type.
        /// </summary>
        private Bueffeln.Logic.PruefungsModusHandler Handler
        {
            get
            {
                // The topic is fetched anew on each access and its group code is compared as an
                // exact string. Any other code, including null, falls through to the plain base
                // handler.
                if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == "AMATEURFUNKKLASSEA")
                {
                    // An is-test is also false for null, so the first access under a class-A topic
                    // creates the handler as well.
                    if (handler is AmateurfunkA.Logic.PruefungsModusHandler == false)
                        handler = new AmateurfunkA.Logic.PruefungsModusHandler();
                }
                else if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == "AMATEURFUNKKLASSEE")
                {
                    if (handler is AmateurfunkE.Logic.PruefungsModusHandler == false)
                        handler = new AmateurfunkE.Logic.PruefungsModusHandler();
                }
                else if (handler == null || handler.GetType() != typeof(Bueffeln.Logic.PruefungsModusHandler))
                {
                    // The exact type comparison is needed because the A and E handlers sit in this
                    // base-typed field and count as base handlers too. An is-test would keep them
                    // for other topics.
                    handler = new Bueffeln.Logic.PruefungsModusHandler();
                }

                return handler;
            }
        }


        public override bool ThemaHatPruefung()
        {
            return Handler.ThemaHatPruefung();
        }

        public override int GetPruefungsdauer()
        {
            return Handler.GetPruefungsdauer();
        }

        /// <summary>
        /// Every call resolves Handler anew. If the topic changes between fetching new questions
        /// and reading them through GetPruefungsfragen, the read goes to a freshly made handler of
        /// the other type.
        /// </summary>
        public override List<Frage_Suchergebnis> GetNewPruefungsFragen()
        {
            return Handler.GetNewPruefungsFragen();
        }

        public override bool IsPruefungAuswertungKapitelweise()
        {
            return Handler.IsPruefungAuswertungKapitelweise();
        }

        public override bool PruefungAuswerten()
        {
            return Handler.PruefungAuswerten();
        }

        public override Dictionary<string, int> GetKapitelBestandenBei()
        {
            return Handler.GetKapitelBestandenBei();
        }

        public override int GetThemaBestandenBei()
        {
            return Handler.GetThemaBestandenBei();
        }

        public override List<Frage_Key> LoadNewPruefungsFragen()
        {
           return Handler.LoadNewPruefungsFragen();
        }

        public override List<Frage_Key> CopyPruefungsfragenToClearReferences()
        {
            return Handler.CopyPruefungsfragenToClearReferences();
        }

        public override List<Frage_Key> GetPruefungsfragen()
        {
            return Handler.GetPruefungsfragen();
        }

        public override PruefungAuswertung LoadLastPruefungAuswertung()
        {
            return Handler.LoadLastPruefungAuswertung();
        }

        public override void SetCurrentPruefungsfrage(Frage_Key frageKey)
        {
            Handler.SetCurrentPruefungsfrage(frageKey);
        }
    }
}
