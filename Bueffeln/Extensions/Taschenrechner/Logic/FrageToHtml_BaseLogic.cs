/*
 * Adds a calculator icon to a question's header line by loading a PNG through the embedded
 * resource handler and inlining its bytes as a base64 data URI.
 */
using Bueffeln.Dtos.Gui;
using System;

namespace Bueffeln.Extensions.Taschenrechner.Logic
{
    public class FrageToHtml_BaseLogic : Bueffeln.Logic.FrageToHtml_BaseLogic
    {
        protected override string GetHeaderlineExtension(FrageState frageState)
        {
            var imageData = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageFromConfig("Frage.icn_taschenrechner.png").ToByteArray();
            // A click passes the element, 'callExtensionMethod' and 'taschenrechner' to the page's
            // animateElementInvokeCSCode script function.
            var result = "<div onclick=\"animateElementInvokeCSCode(this, 'callExtensionMethod', 'taschenrechner');\" class='icon'>" + 
                "<img style='max-height:38px;' src='data:image/png;base64," + Convert.ToBase64String(imageData) + "' />" +
                "</div>";
            return result;
        }
    }
}
