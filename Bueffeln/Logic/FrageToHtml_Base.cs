/*
 * Base class for the question-type renderers that turn a FrageState into HTML for a web view.
 * GetHtml assembles the whole page from a shared header, three card containers for the current,
 * next and previous question, and a footer. The card contents come from the IFrageStateHandler
 * service. GetKarteContent asks the subclass for its type-specific KarteHtml through
 * FrageStateToKarteHtml, then adds the header line and hidden state inputs. The protected helpers
 * give subclasses the question div, resolve button, sticky wrapper and hint button, mostly by
 * delegating to IFrageToHtml_BaseLogic.
 */
using System;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;


namespace Bueffeln.Logic
{
    public abstract class FrageToHtml_Base : IFrageToHtml
    {
        protected Color richtigColor;
        protected Color falschColor;
        protected Color unbeantwortetColor;

        protected abstract KarteHtml FrageStateToKarteHtml(FrageState frageState);

        /// <summary>
        /// Colours are read from the style resources once per instance.
        /// </summary>
        public FrageToHtml_Base()
        {
            this.richtigColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
            this.falschColor = BueffelnHelper.LoadColorFromStyle("Frage_FalschBeantwortet");
            this.unbeantwortetColor = BueffelnHelper.LoadColorFromStyle("DefaultButtonColor");
        }

        /// <summary>
        /// The concatenation order fixes the DOM order: karte1 holds the current question, karte2
        /// the next one and karte3 the previous one.
        /// </summary>
        public string GetHtml(int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before)
        {
            string html = BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetHtmlHeader(frageState);
            string karteHtml = GetKarteWrapper(1, frageState);
            string karteHtml_Next = GetKarteWrapper(2, frageState_Next);
            string karteHtml_Before = GetKarteWrapper(3, frageState_Before);
            string footer = BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetHtmlFooter(webViewHeight, frageState);
            return html + karteHtml + karteHtml_Next + karteHtml_Before + footer;
        }

        /// <summary>
        /// Example: nr 2 yields a div with id karte2 and the classes karte ebene2. The footer adds
        /// karte4 and karte5 after these.
        /// </summary>
        private string GetKarteWrapper(int nr, FrageState frageState)
        {
            string html = $"<div id='karte{nr}' class='karte ebene{nr}'>";
            html += BueffelnHelper.GetService<IFrageStateHandler>().LoadKarteHtmlForInit(frageState);
            html += "</div>";
            return html;
        }

        public KarteHtml GetKarteContent(FrageState frageState)
        {
            var karteHtml = this.FrageStateToKarteHtml(frageState);
            karteHtml.HeaderContent = BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetHeaderline(frageState);

            // Geloest and Abgeschlossen both count as closed, and every other status writes open.
            // These inputs are appended after any state markup the subclass already set.
            if (frageState.AbfrageStatus == AbfrageStatus.Geloest || frageState.AbfrageStatus == AbfrageStatus.Abgeschlossen)
                karteHtml.StateContent += "<input type='hidden' name='FrageState' value='closed'>";
            else
                karteHtml.StateContent += "<input type='hidden' name='FrageState' value='open'>";

            karteHtml.StateContent += $"<input type='hidden' name='FrageId' value='{frageState.Frage.obj_id}'>";

            return karteHtml;
        }

        /// <summary>
        /// The text-to-speech block is built only when the reading setting is on, and it sits
        /// before the question div.
        /// </summary>
        protected string GetFrageDiv(FrageState frageState)
        {
            string textToSpeechHtml = "";
            if (BueffelnHelper.GetSettings().VorlesefunktionEnabled)
            {
                textToSpeechHtml = "<div style='padding-top:8px;padding-left:6px;max-height:35px;'>" + BueffelnHelper.GetService<IBbCodeConverter>().ToTextToSpeech(frageState.Frage.Fragentext) + "</div>";
            }

            string questionHtml = BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(frageState.Frage.Fragentext, frageState.Frage.obj_id, frageState.Frage.obj_id, false, true);

            string divPlatformspecific = "";
            // A question whose HTML contains an image or audio element is centred; plain text
            // keeps the default alignment.
            if (questionHtml.Contains("<img ") || questionHtml.Contains("<audio "))
                divPlatformspecific = " style=\"text-align:center;\"";

            return textToSpeechHtml + "<div class=\"Frage\"" + divPlatformspecific + ">" + questionHtml + "</div>";
        }

        protected string GetResolveButton(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetResolveButton(frageState);
        }

        protected string MakeSticky(string element)
        {
            return BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().MakeSticky(element);
        }

        /// <summary>
        /// Returns an empty string unless the question is resolved or closed and has non-empty
        /// Hinweis text. It is virtual so subclasses can change it.
        /// </summary>
        protected virtual string GetHinweisContent(FrageState frageState)
        {
            string hinweisHtml = "";
            if (frageState.AbfrageStatus == AbfrageStatus.Geloest || frageState.AbfrageStatus == AbfrageStatus.Abgeschlossen)
            {
                if (!String.IsNullOrEmpty(frageState.Frage.Hinweis))
                    hinweisHtml =
                        BueffelnHelper.GetService<IFrageToHtml_BaseLogic>().GetHinweisButton();
            }
            return hinweisHtml;
        }

    }
}
