/*
 * Builds the HTML for a question card in which each answer is assigned one of the answers'
 * Zuordnung values through a drop-down. FrageStateToKarteHtml picks one of three answer renderers
 * by AbfrageStatus, then fills the shared card parts and tags the state with a hidden FrageTyp
 * field. The open and user-input renderers emit one select per answer, with options built by
 * GetOptionHTML, and the user-input one preselects the stored choice. The resolved renderer drops
 * the selects and shows each stored choice, coloured against the correct value, plus any answer
 * hint. GegebeneAntworten entries are expected to be string arrays holding the answer obj_id at
 * index 0 and the chosen value at index 1.
 */
using Bueffeln.Dtos.Gui;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.Logic
{
    public class FrageToHtml_Zuordnung : FrageToHtml_Base, IFrageToHtml_Zuordnung
    {
        protected override KarteHtml FrageStateToKarteHtml(FrageState frageState)
        {
            KarteHtml body = null;

            // Only offen and UserInputGegeben are tested explicitly, so every other status falls
            // through to the resolved view.
            if (frageState.AbfrageStatus == Bueffeln.Dtos.Enums.AbfrageStatus.offen)
            {
                body = GetHtmlBody_Open(frageState);
            }
            else if (frageState.AbfrageStatus == Bueffeln.Dtos.Enums.AbfrageStatus.UserInputGegeben)
            {
                body = GetHtmlBody_SaveUserInput(frageState);
            }
            else
            {
                body = GetHtmlBody_Resolved(frageState);
            }
            // Appended after the status branch so the type marker is present whichever renderer
            // produced the body.
            body.StateContent += "<input type='hidden' name='FrageTyp' value='zuordnung'>";
            body.FrageContent = GetFrageDiv(frageState);
            body.ResolveButtonContent = GetResolveButton(frageState);
            body.HinweisContent = GetHinweisContent(frageState);
            return body;
        }

        private KarteHtml GetHtmlBody_Open(FrageState frageState)
        {
            KarteHtml kh = new KarteHtml();
            string antworten = "";
            // The flag is true only before the first answer, so an hr separator goes between
            // answers and never before the first one.
            bool antwortenAdded = true;
            foreach (var item in frageState.Antworten)
            {
                if (antwortenAdded == true)
                {
                    antwortenAdded = false;
                }
                else
                {
                    antworten += "<hr/>";
                }
                // The select id is the answer's obj_id, which is how a stored choice is later
                // matched back to its answer in GegebeneAntworten. A hidden, disabled placeholder
                // is selected first, and null is passed to GetOptionHTML so no value option is
                // preselected.
                antworten += "<div style='display:flex;align-items:center;' class='AntwortText'>" +
                    "<select id='" + item.obj_id + "' onchange='javascript:getSelectedAnswerFromSelect(this.value);return false;' >" +
                    "<option value='" + BueffelnHelper.Translate("AntwortAuswaehlen") + "' disabled selected hidden>" + BueffelnHelper.Translate("AntwortAuswaehlen") + "</option>" +
                    GetOptionHTML(frageState, null) + "</select>&nbsp;" + GetAntwortText(frageState, item) + "</div>";
            }
            kh.AntwortContent = antworten;
            return kh;
        }

        protected string GetOptionHTML(FrageState frageState, string ausgabe)
        {
            string Html = "";
            List<ComboBoxOverlayItem> added = new List<ComboBoxOverlayItem>();

            // Options come from the Zuordnung values of all answers, without duplicates and sorted
            // ascending, so every select on the card offers the same list. For example, values 3,
            // 1, 3 yield the options 1 and 3.
            var distinctSolutions = frageState.Antworten.Select(a => a.Zuordnung).Distinct().OrderBy(a => a);

            added.AddRange(distinctSolutions.Select(a => new ComboBoxOverlayItem()
            {
                Text = a.ToString()
            }));


            foreach (var item in added)
            {
                // The option whose text equals ausgabe gets the selected attribute. The
                // placeholder text or null matches no value, so nothing is marked.
                if (ausgabe == item.Text)
                {
                    Html += "\"<option selected=\"selected\" value =\"" + item.Text + "\">" + item.Text + "</option>\"";
                }
                else
                {
                    Html += "\"<option value =\"" + item.Text + "\">" + item.Text + "</option>\"";
                }
                // When only one distinct value exists, an option with value 2 is appended after
                // it, so the list holds two choices.
                if (added.Count == 1)
                {
                    Html += "\"<option value =\"2\">2</option>\"";
                }
            }
            return Html;
        }

        protected virtual KarteHtml GetHtmlBody_SaveUserInput(FrageState frageState)
        {
            KarteHtml kh = new KarteHtml();

            string antworten = "";
            bool antwortenAdded = true;
            foreach (var item in frageState.Antworten)
            {
                if (antwortenAdded == true)
                {
                    antwortenAdded = false;
                }
                else
                {
                    antworten += "<hr/>";
                }


                // Takes the first stored entry whose index 0 equals this answer's obj_id and reads
                // the chosen value from index 1. If no entry matches, ausgabe keeps the translated
                // placeholder text.
                string[] gegebeneAntwort = frageState.GegebeneAntworten.Where(a => ((string[])a)[0] == item.obj_id).FirstOrDefault() as string[];
                string ausgabe = BueffelnHelper.Translate("AntwortAuswaehlen");

                if (gegebeneAntwort != null)
                {
                    ausgabe = gegebeneAntwort[1];
                }

                antworten += "<div style='display:flex;align-items:center;' class='AntwortText'>" +
                    "<select id='" + item.obj_id + "' onchange='javascript:getSelectedAnswerFromSelect(this.value);return false;' >" +
                    "<option value='" + BueffelnHelper.Translate("AntwortAuswaehlen") + "' disabled selected hidden>" + BueffelnHelper.Translate("AntwortAuswaehlen") + "</option>" +
                    GetOptionHTML(frageState, ausgabe) + "</select>&nbsp;" + GetAntwortText(frageState, item) + "</div>";
            }


            kh.AntwortContent = antworten;

            return kh;
        }

        private KarteHtml GetHtmlBody_Resolved(FrageState frageState)
        {
            KarteHtml kh = new KarteHtml();

            string antworten = "";
            bool antwortenAdded = true;
            foreach (var item in frageState.Antworten)
            {
                if (antwortenAdded == true)
                {
                    antwortenAdded = false;
                }
                else
                {
                    antworten += "<hr/>";
                }

                string[] gegebeneAntwort = frageState.GegebeneAntworten.Where(a => ((string[])a)[0] == item.obj_id).FirstOrDefault() as string[];

                string ausgabe = BueffelnHelper.Translate("AntwortAuswaehlen");
                if (gegebeneAntwort != null)
                {
                    ausgabe = gegebeneAntwort[1];
                }

                // Zuordnung is compared as text with the stored choice, so the comparison is by
                // string equality.
                string rightAnswer = item.Zuordnung.ToString();

                // A match shows the choice in richtigColor. Otherwise the choice shows in
                // falschColor, followed by the correct value in parentheses. For example, a stored
                // 1 against a correct 2 renders as 1(2). An unanswered entry shows the placeholder
                // text this way.
                if (rightAnswer == ausgabe)
                {
                    ausgabe = "<font color='" + richtigColor.ToHexString() + "'>" + ausgabe + "</font>";
                }
                else
                {
                    ausgabe = "<font color='" + falschColor.ToHexString() + "'>" + ausgabe + "</font>(<font color='" + richtigColor.ToHexString() + "'>" + rightAnswer + "</font>)";
                }


                antworten += "<div style='display:flex;align-items:center;' class='AntwortText'>" +
                    "<span>" + ausgabe + "</span>&nbsp;" + GetAntwortText(frageState, item) + "</div>";

                // The hint is appended per answer, after that answer's row and before the next
                // separator.
                antworten += GetAntwortHinweis(item, frageState, gegebeneAntwort, rightAnswer);
            }

            kh.AntwortContent = antworten;

            return kh;
        }

        protected string GetAntwortText(FrageState frageState, Dtos.Database.Antwort item)
        {
            string ttsHtml = "";
            // When the read-aloud setting is on, a text-to-speech block is placed before the
            // rendered answer text.
            if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
            {
                ttsHtml = "<div style='padding-right:5px;'>" + BueffelnHelper.GetService<IBbCodeConverter>(true).ToTextToSpeech(item.Antworttext) + "</div>";
            }
            // gotoKarte is false for the answer text, while hints pass true.
            return ttsHtml + BueffelnHelper.GetService<IBbCodeConverter>(true).ToHtml(item.Antworttext, frageState.Frage.obj_id, item.obj_id, false /*gotoKarte*/, true /*appendAudioSpeedCode*/);
        }

        protected virtual string GetAntwortHinweis(Dtos.Database.Antwort item, FrageState frageState, string[] gegebeneAntwort, string korrekteAntwort)
        {
            string AntwortHinweis = "";
            // Returns an empty string when the answer has no hint, so nothing is added for it.
            if (!string.IsNullOrEmpty(item.Hinweis))
            {
                AntwortHinweis += "<div class='AntwortHinweis' style='width:calc(100% - 30px);display:inline-block;'>" +
                    BueffelnHelper.GetService<IBbCodeConverter>(true).ToHtml(item.Hinweis, frageState.Frage.obj_id, item.obj_id, true /*gotoKarte*/, true /*appendAudioSpeedCode*/) +
                    "</div>";
            }
            return AntwortHinweis;
        }
    }
}
