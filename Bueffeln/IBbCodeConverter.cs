using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Bueffeln
{
    public interface IBbCodeConverter
    {
        /// <summary>
        /// Custom handlers map tag names to functions receiving the regex match and an int.
        /// </summary>
        string ConvertBBCodeToHtml(string inputText, string parentObjId = null,
            Dictionary<string, Func<Match, int, string>> CustomeBBCodes = null,
            bool allowInvokeCSCode = true, bool autoPlay = false);

        string ConvertBBCodeToText(string inputText,
           Dictionary<string, Func<Match, int, string>> CustomeBBCodes = null,
           bool toSingeLine = false);

        /// <summary>
        /// Question or answer text as HTML; objId names the text's own object.
        /// </summary>
        string ToHtml(string text, string parentObjId, string objId, bool gotoKarte = false, bool appendAudioSpeedCode = false);

        /// <summary>
        /// Like ToHtml, with each [inp] gap as an empty input field; Item2 holds one
        /// { given, correct } pair per gap, the given part empty.
        /// </summary>
        Tuple<string, List<object>> ToHtmlWithEmptyAnswerSet(string text, string parentObjId, string objId);

        string ToPlainText(string text, bool toSingleLine);

        bool ContainsBbCode(string text);

        string ToTextToSpeech(string textToSpeech);

        /// <summary>
        /// Turns BB code into the exam-mode info text.
        /// </summary>
        string ToPruefungsmodusInfoText(string bbCode);
    }
}
