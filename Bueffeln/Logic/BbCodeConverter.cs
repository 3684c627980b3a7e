/*
 * Turns the app's BBCode markup into HTML or into plain text. Both directions rewrite tags with
 * the shared BBCodeRegex in repeated passes until none match, so nested tags resolve from the
 * innermost outward. They then unescape "\[" and hand over to a second stage for older
 * "#file.ext#" references. In HTML mode, picture, video and audio tags are looked up through the
 * picture, video and file access services and embedded as base64 data URIs, while clickable parts
 * call invokeCSCode with an action name so the host can react. Callers may pass extra tag handlers
 * that take precedence over the built-in ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    public class BbCodeConverter : IBbCodeConverter
    {
        /// <summary>
        /// Returns the converted HTML or, if something outside a single tag fails, inputText as far
        /// as it had been rewritten. allowInvokeCSCode only controls the click handler on pictures.
        /// </summary>
        public string ConvertBBCodeToHtml(string inputText, string parentObjId = null,
            Dictionary<string, Func<Match, int, string>> CustomeBBCodes = null, bool allowInvokeCSCode = true, bool autoPlay = false)
        {
            // Null is normalised so the lookups and the empty check in ConvertDeprecatedTagsToHtml
            // get a string.
            if (parentObjId == null)
                parentObjId = string.Empty;

            try
            {
                // Counts matches over all passes, not per pass; the finally block increments it
                // even when a tag fails, and custom handlers receive it as their second argument.
                var matchIndex = 0;

                // Every CRLF, CR or LF becomes <br/> before tag processing, so line breaks inside
                // tag values end up as HTML inside the generated elements.
                inputText = Regex.Replace(inputText, "(\\r\\n|\\r|\\n)", "<br/>");
                // Because a value cannot contain an unescaped '[', each pass only replaces tags
                // with no unescaped tag inside them, and the loop repeats until none are left. For
                // "[b][u]x[/u][/b]" the first pass yields "[b]<span
                // style='text-decoration:underline;'>x</span>[/b]" and the second wraps that in
                // "<b  >...</b>".
                while (BBCodeRegex.IsMatch(inputText)) // BbCode suchen und ersetzen
                    inputText = BBCodeRegex.Replace(inputText, match =>
                    {
                        try
                        {
                            /*
                                group 0 ist alles
                                group 1 ist bbcode
                                group 2 ist bbcodeatributes
                                group 3 ist htmlatributes
                                group 4 ist value
                            */
                            var result = match.Groups["start"].Value; //bestehenden text übernehmen
                            // A custom handler for the tag name wins over every built-in case; its
                            // output follows the preceding character kept in start, and a null
                            // handler leaves only that character.
                            if (CustomeBBCodes != null && CustomeBBCodes.TryGetValue(match.Groups["bbCode"].Value, out var funcCustom)) return result + funcCustom?.Invoke(match, matchIndex);
                            // Tag names are compared case-sensitively, so "[U]x[/U]" falls to the
                            // default case and becomes "<U  >x</U>".
                            switch (match.Groups["bbCode"].Value)
                            {
                                case "u":
                                    result += "<span style='text-decoration:underline;'>" + match.Groups["value"].Value +
                                              "</span>";
                                    break;
                                case "s":
                                    result += "<span style='text-decoration:line-through;'>" +
                                              match.Groups["value"].Value +
                                              "</span>";
                                    break;
                                case "center":
                                    result += "<p style='text-align:center;'>" + match.Groups["value"].Value + "</p>";
                                    break;
                                // The '=' attribute is inserted unchanged as the CSS value, e.g.
                                // "[font=Arial]x[/font]" gives "<span
                                // style='font-family:Arial'>x</span>"; color and size work the
                                // same way.
                                case "font":
                                    result += "<span style='font-family:" + match.Groups["bbCodeAtributes"].Value +
                                              "'>" + match.Groups["value"].Value + "</span>";
                                    break;
                                case "color":
                                    result += "<span style='color:" + match.Groups["bbCodeAtributes"].Value + "'>" +
                                              match.Groups["value"].Value + "</span>";
                                    break;
                                case "size":
                                    result += "<span style='font-size:" + match.Groups["bbCodeAtributes"].Value + "'>" +
                                              match.Groups["value"].Value + "</span>";
                                    break;
                                // Inside a matched value the item markers appear as "\[*]",
                                // because the value cannot hold an unescaped '[';
                                // "[list]\[*]a\[*]b[/list]" becomes "<ul
                                // ><li>a</li><li>b</li></ul>".
                                case "list":
                                    result += "<ul " + match.Groups["optionalAttributes"].Value + ">";

                                    // Each item's text runs lazily up to the next marker or the
                                    // end; whitespace inside the marker brackets is allowed, and
                                    // text before the first marker stays outside any <li>.
                                    result += Regex.Replace(match.Groups["value"].Value, "(?<alles>\\\\?\\[\\s*\\*\\s*\\](?<text>.*?)(?=\\\\?\\[\\s*\\*\\s*\\]|$))",
                                        y => { return "<li>" + y.Groups["text"].Value + "</li>"; });
                                    result += "</ul>";

                                    break;
                                // The '=' attribute becomes the href and the value becomes the
                                // link text.
                                case "url":
                                    result += "<a " + match.Groups["optionalAttributes"].Value + " href='" +
                                              match.Groups["bbCodeAtributes"].Value + "'>" + match.Groups["value"].Value +
                                              "</a>";
                                    break;
                                case "code":
                                    result += "<pre " + match.Groups["optionalAttributes"].Value + ">" +
                                              match.Groups["value"].Value + "</pre>";
                                    break;
                                case "quote":
                                    result += "<blockquote " + match.Groups["optionalAttributes"].Value + ">" +
                                              match.Groups["value"].Value + "</blockquote>";
                                    break;
                                // Only the German variant of bilingual content is shown; en tags
                                // are dropped together with their value.
                                case "de":
                                    result += match.Groups["value"].Value;
                                    break;
                                case "en":
                                    result += string.Empty;
                                    break;
                                // Shows the value, then a link whose click passes the JS-escaped
                                // value to textToSpeechAction, followed by the attribute in
                                // italics and a play icon loaded from the embedded resources and
                                // inlined as PNG data.
                                case "phon":
                                    result = $"{result}{match.Groups["value"].Value}" +
                                             "<a href='#' " +
                                             "onclick='javascript:invokeCSCode(\"textToSpeechAction\",\"" + EscapeForJsAttribute(match.Groups["value"].Value) + "\");return false;'" +
                                             "/>" +
                                             $"<i>{match.Groups["bbCodeAtributes"].Value}</i>&nbsp;&nbsp;" +
                                             "<img style='width:20px;height:20px;' alt='play' src='data:image/png;base64," + Convert.ToBase64String(
                                                 BueffelnHelper.GetService<IEmbeddedResourceHandler>(true)
                                                     .LoadImageFromConfig(@"Frage.icn_play_sound.png")
                                                     .ToByteArray()) + "' />" +
                                              "</a>";
                                    break;
                                // Same as phon but without the italic attribute text.
                                case "read":
                                    result = $"{result}{match.Groups["value"].Value}" +
                                             "<a href='#' " +
                                             "onclick='javascript:invokeCSCode(\"textToSpeechAction\",\"" + EscapeForJsAttribute(match.Groups["value"].Value) + "\");return false;'" +
                                             "/>" +
                                             "<img style='width:20px;height:20px;' alt='play' src='data:image/png;base64," + Convert.ToBase64String(
                                                 BueffelnHelper.GetService<IEmbeddedResourceHandler>(true)
                                                     .LoadImageFromConfig(@"Frage.icn_play_sound.png")
                                                     .ToByteArray()) + "' />" +
                                              "</a>";
                                    break;
                                // Pictures are looked up by parent object and file name; a miss
                                // emits an escaped marker that the final unescape turns into
                                // "[Image:name(Not Found)]". A click handler is added only when
                                // the picture has a frage_id and allowInvokeCSCode is true.
                                case "img":
                                    var bild = BueffelnHelper.GetService<IBildAccess>(true)
                                        .GetBild(parentObjId, match.Groups["value"].Value);
                                    if (bild == null)
                                    {
                                        result += @"\[Image:" + match.Groups["value"].Value + "(Not Found)]";
                                        break;
                                    }
                                    result += "<img alt='" + bild.Filename + "' " +
                                              "src='data:" + bild.ContentType + ";base64," + Convert.ToBase64String(bild.Daten) +
                                              "' " + (bild.frage_id == null || !allowInvokeCSCode ? "" : "onclick='javascript:invokeCSCode(\"showPictureAction\",\"" + bild.obj_id + "\");return false;'") +
                                              " />";

                                    break;
                                // A leading '$' in the value, or "loop" in the attribute, turns on
                                // looping; the '$' is stripped before the lookup, so
                                // "[vid]$clip.mp4[/vid]" looks up clip.mp4 while a miss reports
                                // the original "$clip.mp4".
                                case "vid":
                                    // Reassigning the parameter means one tag with "autoplay"
                                    // switches autoplay on for every video handled after it,
                                    // including those in the deprecated-tag stage.
                                    autoPlay = match.Groups["bbCodeAtributes"].Value.Contains("autoplay") || autoPlay;

                                    var isLoop = (match.Groups["value"].Value.StartsWith("$")
                                                  || match.Groups["bbCodeAtributes"].Value.Contains("loop"));
                                    var bbCodeValue = match.Groups["value"].Value.StartsWith("$")
                                        ? match.Groups["value"].Value.Substring(1)
                                        : match.Groups["value"].Value;

                                    var video = BueffelnHelper.GetService<IVideoAccess>(true)
                                        .GetVideo(parentObjId, bbCodeValue);
                                    if (video == null)
                                    {
                                        result += @"\[Video:" + match.Groups["value"].Value + "(Not Found)]";
                                        break;
                                    }
                                    // Video einbinden
                                    var vorschauBild = BueffelnHelper.GetService<IBildAccess>(true)
                                        .GetVorschauBild(video);
                                    var datei = BueffelnHelper.GetService<IDateiAccess>(true)
                                        .GetDatei(video.datei_id);
                                    // Without autoplay and with a preview picture, only the
                                    // preview is embedded, inside a link that sends "obj_id|True"
                                    // or "obj_id|False" to playVideoAction; otherwise the whole
                                    // video file is inlined with autoplay and controls, with the
                                    // preview as poster when there is one.
                                    if (!autoPlay && vorschauBild != null)
                                        result += "<div id='vid_" + video.obj_id + "'>" +
                                                  "<a " + "class='" +
                                                  (isLoop ? "lvid" : "vid") + "'" +
                                                  " href='#' " +
                                                  "onclick='javascript:invokeCSCode(\"playVideoAction\",\"" +
                                                  video.obj_id + "|" + isLoop + "\");return false;'>" +
                                                  "<img style='max-width:400px;width:100%' " +
                                                  "alt='" +
                                                  vorschauBild.Filename + "' " +
                                                  "src='data:" + vorschauBild.ContentType + ";base64," +
                                                  Convert.ToBase64String(vorschauBild.Daten) + "' />" +
                                                  "</a></div>";
                                    else
                                        result += "<video " + (isLoop ? "loop " : "") +
                                                  "style='max-width:400px;width:100%' " +
                                                  (vorschauBild != null ? "poster='data:" + vorschauBild.ContentType + ";base64," +
                                                  Convert.ToBase64String(vorschauBild.Daten) + "' " : "") + "controls " +
                                                  "autoplay " +
                                                  "playsinline>" +
                                                  "<source " +
                                                  "type='" + datei.ContentType + "' " +
                                                  "src='data:" + datei.ContentType + ";base64," +
                                                  Convert.ToBase64String(datei.Daten) + "' />" +
                                                  "</video>";
                                    break;
                                // Renders exactly like vid; the link class of the preview follows
                                // the loop flag, not which of the two tag names was used.
                                case "lvid":
                                    autoPlay = match.Groups["bbCodeAtributes"].Value.Contains("autoplay") || autoPlay;

                                    var isLLoop = (match.Groups["value"].Value.StartsWith("$")
                                                   || match.Groups["bbCodeAtributes"].Value.Contains("loop"));
                                    var myLValue = match.Groups["value"].Value.StartsWith("$")
                                        ? match.Groups["value"].Value.Substring(1)
                                        : match.Groups["value"].Value;

                                    var lVideo = BueffelnHelper.GetService<IVideoAccess>(true)
                                        .GetVideo(parentObjId, myLValue);
                                    if (lVideo == null)
                                    {
                                        result += @"\[Video:" + match.Groups["value"].Value + "(Not Found)]";
                                        break;
                                    }

                                    // Video einbinden
                                    var lVorschauBild = BueffelnHelper.GetService<IBildAccess>(true)
                                        .GetVorschauBild(lVideo);
                                    var lDatei = BueffelnHelper.GetService<IDateiAccess>(true)
                                        .GetDatei(lVideo.datei_id);
                                    if (!autoPlay && lVorschauBild != null)
                                        result += "<div id='vid_" + lVideo.obj_id + "'>" +
                                                  "<a " + "class='" +
                                                  (isLLoop ? "lvid" : "vid") + "'" +
                                                  " href='#' " +
                                                  "onclick='javascript:invokeCSCode(\"playVideoAction\",\"" +
                                                  lVideo.obj_id + "|" + isLLoop + "\");return false;'>" +
                                                  "<img style='max-width:400px;width:100%' " +
                                                  "alt='" +
                                                  lVorschauBild.Filename + "' " +
                                                  "src='data:" + lVorschauBild.ContentType + ";base64," +
                                                  Convert.ToBase64String(lVorschauBild.Daten) + "' />" +
                                                  "</a></div>";
                                    else
                                        result += "<video " + (isLLoop ? "loop " : "") +
                                                  "style='max-width:400px;width:100%' " +
                                                  (lVorschauBild != null ? "poster='data:" + lVorschauBild.ContentType + ";base64," +
                                                  Convert.ToBase64String(lVorschauBild.Daten) + "' " : "") + "controls " +
                                                  "autoplay " +
                                                  "playsinline>" +
                                                  "<source " +
                                                  "type='" + lDatei.ContentType + "' " +
                                                  "src='data:" + lDatei.ContentType + ";base64," +
                                                  Convert.ToBase64String(lDatei.Daten) + "' />" +
                                                  "</video>";
                                    break;
                                // dat and audio both embed the file found by parent object and
                                // name as an <audio> element; a miss leaves an "[Audio:name(Not
                                // Found)]" marker.
                                case "dat":
                                    var datenDatei = BueffelnHelper.GetService<IDateiAccess>(true)
                                        .GetDatei(parentObjId, match.Groups["value"].Value);
                                    if (datenDatei == null)
                                    {
                                        result += @"\[Audio:" + match.Groups["value"].Value + "(Not Found)]";
                                        break;
                                    }
                                    result += "<audio controls>" +
                                              "<source type='" + datenDatei.ContentType + "' " +
                                              "src='data:" + datenDatei.ContentType + ";base64," +
                                              Convert.ToBase64String(datenDatei.Daten) + "' />" +
                                              "</audio>";


                                    break;
                                case "audio":
                                    var audioDatei = BueffelnHelper.GetService<IDateiAccess>(true)
                                        .GetDatei(parentObjId, match.Groups["value"].Value);
                                    if (audioDatei == null)
                                    {
                                        result += @"\[Audio:" + match.Groups["value"].Value + "(Not Found)]";
                                        break;
                                    }
                                    result += "<audio controls>" +
                                              "<source type='" + audioDatei.ContentType + "' " +
                                              "src='data:" + audioDatei.ContentType + ";base64," +
                                              Convert.ToBase64String(audioDatei.Daten) + "' />" +
                                              "</audio>";

                                    break;
                                // The tag name becomes the element name and any text after
                                // whitespace in the opening tag is copied as HTML attributes, e.g.
                                // "[b class='k']x[/b]" gives "<b  class='k'>x</b>".
                                default: //alle nicht gefundenen Tags:
                                    result += "<" + match.Groups["bbCode"].Value + " " +
                                              match.Groups["optionalAttributes"].Value + " " +
                                              match.Groups["htmlAttributes"].Value + ">" + match.Groups["value"].Value +
                                              "</" + match.Groups["bbCode"].Value + ">";
                                    break;
                            }

                            return result;
                        }
                        catch (Exception ex)
                        {
                            // A failing tag is reduced to its preceding character plus its raw
                            // value, and the passes carry on with the rest of the text.
                            return match?.Groups["start"]?.Value + match?.Groups["value"]?.Value;
                        }
                        finally
                        {
                            matchIndex++;
                        }
                    });
                // Escaped brackets become a literal '[' only after the loop, so the "\[" form used
                // by list markers and not-found markers survives every pass.
                inputText = inputText.Replace(@"\[", @"[");
                // The deprecated-tag stage receives autoPlay as possibly switched on by a video
                // tag and renders in multi-line mode.
                return ConvertDeprecatedTagsToHtml(inputText, parentObjId, isSingleLine: false, allowInvokeCSCode: allowInvokeCSCode, autoplayVideo:autoPlay);
            }
            catch (Exception e)
            {
                // Because inputText is reassigned after each pass, the text returned here keeps
                // whatever was converted before the failure.
                Console.WriteLine(e.Message);
                return inputText;
            }
        }

        /// <summary>
        /// Replaces older "#name.ext#" references with embedded media, but only when parentObjId is
        /// given. The text is wrapped in a span, and each embed closes and reopens that span, so
        /// media sits between spans rather than inside one.
        /// </summary>
        public string ConvertDeprecatedTagsToHtml(string html, string parentObjId, bool isSingleLine, bool allowInvokeCSCode, bool autoplayVideo)
        {
            // In single-line mode every span opened around an embed gets float:left.
            var singleLineStyle = isSingleLine ? " style='float:left;'" : "";
            var text = $"<span>{html}</span>";
            var isLoop = false;
            if (!string.IsNullOrEmpty(parentObjId))
            {
                // Matches a '#', a name without '#' that ends in a dot plus three or four letters,
                // digits or underscores, and a closing '#'; for "#$clip.mp4#" filename is
                // "$clip.mp4".
                var regex = new Regex("(?<tag>#(?<filename>[^#]*(?<ext>\\.[a-zA-Z0-9_]{3,4}))#)",
                    RegexOptions.IgnoreCase);
                // Matches come from the text as it stood before any replacement, while
                // text.Replace swaps every occurrence of a tag, so a repeated reference is
                // embedded everywhere on its first match.
                foreach (var ma in regex.Matches(text))
                {
                    var mygroups = ((Match) ma).Groups;
                    var filename = mygroups["filename"].Value;
                    isLoop = false;

                    if (filename.StartsWith("$"))
                    {
                        isLoop = true;
                        filename = filename.Substring(1);
                    }

                    // filname mit $ wird für loop verwendet
                    var bild = BueffelnHelper.GetService<IBildAccess>(true)
                        .GetBild(parentObjId, filename);
                    var video = BueffelnHelper.GetService<IVideoAccess>(true)
                        .GetVideo(parentObjId, filename);
                    var datei = BueffelnHelper.GetService<IDateiAccess>(true)
                        .GetDatei(parentObjId, filename);

                    if (bild != null)
                    {
                        var replaceString = $"</span><span{singleLineStyle}>";

                        replaceString += "<img alt='" + bild.Filename + "' " + "src='data:" +
                                         bild.ContentType + ";base64," + Convert.ToBase64String(bild.Daten) +
                                         "' " +
                                         (bild.frage_id == null || !allowInvokeCSCode ? "" : $"onclick='javascript:invokeCSCode(\"showPictureAction\",\"{bild.obj_id}\");return false;'") +
                                         " />";

                        replaceString += $"</span><span{singleLineStyle}>";

                        text = text.Replace(mygroups["tag"].Value, replaceString);
                    }
                    else if (video != null)
                    {
                        var vorschauBild = BueffelnHelper.GetService<IBildAccess>(true)
                            .GetVorschauBild(video);

                        // A video without a preview picture is left as the raw "#name#" text.
                        if (vorschauBild != null)
                        {
                            var videoDatei = BueffelnHelper.GetService<IDateiAccess>(true)
                                .GetDatei(video.datei_id);

                            var replaceString =$"</span><span{singleLineStyle}>";

                            // With autoplay the full video is inlined with the preview as poster;
                            // otherwise only a clickable preview is embedded, as in the vid tag.
                            if (autoplayVideo)
                            {
                                replaceString += "<video " + (isLoop ? "loop " : "") + "style='max-width:400px;width:100%' " + "poster='data:" +
                                              vorschauBild.ContentType + ";base64," +
                                              Convert.ToBase64String(vorschauBild.Daten) + "' " + "controls " + "autoplay " + "playsinline>" +
                                              "<source " + "type='" + videoDatei.ContentType + "' " + "src='data:" +
                                              videoDatei.ContentType + ";base64," + Convert.ToBase64String(
                                                  videoDatei.Daten) + "' />" +
                                              "</video>";
                            }
                            else
                            {
                                // The link is written with href='_' here and becomes href='#' in
                                // the final replacement of this method.
                                replaceString += "<div id='vid_" + video.obj_id + "'>" +
                                                 "<a " + "class='" +
                                                 (isLoop ? "lvid" : "vid") + "'" +
                                                 " href='_' " +
                                                 $"onclick='javascript:invokeCSCode(\"playVideoAction\",\"{video.obj_id}|{isLoop}\");" +
                                                 "return false;'>" +
                                                 "<img style='max-width:400px;width:100%' alt='" +
                                                 vorschauBild.Filename + "' " + "src='data:" + vorschauBild.ContentType +
                                                 ";base64," + Convert.ToBase64String(vorschauBild.Daten) +
                                                 "' />" + "</a></div>";
                            }

                            replaceString += $"</span><span{singleLineStyle}>";

                            text = text.Replace(mygroups["tag"].Value, replaceString);

                        }
                    }
                    else if (datei != null)
                    {
                        var replaceString = $"</span><span{singleLineStyle}>";

                        replaceString += "<audio controls>" + "<source type='" + datei.ContentType + "' " +
                                         "src='data:" + datei.ContentType + ";base64," +
                                         Convert.ToBase64String(datei.Daten) + "' />" +
                                         "</audio>";

                        replaceString += $"</span><span{singleLineStyle}>";

                        text = text.Replace(mygroups["tag"].Value, replaceString);
                    }
                }
            }

            //Damit href='_' nicht durch href='#' ausgetauscht wird
            return text.Replace("href='_'", "href='#'");
        }

        /// <summary>
        /// Uses the same pass loop and custom-handler precedence as the HTML conversion but keeps
        /// text only. With toSingeLine, every whitespace run, line breaks included, collapses to
        /// one space and the ends are trimmed before tags are processed. On an error outside a
        /// single tag, the partly converted text is returned.
        /// </summary>
        public string ConvertBBCodeToText(string inputText, Dictionary<string, Func<Match, int, string>> CustomeBBCodes = null, bool toSingeLine = false)
        {
            try
            {
                if (toSingeLine) inputText = Regex.Replace(inputText, @"\s+", " ").Trim();

                var matchIndex = 0;
                while (BBCodeRegex.IsMatch(inputText)) // BbCode suchen und ersetzen
                {
                    inputText = BBCodeRegex.Replace(inputText, match =>
                    {
                        try
                        {
                            /*
                                group 0 ist alles
                                group 1 ist bbcode
                                group 2 ist bbcodeatributes
                                group 3 ist htmlatributes
                                group 4 ist value
                            */
                            var result = match.Groups["start"].Value; //bestehenden text übernehmen
                            if (CustomeBBCodes != null && CustomeBBCodes.TryGetValue(match.Groups["bbCode"].Value, out var funcCustom)) return result + funcCustom?.Invoke(match, matchIndex);
                            // Tags without a case of their own, such as b, audio or lvid, keep
                            // just their value; img, vid, dat, sup, sub, select and en drop their
                            // value as well.
                            switch (match.Groups["bbCode"].Value)
                            {
                                case "list":
                                    // Each "\[*]" item becomes "- " plus its text with nothing
                                    // between items, so "\[*]a\[*]b" gives "- a- b"; with
                                    // Multiline, $ also ends an item at a line break.
                                    result += Regex.Replace(match.Groups["value"].Value, @"(?<alles>\\?\[\s*\*\s*\](?<text>.*?)(?=\\?\[\s*\*\s*\]|$))", y => "- " + y.Groups["text"].Value, RegexOptions.Multiline);
                                    break;
                                case "phon":
                                    // The attribute follows the value in brackets, e.g.
                                    // "[phon=x]y[/phon]" gives "y [x]".
                                    result = $"{result}{match.Groups["value"].Value} [{match.Groups["bbCodeAtributes"].Value}]";
                                    break;
                                case "img":
                                    result += string.Empty;
                                    break;
                                case "vid":
                                    result += string.Empty;
                                    break;
                                case "dat":
                                    result += string.Empty;
                                    break;
                                case "sup":
                                    result += string.Empty;
                                    break;
                                case "sub":
                                    result += string.Empty;
                                    break;
                                case "de":
                                    result += match.Groups["value"].Value;
                                    break;
                                case "en":
                                    result += string.Empty;
                                    break;
                                case "select":
                                    result += string.Empty;
                                    break;
                                default:
                                    result += match.Groups["value"].Value;
                                    break;
                            }

                            return result;
                        }
                        catch
                        {
                            return match?.Groups["start"]?.Value + match?.Groups["value"]?.Value;
                        }
                        finally
                        {
                            matchIndex++;
                        }
                    });

                }

                inputText = inputText.Replace(@"\[", @"[");
                // The last stage removes "#...#" references instead of embedding them.
                return ConvertDeprecatedTagsToText(inputText);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                return inputText;
            }
        }

        /// <summary>
        /// Deletes each span from a '#' through the next '#' while at least two remain, so "a
        /// #x.png# b" becomes "a  b"; with an odd count the last '#' stays, as "a#b#c#d" ends as
        /// "ac#d". Unlike the HTML stage, any text between two '#' is removed, not only file names.
        /// </summary>
        public string ConvertDeprecatedTagsToText(string inputText)
        {

            //Löscht alle von der Web-Schnittstelle ("#" + "filename" + "#")
            while (inputText.IndexOf("#") < inputText.LastIndexOf("#"))
            {
                var pos = inputText.IndexOf("#");

                inputText = inputText.Substring(0, pos) + inputText.Substring(inputText.IndexOf("#", pos + 1) + 1);
            }

            return inputText;
        }

        /// <summary>
        /// Only text and parentObjId reach the conversion.
        /// </summary>
        public string ToHtml(string text, string parentObjId, string objId, bool gotoKarte = false, bool appendAudioSpeedCode = false)
        {
            return ConvertBBCodeToHtml(text, parentObjId);
        }

        /// <summary>
        /// Each "inp" tag becomes an empty text input whose id ends in its position in answerSet,
        /// and a pair of an empty string and the tag value is added to the list; two inputs for
        /// objId "k" get ids inp_k_0 and inp_k_1.
        /// </summary>
        public Tuple<string, List<object>> ToHtmlWithEmptyAnswerSet(string text, string parentObjId, string objId)
        {
            var answerSet = new List<object>();
            var html = ConvertBBCodeToHtml(text, parentObjId, new Dictionary<string, Func<Match, int, string>>
            {
                { "inp", (match, index) =>
                    {
                        answerSet.Add(new[] { string.Empty, match.Groups["value"].Value });
                        return $"<input type='text' class='inp' id='inp_{objId}_{answerSet.Count - 1}' value='' />";
                    }
                }
            });
            return Tuple.Create(html, answerSet);
        }

        public string ToPlainText(string text, bool toSingleLine)
        {
            return ConvertBBCodeToText(text, null, toSingleLine);
        }

        /// <summary>
        /// Reports markup for a complete tag or for any '#' at all, since a '#' may start a
        /// deprecated reference.
        /// </summary>
        public bool ContainsBbCode(string text)
        {
            return BBCodeRegex.IsMatch(text) || text.Contains("#");
        }

        /// <summary>
        /// Builds a play icon whose click sends the spoken text to textToSpeechAction; the text is
        /// first flattened to plain text and stripped of line breaks and double quotes before
        /// escaping. Blank input yields an empty string.
        /// </summary>
        public string ToTextToSpeech(string textToSpeech)
        {
            if (string.IsNullOrWhiteSpace(textToSpeech))
                return string.Empty;
            return
                "<img class='vorlesen-img noAction' " +
                "onclick='javascript:invokeCSCode(\"textToSpeechAction\",\"" + EscapeForJsAttribute(ConvertBBCodeToText(textToSpeech).Replace("\r", "").Replace("\n", "").Replace("\"", "")) + "\");return false;' " +
                "alt='play' " +
                "src='data:image/png;base64," + Convert.ToBase64String(BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageFromConfig(@"Frage.icn_play_sound.png").ToByteArray()) + "'>" +
                "</img>";
        }

        /// <summary>
        /// Strips only the exact lowercase forms of b, i and u, turning a closing b into a colon:
        /// "[b]Hinweis[/b] Text" becomes "Hinweis: Text".
        /// </summary>
        public string ToPruefungsmodusInfoText(string text)
        {
            text = text.Replace("[b]", "").Replace("[/b]", ":");
            text = text.Replace("[i]", "").Replace("[/i]", "");
            text = text.Replace("[u]", "").Replace("[/u]", "");
            return text;
        }

        /// <summary>
        /// Escapes backslashes first so the ones added for quotes and line breaks are not doubled,
        /// making a valid JS string literal, then HTML-encodes for the single-quoted onclick
        /// attribute: 'He said "hi"' becomes 'He said \&amp;quot;hi\&amp;quot;', which the browser
        /// decodes back before running the script. Null becomes empty.
        /// </summary>
        private static string EscapeForJsAttribute(string value)
        {
            return WebUtility.HtmlEncode((value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"")
                .Replace("\r", "\\r").Replace("\n", "\\n"));
        }

        #region Regex

        /// <summary>
        /// start is one character other than a backslash, or nothing, and every handler writes it
        /// back. bbCode is letters including ö, ä and ü. bbCodeAtributes follows '=' and stops at
        /// whitespace, '[' or '&gt;'. htmlAttributes is the rest of the opening tag after
        /// whitespace. value is lazy and holds '[' only after a backslash. The closing tag must
        /// repeat the same name through \k&lt;bbCode&gt;, with spaces allowed.
        /// </summary>
        public static Regex BBCodeRegex = new Regex(@"(?<start>[^\\]|^|)(?<alles>" +
                                                    @"\[\s*(?<bbCode>[A-Za-zöäü]*)\s*" +
                                                    @"(=\s*(?<bbCodeAtributes>(((?<=\\)\[)|[^\[\>\s])+)\s*|)" +
                                                    @"(\s+(?<htmlAttributes>(((?<=\\)\[)|[^\[\>])+)|)" +
                                                    @"\](?<value>(((?<=\\)\[)|[^\[])*?)\[\s*\/\s*\k<bbCode>\s*\])");

        #endregion
    }
}
