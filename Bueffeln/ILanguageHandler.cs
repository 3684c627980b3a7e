using Xamarin.Forms;

namespace Bueffeln
{
    public interface ILanguageHandler
    {
        string Translate(string key);

        /// <summary>
        /// Verhält sich wie Translate, wirft aber eine Exception, wenn IsBbCode true ist aber kein Schlüssel gefunden wurde
        /// </summary>
        string TranslateFromBbCode(string bbCode);

        FormattedString TranslateFormatted(string key, double fontSize);

        bool TranslationExists(string key);
    }
}
