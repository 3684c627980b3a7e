/*
 * Supplies the error-report icon for question HTML as the bytes of the extension's embedded
 * icn_fehlermelden.png.
 */
using Xamarin.Forms;

namespace Bueffeln.Extensions.Jagdscheine.Logic
{
    public class FrageToHtml_BaseLogic : Bueffeln.Logic.FrageToHtml_BaseLogic
    {
        protected override byte[] GetIconFehlerMelden()
        {
            var stream = ExtensionResources.LoadStream("icn_fehlermelden.png");
            return stream.ToByteArray();
        }
    }
}
