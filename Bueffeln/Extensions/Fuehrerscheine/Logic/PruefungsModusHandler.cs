/*
 * Assembles an exam question set from the pool loaded by IFuehrerscheinFrageAccess and grades the
 * answers by error points. Counts, point targets and allowed errors depend on the class from
 * GetKlasse and on the IsErweiterungsPruefung setting. GetNewPruefungsFragen calls
 * GetFSPruefungsFragen, which combines three things: a basic part built chapter by chapter
 * (GetFSPruefGrundFragen), an additional part from chapter "2." (GetFSPruefZusatzFragen), and
 * video questions swapped into either part. Each part is redrawn in retry loops until its point
 * sum hits a target or a retry limit is reached, and a pool that is too small raises
 * ToLessQuestionInSourceException. PruefungAuswerten sums error points per chapter and decides
 * pass or fail against GetErlaubteFehlerpunkte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using Bueffeln.Extensions.Fuehrerscheine.Dtos;
using Bueffeln.Logic;

namespace Bueffeln.Extensions.Fuehrerscheine.Logic
{
    public class PruefungsModusHandler : Bueffeln.Logic.PruefungsModusHandler
    {

        #region variables

        /// <summary>
        /// One generator shared by the chapter-removal steps of the basic and additional retry
        /// loops.
        /// </summary>
        private Random rand = new Random();

        #endregion

        #region methods

        public override int GetPruefungsdauer()
        {
            // Fixed value for every class and exam kind; neither GetKlasse nor the setting is
            // consulted.
            return 30;
        }

        public override List<Frage_Suchergebnis> GetNewPruefungsFragen()
        {
            // GetErlaubteFehlerpunkte reads the same setting, so question selection and the
            // grading threshold follow one flag. If the setting is absent, the exam counts as a
            // first exam.
            var isErweiterung = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("IsErweiterungsPruefung", false);
            var res = GetFSPruefungsFragen(BueffelnHelper.GetService<IThemaAccess>().GetThema(), isErweiterung).Select(a => (Frage_Suchergebnis)a).ToList();
            foreach (var frage in res)
            {
                // AusgabeText receives the plain-text form of Fragentext from IBbCodeConverter,
                // while Fragentext keeps its markup.
                frage.AusgabeText = BueffelnHelper.GetService<IBbCodeConverter>().ToPlainText(frage.Fragentext, true);
            }
            return res;
        }

        private List<Pruefungsfrage> GetFSPruefungsFragen(Thema oThema, bool bErweiterung)
        {
            List<Pruefungsfrage> oFraListGs = null;
            List<Pruefungsfrage> oFraListZs = null;
            List<Pruefungsfrage> oFraListVideo = null;
            // The pool is loaded once and every selection below draws from this same list.
            var oFraListPool = BueffelnHelper.GetService<IFuehrerscheinFrageAccess>().GetFragenList();

            string sKlasse = GetKlasse();

            // On a first exam, A, A2, A1, AM, B, L and T get the standard basic part, 10
            // additional questions worth 33 points and 2 video questions. Mofa gets its own basic
            // part, 5 additional questions worth 15 points and no videos. Any other class,
            // including "M" and the "?" from GetKlasse, throws.
            if (!bErweiterung)
            {
                if (sKlasse == "A" || sKlasse == "A2" || sKlasse == "A1" || sKlasse == "AM" || sKlasse == "B" || sKlasse == "L" || sKlasse == "T")//A;A2;A1;AM;B;L;T
                {
                    oFraListGs = GetFSPruefGrundFragen(oFraListPool, false, false);
                    oFraListZs = GetFSPruefZusatzFragen(oFraListPool, 10, 33);
                    oFraListVideo = GetFSVideoFragen(oFraListPool, 2);
                }
                else if (sKlasse == "Mofa")
                {
                    oFraListGs = GetFSPruefGrundFragen(oFraListPool, false, true);
                    oFraListZs = GetFSPruefZusatzFragen(oFraListPool, 5, 15);
                    oFraListVideo = GetFSVideoFragen(oFraListPool, 0);
                }
                else
                {
                    throw new Exception("Für die Klasse " + sKlasse + " ist keine Ersterwerbsprüfung vorgesehen!");
                }
            }
            else
            {
                // An extension exam always adds 2 video questions and uses the reduced extension
                // quotas for the basic part. The additional part's count and point target grow per
                // class; for example, C gets 27 questions worth 89 points.
                oFraListVideo = GetFSVideoFragen(oFraListPool, 2);
                if (sKlasse == "A" || sKlasse == "A2" || sKlasse == "A1" || sKlasse == "AM" || sKlasse == "B" || sKlasse == "L" || sKlasse == "T")//A;A2;A1;AM;B;L;T
                {
                    oFraListGs = GetFSPruefGrundFragen(oFraListPool, true, false);
                    oFraListZs = GetFSPruefZusatzFragen(oFraListPool, 10, 33);
                }
                else if (sKlasse == "C")
                {
                    oFraListGs = GetFSPruefGrundFragen(oFraListPool, true, false);
                    oFraListZs = GetFSPruefZusatzFragen(oFraListPool, 27, 89);
                }
                else if (sKlasse == "C1" || sKlasse == "CE")
                {
                    oFraListGs = GetFSPruefGrundFragen(oFraListPool, true, false);
                    oFraListZs = GetFSPruefZusatzFragen(oFraListPool, 20, 66);
                }
                else if (sKlasse == "D")
                {
                    oFraListGs = GetFSPruefGrundFragen(oFraListPool, true, false);
                    oFraListZs = GetFSPruefZusatzFragen(oFraListPool, 30, 99);
                }
                else if (sKlasse == "D1")
                {
                    oFraListGs = GetFSPruefGrundFragen(oFraListPool, true, false);
                    oFraListZs = GetFSPruefZusatzFragen(oFraListPool, 25, 82);
                }
                else
                {
                    throw new Exception("Für die Klasse " + sKlasse + " ist keine Erweiterungsprüfung vorgesehen!");
                }
            }

            oFraListGs = oFraListGs.Scramble().ToList();
            oFraListZs = oFraListZs.Scramble().ToList();
            // Each video question replaces the first non-video question with equal points in the
            // part chosen by its IsGrundstoff flag, so that part's size and point sum stay
            // unchanged. If no such question exists, the video question is left out.
            foreach (var tmpFraVid in oFraListVideo)
            {
                if (tmpFraVid.IsGrundstoff) // Falls Video-Frage nur in Quelle Grundstoff vorhanden
                {
                    for (int i = 0; i <= oFraListGs.Count - 1; i++)
                    {
                        var oldGsFraVid = oFraListGs[i];
                        // The IsVideo check keeps a later video question from overwriting one
                        // already placed.
                        if (!oldGsFraVid.IsVideo && oldGsFraVid.Punkte == tmpFraVid.Punkte)
                        {
                            oFraListGs[i] = tmpFraVid;
                            break;
                        }
                    }
                }
                else // Falls Video-Frage nur in Quelle Zusatzfragen vorhanden
                {
                    for (int i = 0; i <= oFraListZs.Count - 1; i++)
                    {
                        var oldZsFraVid = oFraListZs[i];
                        if (!oldZsFraVid.IsVideo && oldZsFraVid.Punkte == tmpFraVid.Punkte)
                        {
                            oFraListZs[i] = tmpFraVid;
                            break;
                        }
                    }
                }
            }

            var oFraListAusw = new List<Pruefungsfrage>();
            oFraListAusw.AddRange(oFraListGs);
            oFraListAusw.AddRange(oFraListZs);
            return oFraListAusw.Scramble().ToList();
        }

        private List<Pruefungsfrage> GetFSPruefGrundFragen(List<Pruefungsfrage> oFraListPool, bool bErweiterung, bool bMofa)
        {
            var oFraListAusw = new List<Pruefungsfrage>();
            var htmap = new Dictionary<string, List<Pruefungsfrage>>();
            // Target sums are 54 for Mofa, 39 for an extension exam and 77 otherwise. The chapter
            // targets below add up to these: 32+21+15+6+3 = 77 over 20 questions, 16+10+10+3 = 39
            // over 10, and 11+13+15+12+3 = 54 over 15 for Mofa. iAnz5Pun, 2 or 4, is passed on as
            // each chapter's allowed deviation.
            int iSumPun = bMofa ? 54 : (bErweiterung ? 39 : 77);
            int iAnz5Pun = bErweiterung ? 2 : 4;
            int iCnt = 0;

            // Mofa has no extension quotas, so this combination is refused before any drawing.
            if (bErweiterung & bMofa) throw new Exception("Keine Erweiterungsprüfung für Mofa vorgesehen!");

            do
            {
                string sNewKap = null;
                // After the first pass one random chapter is dropped, and the ContainsKey checks
                // below redraw only that chapter while keeping the others, so each pass changes
                // one chapter's selection.
                if ((htmap.Count > 0))
                {
                    List<string> keys = new List<string>(htmap.Keys);
                    int iRandKey = keys.Count == 1 ? 0 : rand.Next(0, keys.Count);
                    htmap.Remove(keys[iRandKey]);
                }

                sNewKap = "1.1.";
                if (!htmap.ContainsKey(sNewKap))
                {
                    if (bErweiterung)
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 4, 2, false, 16, iAnz5Pun));
                    }
                    else if (bMofa)
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 3, 2, false, 11, iAnz5Pun));
                    }
                    else
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 8, 4, false, 32, iAnz5Pun));
                    }
                }

                sNewKap = "1.2.";
                if (!htmap.ContainsKey(sNewKap))
                {
                    if (bErweiterung)
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 3, 1, false, 10, iAnz5Pun));
                    }
                    else if (bMofa)
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 4, 2, false, 13, iAnz5Pun));
                    }
                    else
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 6, 1, false, 21, iAnz5Pun));
                    }
                }

                sNewKap = "1.3.";
                if (!htmap.ContainsKey(sNewKap))
                {
                    if (bErweiterung)
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 2, 0, false, 10, iAnz5Pun));
                    }
                    else if (bMofa)
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 3, 2, true, 15, iAnz5Pun));
                    }
                    else
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 3, 2, true, 15, iAnz5Pun));
                    }
                }

                if (!bMofa)
                {
                    sNewKap = "1.4.";
                    if (!htmap.ContainsKey(sNewKap))
                    {
                        if (bErweiterung)
                        {
                            htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 1, 0, false, 3, iAnz5Pun));
                        }
                        else
                        {
                            htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 2, 1, true, 6, iAnz5Pun));
                        }
                    }
                }
                else
                {
                    // For Mofa, chapters 1.4., 1.8. and 1.9. form one combined source;
                    // GetFSPruefFragenFromKapitel splits this key on ';'.
                    sNewKap = "1.4.;1.8.;1.9.";
                    if (!htmap.ContainsKey(sNewKap))
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 4, 0, false, 12, iAnz5Pun));
                    }
                }

                if (!bErweiterung)
                {
                    sNewKap = "1.5.";
                    if (!htmap.ContainsKey(sNewKap))
                    {
                        htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, 1, 0, true, 3, iAnz5Pun));
                    }
                }

                oFraListAusw.Clear();
                foreach (var fraLisKap in htmap.Values)
                {
                    oFraListAusw.AddRange(fraLisKap);
                }
                iCnt += 1;
            } while (!(oFraListAusw.Sum(a => a.Punkte) == iSumPun || iCnt >= 100));
            return oFraListAusw.Scramble().ToList();
        }

        private List<Pruefungsfrage> GetFSPruefZusatzFragen(List<Pruefungsfrage> oFraListPool, int iAnzFra, int iPunkte)
        {
            var oFraListAusw = new List<Pruefungsfrage>();
            var htmap = new Dictionary<string, List<Pruefungsfrage>>();
            int iCnt = 0;

            do
            {
                string sNewKap = null;
                if ((htmap.Count > 0))
                {
                    List<string> keys = new List<string>(htmap.Keys);
                    // Only the key "2." is ever stored, so keys.Count is 1 and the whole
                    // additional part is redrawn on each pass.
                    int iRandKey = keys.Count == 1 ? 0 : rand.Next(0, keys.Count - 1);
                    htmap.Remove(keys[iRandKey]);
                }

                sNewKap = "2.";
                if (!htmap.ContainsKey(sNewKap))
                {
                    // A deviation of 0 makes the inner loop retry up to 10 times for the exact
                    // target, and the outer loop repeats that up to 100 times. If no draw matches,
                    // the last one is returned.
                    htmap.Add(sNewKap, GetFSPruefFragenFromKapitel(oFraListPool, sNewKap, iAnzFra, 0, false, iPunkte, 0));
                }

                oFraListAusw.Clear();
                foreach (var fraLisKap in htmap.Values)
                {
                    oFraListAusw.AddRange(fraLisKap);
                }
                iCnt += 1;
            } while (!(oFraListAusw.Sum(a => a.Punkte) == iPunkte || iCnt >= 100));
            return oFraListAusw.Scramble().ToList();
        }

        private List<Pruefungsfrage> GetFSKapitelFragen(List<Pruefungsfrage> oFraListPool, string[] arrKap)
        {
            var oFraListAusw = new List<Pruefungsfrage>();
            foreach (var oFra in oFraListPool)
            {
                foreach (var kap in arrKap)
                {
                    // Prefixes must end with a dot so that "1.1." cannot match an OrgId such as
                    // "1.10.x". The check runs per pool question, so an empty pool never validates
                    // arrKap.
                    if (!kap.EndsWith(".")) throw new Exception("Falsche Kapitelangabe!");
                    // A null OrgId is treated as empty and never matches. A question is added once
                    // per prefix it matches.
                    if ((oFra.OrgId ?? "").StartsWith(kap))
                    {
                        oFraListAusw.Add(oFra);
                    }
                }
            }
            return oFraListAusw;
        }

        private List<Pruefungsfrage> GetFSPruefFragenFromKapitel(List<Pruefungsfrage> oFraListPool, string sKap, int iGesAnzFra, int iAnzFraBld, bool bMindestBld, int iPunkte, int iMaxDiff)
        {
            int cnt = 0;
            List<Pruefungsfrage> oFraListAusw = null;
            var arrKap = sKap.Split(';');
            var oFraListKap = GetFSKapitelFragen(oFraListPool, arrKap);
            // Draws up to 10 selections and keeps the first whose point sum lies within iMaxDiff
            // of iPunkte. For example, chapter 1.1. of a first exam (8 questions, target 32,
            // deviation 4) accepts 28 to 36 points. After 10 misses the last draw is returned.
            do
            {
                oFraListAusw = GetFSPruefFragenFromKapitel(oFraListKap, iGesAnzFra, iAnzFraBld, bMindestBld, sKap);
                cnt += 1;
            } while (!(Math.Abs(oFraListAusw.Sum(a => a.Punkte) - iPunkte) <= iMaxDiff || cnt >= 10));
            return oFraListAusw;
        }

        private List<Pruefungsfrage> GetFSPruefFragenFromKapitel(List<Pruefungsfrage> oFraListKap, int iGesAnzFra, int iAnzFraBld, bool bMindestBld, string sKap)
        {
            if (iGesAnzFra < iAnzFraBld) throw new Exception("Falsche Parametrisierung!");
            var oFraListAusw = new List<Pruefungsfrage>();
            int iAnzFraCnt = 0;
            int iAnzFraBldCnt = 0;
            // iAnzFraMax is the number of slots for questions without a picture; for example, 8
            // questions with 4 pictures leave 4.
            int iAnzFraMax = iGesAnzFra - iAnzFraBld;

            foreach (var oFra in oFraListKap.Scramble())
            {
                // wird pro Kapitel ausgeführt
                if (oFra.IsBild)
                {
                    // A picture question is taken in three cases: no picture quota is set
                    // (pictures may then fill any slot), the quota is not yet met, or bMindestBld
                    // is set and the non-picture slots are full. bMindestBld thus turns iAnzFraBld
                    // from an exact count into a minimum. For example, chapter 1.3. of a first
                    // exam (3 questions, 2 pictures, minimum) yields 2 or 3 picture questions.
                    if (iAnzFraBld == 0 | iAnzFraBldCnt < iAnzFraBld | (bMindestBld & iAnzFraCnt >= iAnzFraMax))
                    {
                        oFraListAusw.Add(oFra);
                        iAnzFraBldCnt += 1;
                    }
                }
                else if (!oFra.IsVideo && iAnzFraCnt < iAnzFraMax)
                {
                    oFraListAusw.Add(oFra);
                    iAnzFraCnt += 1;
                }
                // Stops as soon as the total is reached, so the selection never exceeds
                // iGesAnzFra.
                if (iAnzFraCnt + iAnzFraBldCnt >= iGesAnzFra) break;
            }

            // Throws if there are too few questions overall or too few pictures. Failures while
            // reporting are swallowed so the original exception still reaches the caller.
            if (iAnzFraCnt + iAnzFraBldCnt < iGesAnzFra | iAnzFraBldCnt < iAnzFraBld)
            {
                var oExc = new Bueffeln.Dtos.Exceptions.ToLessQuestionInSourceException("Ungenügende Anzahl Fragen in Quelle!");
                try { ExceptionHandler.ReportBackgroundException(oExc, $"oFraListKap: {oFraListKap.Count}; sKap: {sKap} + ; iAnzFraCnt: {iAnzFraCnt}; iAnzFraBldCnt: {iAnzFraBldCnt}; iGesAnzFra: {iGesAnzFra}; iAnzFraBldCnt: {iAnzFraBldCnt}; iAnzFraBld: {iAnzFraBld};"); } catch (Exception) { }
                throw oExc;
            }


            return oFraListAusw.Scramble().ToList();
        }

        private List<Pruefungsfrage> GetFSVideoFragen(List<Pruefungsfrage> oFraList, int iAnz)
        {
            var oFraListAusw = new List<Pruefungsfrage>();
            foreach (var oFra in oFraList.Scramble())
            {
                // Takes the first iAnz video questions in Scramble order; an iAnz of 0 returns an
                // empty list without throwing.
                if (oFraListAusw.Count >= iAnz) break;
                if (oFra.IsVideo) oFraListAusw.Add(oFra);
            }
            if (oFraListAusw.Count < iAnz)
            {
                var oExc = new Bueffeln.Dtos.Exceptions.ToLessQuestionInSourceException("Ungenügende Anzahl Videofragen in Quelle!");
                try { ExceptionHandler.ReportBackgroundException(oExc, $"oFraListAusw: {oFraListAusw.Count}; iAnz: {iAnz}"); } catch (Exception) { }
                throw oExc;
            }
            return oFraListAusw;
        }

        public override bool PruefungAuswerten()

        {
            var oPruefungAuswertung = new PruefungAuswertungFehlerpunkte();
            var faFra = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFragen();
            var htFeh = new Dictionary<string, int>();
            // Counts wrong 5-point questions; two of them fail the exam regardless of the
            // error-point total.
            int iCntFeh5Pun = 0;
            foreach (var fra in faFra)
            {
                BueffelnHelper.GetService<IFrageStateHandler>().ResolveSavedInput(fra, true);
                string sKap = fra.Frage.kapitel_id;
                // Every chapter present in the exam gets an entry even without errors, so the
                // result lists all of those chapters.
                if (!htFeh.ContainsKey(sKap)) htFeh.Add(sKap, 0);
                if (!fra.IsCorrect)
                {
                    htFeh[sKap] += fra.Frage.Punkte;
                    iCntFeh5Pun += fra.Frage.Punkte == 5 ? 1 : 0;
                }

            }
            var oThema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            var pKapList = BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList(true);
            oPruefungAuswertung.AnzahlFragen = faFra.Count;
            // Through the PruefungAuswertungFehlerpunkte mapping, Fehlerpunkte and
            // MaximaleFehlerpunkte are stored in the base fields AnzahlFragenRichtig and
            // BestandenBei.
            oPruefungAuswertung.Fehlerpunkte = htFeh.Select(a => a.Value).Sum();
            oPruefungAuswertung.Fragen = faFra;

            foreach (var htKey in htFeh.Keys)
            {
                var oKapitel = pKapList.Where(a => a.obj_id == htKey).FirstOrDefault();
                // A chapter's MaximaleFehlerpunkte is the sum of its question points, the error
                // total if every question were wrong. A chapter missing from GetKapitelList gets
                // an empty name.
                var oPruefungAuswertungItem = new PruefungAuswertungItemFehlerpunkte()
                {
                    AnzahlFragen = faFra.Where(a => a.Frage.kapitel_id == htKey).Count(),
                    MaximaleFehlerpunkte = faFra.Where(a => a.Frage.kapitel_id == htKey).Sum(a => a.Frage.Punkte),
                    Name = oKapitel?.Bezeichnung ?? "",
                    Fehlerpunkte = htFeh[htKey]
                };
                oPruefungAuswertung.Auswertung.Add(oPruefungAuswertungItem);
            }
            oPruefungAuswertung.MaximaleFehlerpunkte = GetErlaubteFehlerpunkte();
            // Passing needs both limits. For example, with 10 allowed, 10 error points pass, but
            // two wrong 5-point questions fail even at 10 points.
            oPruefungAuswertung.Bestanden = GetErlaubteFehlerpunkte() >= oPruefungAuswertung.Fehlerpunkte && iCntFeh5Pun < 2;
            this.SetLastPruefungAuswertung(oPruefungAuswertung);
            return oPruefungAuswertung.Bestanden;
        }

        private int GetErlaubteFehlerpunkte()
        {
            var isErweiterung = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("IsErweiterungsPruefung", false);
            string sKlasse = GetKlasse();
            // A first-exam Mofa allows 7 and an extension exam for A, A2, A1, AM, B, L or T allows
            // 6. Every other case allows 10, including first exams for those classes and extension
            // exams for the C and D classes.
            if (!isErweiterung && sKlasse == "Mofa") return 7;
            if (isErweiterung && (sKlasse == "A" || sKlasse == "A2" || sKlasse == "A1" || sKlasse == "AM" || sKlasse == "B" || sKlasse == "L" || sKlasse == "T")) return 6;
            return 10;
        }

        public static string GetKlasse()
        {
            // A null or empty container id selects the configuration node "PruefungKlasse";
            // otherwise the class comes from the theme's GruppenKz.
            bool isConfigFile = string.IsNullOrEmpty(BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId());
            if (isConfigFile)
            {
                return BueffelnHelper.GetService<IConfigurationHandler>().GetConfigNodeValue("PruefungKlasse", true);
            }
            else
            {
                switch (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz)
                {
                    case "KLASSE-A": return "A";
                    case "KLASSE-A1": return "A1";
                    case "KLASSE-A2": return "A2";
                    case "KLASSE-AM": return "AM";
                    case "KLASSE-B": return "B";
                    case "KLASSE-C": return "C";
                    case "KLASSE-C1": return "C1";
                    case "KLASSE-CE": return "CE";
                    case "KLASSE-D": return "D";
                    case "KLASSE-D1": return "D1";
                    case "KLASSE-L": return "L";
                    case "KLASSE-M": return "M";
                    case "KLASSE-T": return "T";
                    case "KLASSE-MOFA": return "Mofa";
                    // An unknown GruppenKz gives "?", which question selection rejects with an
                    // exception.
                    default: return "?";
                }
            }
        }
        #endregion
    }
}
