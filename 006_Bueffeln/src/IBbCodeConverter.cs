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

        bool ContainsBbCode(string text);

        string ToTextToSpeech(string textToSpeech);

        /// <summary>
        /// Turns BB code into the exam-mode info text.
        /// </summary>
        string ToPruefungsmodusInfoText(string bbCode);
    }
}
