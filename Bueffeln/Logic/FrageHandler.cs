/*
 * Records answers to questions and supplies the header text and an SQL row limit for question
 * queries. Both correct and incorrect answers go through SetAnswer. In the Queried, Fragebogen and
 * SmartPlus1Day modes, SetAnswer writes the score, the per-question score, the daily value and the
 * cached order scores within one RunInTransaction call. In any other mode it records nothing.
 * Modus starts as default_Queried and callers may change it.
 */
using System;
using System.Linq;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Shared;

namespace Bueffeln.Logic
{
    public class FrageHandler : IFrageHandler
    {
        /// <summary>
        /// Static, so answers are serialised across all FrageHandler instances, not just within
        /// one.
        /// </summary>
        static object lock_obj = new object();

        public FrageHandler()
        {
            Modus = AbfrageModus.default_Queried;
        }

        public AbfrageModus Modus { get; set; }

        public void FrageMerken(Frage frage)
        {
            BueffelnHelper.GetService<IGemerkteFrageAccess>().FrageMerken(frage);
        }

        public string GetHeaderText()
        {
            var reihenfolgeService = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();
            // Kapitel takes precedence over Unterkapitel. With Kapitel 3 and Unterkapitel 2 named
            // "Bremsen", the text is "3.2. Bremsen". With neither set, the translated
            // "allesLernen" text is returned.
            if (reihenfolgeService.Kapitel != null)
            {
                return $"{reihenfolgeService.Kapitel.Nr}. {reihenfolgeService.Kapitel.Bezeichnung}";
            }
            if (reihenfolgeService.Unterkapitel != null)
            {
                var k = BueffelnHelper.GetService<IKapitelAccess>().GetKapitel(reihenfolgeService.Unterkapitel.kapitel_id);
                return $"{k.Nr}.{reihenfolgeService.Unterkapitel.Nr}. {reihenfolgeService.Unterkapitel.Bezeichnung}";
            }
            return BueffelnHelper.Translate("allesLernen");
        }

        public void SetCorrectAnswer(Frage frage)
        {
            SetAnswer(frage, true);
        }

        public void SetIncorrectAnswer(Frage frage)
        {
            // Vibration needs the user setting, device support and a Modus other than
            // default_Prüfung. That Modus is read from the registered IFrageHandler service rather
            // than from this instance. The answer is passed on afterwards in every case.
            if(BueffelnHelper.GetSettings().VibrationOnIncorrectAnswer
               && BueffelnHelper.GetService<IVibrationHandler>().DeviceSupportsVibration()
               && BueffelnHelper.GetService<IFrageHandler>().Modus != AbfrageModus.default_Prüfung)
            {
                BueffelnHelper.GetService<IVibrationHandler>().Vibrate();
            }
            SetAnswer(frage, false);
        }

        void SetAnswer(Frage frage, bool correct)
        {
            lock(lock_obj) // don't run more than once at the same time
            {
                if(Modus == AbfrageModus.default_Queried || Modus == AbfrageModus.default_Fragebogen || Modus == AbfrageModus.default_SmartPlus1Day)
                {
                    BueffelnHelper.GetService<IDatabaseAccess>().RunInTransaction(() =>
                    {
                        BueffelnHelper.GetService<IScoreAccess>().AddScore(frage, correct);
                        FrageScore deisCurrentFrageScore = BueffelnHelper.GetService<IFrageScoreAccess>().RecalculateFrageScore(frage, correct, DateTime.Now);
                        // Runs after AddScore and RecalculateFrageScore; dividing by 100.0 turns a
                        // CalculateScore result of 85 into 0.85.
                        double totalScore = BueffelnHelper.GetService<IScoreHandler>().CalculateScore() / 100.0;
                        BueffelnHelper.GetService<ITageswertAccess>().AddAnswer(correct, totalScore);
                        // Hands the freshly recalculated FrageScore to the order handler's cached
                        // scores.
                        BueffelnHelper.GetService<IFrageReihenfolgeHandler>().UpdateCachedFragenScores(deisCurrentFrageScore);
                    });
                }
            }
        }

        public string GetFragenLimit()
        {
            // If any chapter is marked IsProbekapitel, no limit is applied; a full version also
            // gets none.
            var kapitelMitPruefungOnly = BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Where(a => a.IsProbekapitel).ToList();

            string limit = "";
            if (kapitelMitPruefungOnly.Count == 0) // Wenn es keine Probekapitel gibt -> Limit anwenden
            {
                var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();

                if (!BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(thema))
                {
                    // A ProbeProzent of zero or less falls back to GetDefaultThemaProbeProzent.
                    // ToString uses the current culture, so a decimal comma such as "0,25" is
                    // turned into "0.25" for SQL.
                    float proz = thema.ProbeProzent > 0f ? thema.ProbeProzent : GetDefaultThemaProbeProzent();
                    string prozString = proz.ToString().Replace(",", ".");
                    // Doubles single quotes so the id fits inside the quoted SQL literal below.
                    string themaId = Convert.ToString(thema.obj_id)?.Replace("'", "''");
                    // The subquery counts questions of the Thema that have no chapter or whose
                    // chapter is not IsPruefungOnly. With 0.25 and 40 such questions, round(0.25 *
                    // 40) gives LIMIT 10.
                    limit = $"LIMIT (SELECT round({prozString} * count(*)) FROM Frage f LEFT JOIN Kapitel k ON f.kapitel_id = k.obj_id WHERE f.thema_id='{themaId}' AND (k.obj_id IS NULL OR k.IsPruefungOnly != 1))";
                }
            }

            return limit;
        }

        /// <summary>
        /// Virtual, so a subclass can change the default share; 0.25 means a quarter of the counted
        /// questions.
        /// </summary>
        protected virtual float GetDefaultThemaProbeProzent()
        {
            return 0.25f;
        }
    }
}
