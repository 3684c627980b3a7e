/*
 * Shows one question's row in a two-column grid, with the number line and text in the wide column
 * and a round coloured dot in the 16-unit column. Every bindable property except Fragentyp has a
 * change callback that reruns SetControls. SetControls rewrites both labels and recolours the dot
 * from scratch. The constructor runs it once too, so a new row shows "0." and the not-answered
 * colour before any binding arrives.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// One question of the detailed statistics: number and original id, the question text and a
    /// mark in the colour of its state (right, partly right, wrong, not answered yet).
    /// </summary>
    public class FragenStatistikDetailItemControl : Grid
    {
        public static readonly BindableProperty NrProperty = BindableProperty.Create(nameof(Nr), typeof(int), typeof(FragenStatistikDetailItemControl), 0, propertyChanged: Property_Changed);
        public static readonly BindableProperty OrgIdProperty = BindableProperty.Create(nameof(OrgId), typeof(string), typeof(FragenStatistikDetailItemControl), null, propertyChanged: Property_Changed);
        /// <summary>
        /// The default of -1 lands in the first branch of SetControls, so an unset score reads as
        /// not answered.
        /// </summary>
        public static readonly BindableProperty ScoreProperty = BindableProperty.Create(nameof(Score), typeof(double), typeof(FragenStatistikDetailItemControl), -1.0, propertyChanged: Property_Changed);
        /// <summary>
        /// No change callback here: a new Fragentyp alone leaves the shown text as it is, and it is
        /// only read when another property triggers SetControls.
        /// </summary>
        public static readonly BindableProperty FragentypProperty = BindableProperty.Create(nameof(Fragentyp), typeof(int), typeof(FragenStatistikDetailItemControl), 0);
        public static readonly BindableProperty FragenTextProperty = BindableProperty.Create(nameof(FragenText), typeof(string), typeof(FragenStatistikDetailItemControl), null, propertyChanged: Property_Changed);

        private readonly Label nrLabel;
        private readonly Label textLabel;
        private readonly BoxView scoreBox;

        public FragenStatistikDetailItemControl()
        {
            Padding = new Thickness(20, 8);
            ColumnSpacing = 10;
            RowSpacing = 2;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = 16 });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            nrLabel = new Label { FontSize = Fonts.SmallFontSize, FontAttributes = FontAttributes.Bold };
            Children.Add(nrLabel, 0, 0);

            // At most two lines are shown; longer question text is cut off at its end.
            textLabel = new Label { FontSize = Fonts.SmallFontSize, LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 2 };
            Children.Add(textLabel, 0, 1);

            // A corner radius of half the 16-unit side turns the box into a circle.
            scoreBox = new BoxView { WidthRequest = 16, HeightRequest = 16, CornerRadius = 8, VerticalOptions = LayoutOptions.Center };
            GridExtension.AddChild(this, scoreBox, 0, 1, 2, 1);

            // The labels and the box must exist before this call, since SetControls writes to all
            // three.
            SetControls();
        }

        private static void Property_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((FragenStatistikDetailItemControl)bindable).SetControls();
        }

        /// <summary>
        /// A score of 1 is right, 0 wrong, in between partly right; -1 means never answered.
        /// </summary>
        private void SetControls()
        {
            // Nr 3 with OrgId "A12" gives "3. (A12)"; a null or empty OrgId gives just "3.".
            nrLabel.Text = string.IsNullOrEmpty(OrgId) ? $"{Nr}." : $"{Nr}. ({OrgId})";
            // Null or empty text skips the service lookup. Otherwise the text and the question
            // type go into a Frage_Suchergebnis, and the registered IBbCodeConverter turns that
            // object's Fragentext from BBCode into plain text.
            textLabel.Text = string.IsNullOrEmpty(FragenText) ? string.Empty : BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(new Dtos.Database.Frage_Suchergebnis { Fragentyp = Fragentyp, Fragentext = FragenText }.Fragentext);

            var style = BueffelnHelper.GetStyle();
            // The order of the checks matters: negatives are caught first, then 1 and above. So
            // 0.5 reads partly right, 1.2 reads right and exactly 0 reads wrong.
            if (Score < 0)
            {
                scoreBox.Color = style.Frage_NochNichtBeantwortet;
            }
            else if (Score >= 1)
            {
                scoreBox.Color = style.Frage_RichtigBeantwortet;
            }
            else if (Score > 0)
            {
                scoreBox.Color = style.Frage_TeilweiseRichtigBeantwortet;
            }
            else
            {
                scoreBox.Color = style.Frage_FalschBeantwortet;
            }
        }

        public int Nr
        {
            get => (int)GetValue(NrProperty);
            set => SetValue(NrProperty, value);
        }

        public string OrgId
        {
            get => (string)GetValue(OrgIdProperty);
            set => SetValue(OrgIdProperty, value);
        }

        public double Score
        {
            get => (double)GetValue(ScoreProperty);
            set => SetValue(ScoreProperty, value);
        }

        /// <summary>
        /// The question type as the number of FragenTyp.
        /// </summary>
        public int Fragentyp
        {
            get => (int)GetValue(FragentypProperty);
            set => SetValue(FragentypProperty, value);
        }

        public string FragenText
        {
            get => (string)GetValue(FragenTextProperty);
            set => SetValue(FragenTextProperty, value);
        }
    }
}
