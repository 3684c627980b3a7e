/*
 * Every method here resolves IFrageHtmlConstruction through BueffelnHelper.GetService and forwards
 * the call, passing the instance itself plus its own arguments and returning the service's string
 * or object unchanged. The class keeps no state, and the service is looked up again on every call
 * rather than held in a field. Because each method is virtual and the service receives the
 * instance rather than loose data, any of these members the service invokes on that instance runs
 * a subclass's override. A question type can therefore replace one fragment, such as the question
 * container or the answer block, and leave every other fragment as the shared default.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Base for per-question-type HTML builders; it is not abstract, so an instance with no
    /// overrides yields the service's default rendering for every fragment.
    /// </summary>
    public class FrageHtmlBase : IFrageHtmlBase
    {
        /// <summary>
        /// Entry point for a whole page: it receives the current question state together with the
        /// next and previous states and the web view height, and forwards all of them unchanged
        /// along with the instance.
        /// </summary>
        public virtual string GetHtml(int webViewHeight, FrageState frageState, FrageState frageState_Next, FrageState frageState_Before)
        {
            // The instance is passed as the first argument so the service works with this object,
            // including any overridden members, rather than with a fixed default.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetHtml(
                this,
                webViewHeight,
                frageState,
                frageState_Next,
                frageState_Before);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetSiteHeaderHtml()
        {
            // Takes no question state, so the site header depends only on the service and on this
            // instance.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetSiteHeaderHtml(this);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetCustomeCSS()
        {
            // The spelling "Custome" is part of the shared interface member name and must match
            // the service for this call to compile.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetCustomeCSS(this);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetFontCss()
        {
            // Like the custom CSS, the font CSS takes no question state, so it does not vary from
            // one question to the next.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetFontCss(this);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string CreateEbeneHtml(FrageState frageState, int ebene)
        {
            // The level number is forwarded as given; its meaning and valid range are decided by
            // the service.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().CreateEbeneHtml(this, frageState, ebene);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string ConvertKarteToHtml(FrageState frageState, KarteHtml karte)
        {
            // Takes a KarteHtml that the caller already holds, for example one produced by
            // CreateKarteHtmlObject, and returns its HTML.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().ConvertKarteToHtml(this, frageState, karte);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual KarteHtml CreateKarteHtmlObject(FrageState frageState)
        {
            // Returns an object rather than markup, so a caller or override can change it before
            // passing it to ConvertKarteToHtml.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().CreateKarteHtmlObject(this, frageState);
        }

     
        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetFrageStateHtml(FrageState frageState)
        {
            // Overrides that extend this method, such as the matching type, call it through base
            // and append to the result, so the default state markup is kept.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetFrageStateHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetHeaderContainerHtml(FrageState frageState)
        {
            // The container markup and its CSS class are separate virtual members, so a subclass
            // can change the class alone without rebuilding the container HTML.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetHeaderContainerHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetHeaderContainerClass(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetHeaderContainerClass(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetFrageHeaderHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetFrageHeaderHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetMarkedHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetMarkedHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetBookmarkHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetBookmarkHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetFrageContainerHtml(FrageState frageState)
        {
            // A question type whose content does not fit the default layout overrides this member;
            // the matching type builds its own markup here without calling base.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetFrageContainerHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetFrageContainerClass(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetFrageContainerClass(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetVorlesenHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetVorlesenHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetAntwortHtml(FrageState frageState)
        {
            // Answer markup differs most between question types, so this is the second member the
            // matching type replaces entirely.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetAntwortHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetVorlesenHtml(Antwort antwort)
        {
            // This overload takes a single Antwort instead of a question state, so read-aloud
            // markup can be placed per answer row rather than once per question.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetVorlesenHtml(this, antwort);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetButtonsHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetButtonsHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetFrageuebersichtButtonHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetFrageuebersichtButtonHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetAntwortButtonsHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetAntwortButtonsHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetAntwortButtonJsAction(FrageState frageState)
        {
            // Returns the JavaScript action for the answer buttons as a string, kept separate from
            // the button markup so an override can change the action alone.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetAntwortButtonJsAction(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetPreviousFrageButtonHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetPreviousFrageButtonHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetFrageHelpButtonHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetFrageHelpButtonHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetNextFrageButtonHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetNextFrageButtonHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetHinweisButtonHtml(FrageState frageState)
        {
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetHinweisButtonHtml(this, frageState);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string GetSiteFooterHtml(int webViewHeight)
        {
            // The footer and the custom script both take the web view height, so markup that
            // depends on the visible area is produced at the end of the page.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().GetSiteFooterHtml(this, webViewHeight);
        }

        //--------------------------------------------------------------------------------------------------------------
        public virtual string LoadCustomeJavascript(int webViewHeight)
        {
            // Forwards only the height; any script differences between question types must come
            // from overrides of this member.
            return BueffelnHelper.GetService<IFrageHtmlConstruction>().LoadCustomeJavascript(this, webViewHeight);
        }
    }
}
