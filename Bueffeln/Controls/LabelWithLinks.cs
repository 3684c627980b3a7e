/*
 * Lays out text as separate Label views in an AbsoluteLayout, wrapping lines itself by measuring
 * text with a hidden label and turning each span between "<<" and ">>" into a blue label that
 * responds to taps. CreateLabels runs when Text changes or the control's size changes. It clears
 * every generated label, splits the text at line breaks or where the measured width would exceed
 * the control's width, and hands each line to PrintText. PrintText places plain and link pieces
 * left to right, keeping a link counter and an open-link flag across lines.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class LabelWithLinks : ContentView
    {
        /// <summary>
        /// Receives the zero-based index of the tapped link, counted in the order links appear in
        /// Text.
        /// </summary>
        public Action<int> ActionLinkTapped
        {
            get;
            set;
        }

        public const string LINK_START = "<<";

        public const string LINK_END = ">>";

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
                nameof(Text), typeof(string), typeof(LabelWithLinks),
                default(string), BindingMode.TwoWay,
                propertyChanged: TextChanged);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Read by GetSize and CreateLabel at layout time, but setting it alone does not rebuild
        /// the labels.
        /// </summary>
        public double FontSize
        {
            get;
            set;
        }

        /// <summary>
        /// Stays as child 0 of the layout and only measures text; CreateLabels removes every child
        /// after it.
        /// </summary>
        Label dummy;

        public LabelWithLinks()
        {
            this.Content = new AbsoluteLayout();

            this.dummy = new Label { Text = "", IsVisible=false, LineBreakMode=LineBreakMode.NoWrap };

            (this.Content as AbsoluteLayout).Children.Add(this.dummy);
        }

        double lastWidth;
        double lastHeight;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (height < 0 || width < 0)
                return;

            // Rebuilds only when the size actually changes, so repeated allocations of the same
            // size cost nothing.
            if (height != this.lastHeight || width != this.lastWidth)
            {
                this.CreateLabels();

                this.lastWidth = width;
                this.lastHeight = height;
            }
        }

        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as LabelWithLinks).CreateLabels();
        }

        private Size GetSize(string text)
        {
            this.dummy.FontSize = this.FontSize;
            this.dummy.Text = text;
            // An unbounded width gives the width of the text on one line, since the label does not
            // wrap.
            return this.dummy.Measure(double.MaxValue, this.dummy.Height, MeasureFlags.IncludeMargins).Request;
        }

        private Label CreateLabel(string text, bool asLink=false, int indexLink=0)
        {
            var label = new Label { Text = text, FontSize=this.FontSize };

            if(asLink)
            {
                label.TextColor = Color.Blue;

                TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
                gestureRecognizer.Tapped += (s, e) => ActionLinkTapped?.Invoke(indexLink);
                    
                label.GestureRecognizers.Add(gestureRecognizer);
            }

            return label;
        }

        private void CreateLabels()
        {
            // Before the first size allocation the width is not yet positive, so layout waits for
            // OnSizeAllocated.
            if (this.Width < 1)
                return;

            var layout = this.Content as AbsoluteLayout;

            while (layout.Children.Count > 1)
                layout.Children.RemoveAt(1);

            int line = 0;
            // Starts at -1 because PrintText increments before use, so the first link gets index
            // 0.
            int indexLink = -1; // simple link counter, to distinguish between several links

            string lastWord = "";
            string currentLine = "";
            string text = this.Text ?? "";
            // Both line-ending styles become a single '\r', which the loop treats as a forced line
            // break.
            text = text.Replace("\r\n", "\n").Replace("\n", '\r'.ToString());
            bool linkActive = false;
            foreach (char c in text)
            {
                if (c == '\r')
                {
                    PrintText(0, line, ref indexLink, currentLine, ref linkActive);
                    line++;
                    currentLine = lastWord = "";
                }
                else
                {
                    currentLine += c;

                    // lastWord holds the line up to and including its latest space, the last point
                    // where it can break.
                    if (c == ' ')
                        lastWord = currentLine;

                    // For "ab cd", if "ab c" is too wide, then on 'c' the text "ab " is printed
                    // and "c" carries over to the next line.
                    if (GetSize(currentLine).Width > this.Width)
                    {
                        PrintText(0, line, ref indexLink, lastWord, ref linkActive);
                        currentLine = currentLine.Remove(0, lastWord.Length);
                        lastWord = currentLine;
                        line++;
                    }
                }
            }

            if (currentLine.Length > 0)
                PrintText(0, line, ref indexLink, currentLine, ref linkActive);
        }

        private double PrintText(double x, int line, ref int indexLink, string text, ref bool linkActive)
        {
            if (string.IsNullOrEmpty(text))
                return 0;

            var layout = this.Content as AbsoluteLayout;

            // When a link is still open from the previous line, the text starts inside that link
            // at position 0.
            var index = linkActive ? 0 : text.IndexOf(LINK_START);
            if (index == -1) // simple text
            {
                var size = this.GetSize(text);
                // The y position is the line number times this piece's measured height.
                layout.Children.Add(CreateLabel(text), new Point(x, line * size.Height));
                return size.Width;
            }

            var simpleText = text.Substring(0, index);
            x += this.PrintText(x, line, ref indexLink, simpleText, ref linkActive);

            // A continued link keeps its index so a tap on either part reports the same link.
            if (!linkActive)
                indexLink++;

            var restText = linkActive ? text : text.Remove(0, index + LINK_START.Length);
            var indexEnd = restText.IndexOf(LINK_END);
            var text2 = indexEnd > -1 ? restText.Substring(0, indexEnd) : restText;
            var size2 = this.GetSize(text2);

            layout.Children.Add(CreateLabel(text2, true, indexLink), new Point(x, line * size2.Height));

            x += size2.Width;

            var rest = indexEnd > -1 ? restText.Substring(indexEnd + LINK_END.Length) : "";
            // With no closing marker the link stays open for the next line.
            linkActive = indexEnd == -1;
            return this.PrintText(x, line, ref indexLink, rest, ref linkActive);
        }
    }
}
