/*
 * Builds a calculator overlay in code with Xamarin.Forms and binds it to a TaschenrechnerViewModel
 * that is set as BindingContext. The input text and result text come from Model.Eingabe and
 * Model.Ergebnis, and every button's Command is bound by name to a view model command. The labels,
 * scroll view and grids are created lazily by properties on first access. The constructor builds
 * the visual tree with the portrait grid. OnSizeAllocated later swaps between the 7x5 portrait
 * grid and the 4x8 landscape grid and sets IsLandscape and MinFontSize, which the input label's
 * text handler uses to shrink its font until the text fits.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Taschenrechner.UI
{
  public class TaschenrechnerView : Bueffeln.Overlays.OverlayBase
  {
    /// <summary>
    /// Created in the constructor before any grid is built. The nameof uses only need the name, but
    /// the grids read viewModel.Model.KommaToken, so they must not be built before this is
    /// assigned.
    /// </summary>
    private TaschenrechnerViewModel viewModel;

    /// <summary>
    /// Backing fields for the lazy properties below; each stays null until its property is first
    /// read.
    /// </summary>
    private ScrollView scrollViewAnzeige;
    private Label labelEingabe;
    private Label labelErgebnis;

    private StackLayout layoutButtons;
    private Grid buttonsPortrait;
    private Grid buttonsLandscape;

    /// <summary>
    /// Portrait sizes. FONT_SIZE is the start size of both labels before OnSizeAllocated changes
    /// them.
    /// </summary>
    const int HEIGHT_BUTTON = 50;
    const int MARGIN_LAYOUT_CONTENT = 13;
    const int FONT_SIZE = 22;

    const int FONT_SIZE_EINGABE_PORTRAIT = 22;
    const int FONT_SIZE_PORTRAIT = 22;
    /// <summary>
    /// Lower bound for the input-label shrinking loop in portrait. With a start size of 22, at most
    /// two one-point steps are possible.
    /// </summary>
    const int MIN_FONT_SIZE_EINGABE = 20;
    const int HEIGHT_BUTTON_LANDSCAPE = 35;
    const int FONT_SIZE_LANDSCAPE = 18;
    const int FONT_SIZE_EINGABE_LANDSCAPE = 22;
    const int MARGIN_LAYOUT_CONTENT_LANDSCAPE = 5;
    const int MARGIN_LAYOUT_LABEL_LANDSCAPE = 3;
    /// <summary>
    /// Equal to FONT_SIZE_EINGABE_LANDSCAPE, so in landscape the shrinking loop's FontSize &gt;
    /// MinFontSize test fails at once.
    /// </summary>
    const int MIN_FONT_SIZE_EINGABE_LANDSCAPE = 22;


    /// <summary>
    /// Filled from the main page size in OnSizeAllocated and read later by the button Height
    /// handlers. Both stay 0 until the first size allocation.
    /// </summary>
    double deviceWidth;
    double deviceHight;

    public TaschenrechnerView() : base()
    {

      // The colours must be set before the lazy label and grid getters run, because LabelErgebnis
      // and SetButton copy them at creation time rather than binding them.
      BackgroundColor = Color.White;
      this.Green = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
      this.Blue = BueffelnHelper.LoadColorFromStyle("DefaultButtonColor");
      this.ButtonBorderColor = Color.FromHex("363636");

      this.viewModel = new TaschenrechnerViewModel();
      this.BindingContext = this.viewModel;




      // First access to LabelEingabe, so this line creates the label.
      LabelEingabe.Margin = MARGIN_LAYOUT_CONTENT;




      LabelEingabe.SetBinding(Label.TextProperty, new Binding("Model.Eingabe"));
      // Runs on every property change of the input label, but only reacts to Text. The FontSize
      // and HeightRequest changes it makes also raise PropertyChanged, which this handler ignores.
      LabelEingabe.PropertyChanged += (s, e) => {

        bool schriftgroesseAngepasst = false;

        if (e.PropertyName == nameof(Label.Text))
        {
          // Resets to the start size first, so a shorter text after a long one can grow back
          // instead of keeping the last shrunken size.
          LabelEingabe.FontSize = (IsLandscape ? FONT_SIZE_EINGABE_LANDSCAPE : FONT_SIZE_EINGABE_PORTRAIT);

          // Decreases the font one point at a time while the label's unconstrained measured width
          // is at least its laid-out width. Example in portrait: start 22, min 20, so at most 22 →
          // 21 → 20. Width > 0 skips this before the first layout, when Width is still not
          // positive.
          while (LabelEingabe.Width > 0 && LabelEingabe.FontSize > MinFontSize && LabelEingabe.Measure(double.MaxValue, LabelEingabe.Height, MeasureFlags.IncludeMargins).Request.Width >= LabelEingabe.Width)
          {
            schriftgroesseAngepasst = true;
            LabelEingabe.FontSize -= 1;
          }

          // On iOS the label gets a fixed 26-point height when the font stayed at full size. After
          // shrinking it gets -1, which removes the explicit request and lets the label size
          // itself.
          if (Device.RuntimePlatform == Device.iOS)
          {
            if (!schriftgroesseAngepasst)
            {
              LabelEingabe.HeightRequest = 26;
            }
            else
            {
              LabelEingabe.HeightRequest = -1;
            }
          }
          // Keeps the end of a long input visible. The task is not awaited, and scrolling is not
          // animated.
          ScrollViewAnzeige.ScrollToAsync(LabelEingabe, ScrollToPosition.End, false);

        }
      };


      // Holds only the input label and is the scroll view's content, so only the input scrolls.
      // The result label sits outside the scroll view.
      var layoutAnzeige = new StackLayout()
      {
        Orientation = StackOrientation.Vertical,
        BackgroundColor = Color.White,
      };

      ScrollViewAnzeige.Content = layoutAnzeige;

      layoutAnzeige.Children.Add(LabelEingabe);
      LabelErgebnis.Margin = MARGIN_LAYOUT_CONTENT;
      LabelErgebnis.SetBinding(Label.TextProperty, new Binding("Model.Ergebnis"));

      // Starts in portrait. OnSizeAllocated reads Children.First() of LayoutButtons, so this
      // container must always hold exactly one grid.
      LayoutButtons.Children.Add(ButtonsPortrait);

      // Spacing 0 keeps the display, result, separator and buttons flush against each other.
      var layout = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };

      layout.Children.Add(ScrollViewAnzeige);
      layout.Children.Add(LabelErgebnis);
      // One-point separator line between the result label and the buttons.
      var lineTop = new BoxView
      {
        HeightRequest = 1,
        BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
        VerticalOptions = LayoutOptions.End
      };
      layout.Children.Add(lineTop);
      layout.Children.Add(LayoutButtons);

      this.Content = layout;
    }

    #region Layouts

    /// <summary>
    /// Created once on first read through ??, then the same instance is returned.
    /// </summary>
    private ScrollView ScrollViewAnzeige => this.scrollViewAnzeige ?? (this.scrollViewAnzeige = new ScrollView()
    {
      VerticalOptions = LayoutOptions.StartAndExpand
    });

    private Label LabelEingabe => this.labelEingabe ?? (this.labelEingabe = new Label()
    {
      TextColor = Color.Black,
      BackgroundColor = Color.White,
      FontSize = FONT_SIZE,
    });

    /// <summary>
    /// TextColor takes Green at creation, so Green must already be loaded when this is first read.
    /// </summary>
    private Label LabelErgebnis => this.labelErgebnis ?? (this.labelErgebnis = new Label()
    {
      TextColor = this.Green,
      BackgroundColor = Color.White,
      FontSize = FONT_SIZE,
    });

    /// <summary>
    /// Starts false and is only changed when OnSizeAllocated swaps the grids. The input label's
    /// text handler uses it to pick its start font size.
    /// </summary>
    bool IsLandscape { get; set; }

    /// <summary>
    /// Stays 0 until OnSizeAllocated sets it, so any text change before that has a lower bound of 0
    /// in the shrinking loop.
    /// </summary>
    double MinFontSize { get; set; }

    #endregion

    #region Buttons

    Color Green { get; set; }
    Color Blue { get; set; }
    Color ButtonBorderColor { get; set; }

    private StackLayout LayoutButtons => this.layoutButtons ?? (this.layoutButtons = new StackLayout()
    {
      VerticalOptions = LayoutOptions.End,
      BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor"),
      Orientation = StackOrientation.Vertical
    });

    /// <summary>
    /// Built on first read: 7 rows of HEIGHT_BUTTON and 5 equal star columns.
    /// </summary>
    private Grid ButtonsPortrait
    {
      get
      {
        if (this.buttonsPortrait == null)
        {

          this.buttonsPortrait = new Grid
          {
            RowDefinitions =
              {
                new RowDefinition() {Height = HEIGHT_BUTTON},
                new RowDefinition() {Height = HEIGHT_BUTTON},
                new RowDefinition() {Height = HEIGHT_BUTTON},
                new RowDefinition() {Height = HEIGHT_BUTTON},
                new RowDefinition() {Height = HEIGHT_BUTTON},
                new RowDefinition() {Height = HEIGHT_BUTTON},
                new RowDefinition() {Height = HEIGHT_BUTTON},
              },
            ColumnDefinitions =
              {
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
              },
            Margin = MARGIN_LAYOUT_CONTENT
          };


          // C spans columns 0–1 and ← spans columns 3–4, so cell (0,2) stays empty.
          var buttonC = SetButtonPortrait(this.buttonsPortrait, "C", nameof(viewModel.ClearCommand), 0, 0, this.ButtonBorderColor);
          buttonC.SetValue(Grid.ColumnSpanProperty, 2);

          var buttonLoeschen = SetButtonPortrait(this.buttonsPortrait, "←", nameof(viewModel.UndoCommand), 0, 3, this.ButtonBorderColor);
          buttonLoeschen.SetValue(Grid.ColumnSpanProperty, 2);

          SetButtonPortrait(this.buttonsPortrait, "sin", nameof(viewModel.SinusCommand), 1, 0, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "cos", nameof(viewModel.CosinusCommand), 1, 1, this.ButtonBorderColor);
          var buttonRad = SetButtonPortrait(this.buttonsPortrait, "rad", nameof(viewModel.RadCommand), 1, 2, this.ButtonBorderColor);

          var buttonDeg = SetButtonPortrait(this.buttonsPortrait, "deg", nameof(viewModel.DegCommand), 1, 3, this.ButtonBorderColor);

          SetButtonPortrait(this.buttonsPortrait, "π", nameof(viewModel.PICommand), 1, 4, this.ButtonBorderColor);

          SetButtonPortrait(this.buttonsPortrait, "ln", nameof(viewModel.lnCommand), 2, 0, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "log", nameof(viewModel.logCommand), 2, 1, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "e", nameof(viewModel.ECommand), 2, 2, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "e^x", nameof(viewModel.E_Func_Command), 2, 3, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "x^y", nameof(viewModel.X_Hoch_Command), 2, 4, this.ButtonBorderColor);

          SetButtonPortrait(this.buttonsPortrait, "7", nameof(viewModel.Nummer7Command), 3, 0, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "8", nameof(viewModel.Nummer8Command), 3, 1, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "9", nameof(viewModel.Nummer9Command), 3, 2, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "x²", nameof(viewModel.QuadratCommand), 3, 3, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "√", nameof(viewModel.WurzelCommand), 3, 4, this.ButtonBorderColor);

          SetButtonPortrait(this.buttonsPortrait, "4", nameof(viewModel.Nummer4Command), 4, 0, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "5", nameof(viewModel.Nummer5Command), 4, 1, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "6", nameof(viewModel.Nummer6Command), 4, 2, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "×", nameof(viewModel.MultiplikationCommand), 4, 3, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "÷", nameof(viewModel.DivisionCommand), 4, 4, this.ButtonBorderColor);

          SetButtonPortrait(this.buttonsPortrait, "1", nameof(viewModel.Nummer1Command), 5, 0, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "2", nameof(viewModel.Nummer2Command), 5, 1, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "3", nameof(viewModel.Nummer3Command), 5, 2, this.Blue);
          SetButtonPortrait(this.buttonsPortrait, "+", nameof(viewModel.AdditionCommand), 5, 3, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "-", nameof(viewModel.SubtraktionCommand), 5, 4, this.ButtonBorderColor);

          SetButtonPortrait(this.buttonsPortrait, "0", nameof(viewModel.Nummer0Command), 6, 0, this.Blue);
          // The label text is read from the model once, when the grid is built; it is not bound.
          SetButtonPortrait(this.buttonsPortrait, viewModel.Model.KommaToken, nameof(viewModel.KommaCommand), 6, 1, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "+/-", nameof(viewModel.VorzeichenCommand), 6, 2, this.ButtonBorderColor);


          SetButtonPortrait(this.buttonsPortrait, "( )", nameof(viewModel.KlammerCommand), 6, 3, this.ButtonBorderColor);
          SetButtonPortrait(this.buttonsPortrait, "=", nameof(viewModel.ResultCommand), 6, 4, this.Green);

          // These bindings override the fixed colours that SetButton gave the rad and deg buttons,
          // so their look follows the Model.RadColor, DegColor, RadTextColor and DegTextColor
          // properties.
          buttonRad.SetBinding(Button.BackgroundColorProperty, "Model.RadColor");
          buttonDeg.SetBinding(Button.BackgroundColorProperty, "Model.DegColor");

          buttonRad.SetBinding(Button.TextColorProperty, "Model.RadTextColor");
          buttonDeg.SetBinding(Button.TextColorProperty, "Model.DegTextColor");
        }

        return this.buttonsPortrait;
      }
    }
    /// <summary>
    /// Built on first read, normally from OnSizeAllocated: 4 rows of HEIGHT_BUTTON_LANDSCAPE and 8
    /// equal columns. All 32 cells hold one button each, with no spans.
    /// </summary>
    private Grid ButtonsLandscape
    {
      get
      {
        if (this.buttonsLandscape == null)
        {

          this.buttonsLandscape = new Grid
          {
            RowDefinitions =
              {
                new RowDefinition() {Height = HEIGHT_BUTTON_LANDSCAPE},
                new RowDefinition() {Height = HEIGHT_BUTTON_LANDSCAPE},
                new RowDefinition() {Height = HEIGHT_BUTTON_LANDSCAPE},
                new RowDefinition() {Height = HEIGHT_BUTTON_LANDSCAPE},
              },
            ColumnDefinitions =
              {
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
              },
            Margin = MARGIN_LAYOUT_CONTENT_LANDSCAPE

          };

          SetButtonLandscape(this.buttonsLandscape, "C", nameof(viewModel.ClearCommand), 0, 0, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "←", nameof(viewModel.UndoCommand), 0, 1, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "7", nameof(viewModel.Nummer7Command), 0, 2, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "8", nameof(viewModel.Nummer8Command), 0, 3, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "9", nameof(viewModel.Nummer9Command), 0, 4, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "+", nameof(viewModel.AdditionCommand), 0, 5, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "√", nameof(viewModel.WurzelCommand), 0, 6, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "x²", nameof(viewModel.QuadratCommand), 0, 7, this.ButtonBorderColor);

          SetButtonLandscape(this.buttonsLandscape, "ln", nameof(viewModel.lnCommand), 1, 0, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "log", nameof(viewModel.logCommand), 1, 1, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "4", nameof(viewModel.Nummer4Command), 1, 2, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "5", nameof(viewModel.Nummer5Command), 1, 3, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "6", nameof(viewModel.Nummer6Command), 1, 4, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "-", nameof(viewModel.SubtraktionCommand), 1, 5, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "e", nameof(viewModel.ECommand), 1, 6, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "π", nameof(viewModel.PICommand), 1, 7, this.ButtonBorderColor);

          var buttonRad = SetButtonLandscape(this.buttonsLandscape, "rad", nameof(viewModel.RadCommand), 2, 0, this.ButtonBorderColor);
          var buttonDeg = SetButtonLandscape(this.buttonsLandscape, "deg", nameof(viewModel.DegCommand), 2, 1, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "1", nameof(viewModel.Nummer1Command), 2, 2, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "2", nameof(viewModel.Nummer2Command), 2, 3, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "3", nameof(viewModel.Nummer3Command), 2, 4, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, "×", nameof(viewModel.MultiplikationCommand), 2, 5, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "x^y", nameof(viewModel.X_Hoch_Command), 2, 6, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "e^x", nameof(viewModel.E_Func_Command), 2, 7, this.ButtonBorderColor);


          SetButtonLandscape(this.buttonsLandscape, "sin", nameof(viewModel.SinusCommand), 3, 0, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "cos", nameof(viewModel.CosinusCommand), 3, 1, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "0", nameof(viewModel.Nummer0Command), 3, 2, this.Blue);
          SetButtonLandscape(this.buttonsLandscape, viewModel.Model.KommaToken, nameof(viewModel.KommaCommand), 3, 3, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "+/-", nameof(viewModel.VorzeichenCommand), 3, 4, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "÷", nameof(viewModel.DivisionCommand), 3, 5, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "( )", nameof(viewModel.KlammerCommand), 3, 6, this.ButtonBorderColor);
          SetButtonLandscape(this.buttonsLandscape, "=", nameof(viewModel.ResultCommand), 3, 7, this.Green);



          // Same colour bindings as in portrait. Both grids exist separately, so each rad/deg pair
          // needs its own bindings.
          buttonRad.SetBinding(Button.BackgroundColorProperty, "Model.RadColor");
          buttonDeg.SetBinding(Button.BackgroundColorProperty, "Model.DegColor");

          buttonRad.SetBinding(Button.TextColorProperty, "Model.RadTextColor");
          buttonDeg.SetBinding(Button.TextColorProperty, "Model.DegTextColor");

        }

        return this.buttonsLandscape;
      }
    }

    /// <summary>
    /// Switches grids and label styling when the orientation changes. In portrait it also caps the
    /// grid's height.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);

      // Read before the negative-size check, so the main page size is recorded even on calls that
      // return early.
      deviceWidth = Xamarin.Forms.Application.Current.MainPage.Width;
      deviceHight = Xamarin.Forms.Application.Current.MainPage.Height;

      // Xamarin.Forms reports negative sizes before a real layout; nothing is changed in that
      // case.
      if (height < 0 || width < 0)
      {
        return;
      }

      // Only a strictly taller size counts as portrait. A square size goes to the landscape
      // branch.
      if (height > width)
      {
        this.MinFontSize = MIN_FONT_SIZE_EINGABE;
        // Rebuilds only when the other grid is showing, so repeated size changes in the same
        // orientation keep the current grid. Clearing before adding keeps exactly one child for
        // the First() check.
        if (!Object.Equals(this.LayoutButtons.Children.First(), this.ButtonsPortrait))
        {
          IsLandscape = false;
          this.LabelErgebnis.Margin = MARGIN_LAYOUT_CONTENT;
          this.LabelErgebnis.FontSize = FONT_SIZE_PORTRAIT;

          this.LabelEingabe.Margin = MARGIN_LAYOUT_CONTENT;
          this.LabelEingabe.FontSize = FONT_SIZE_EINGABE_PORTRAIT;

          this.LayoutButtons.Children.Clear();
          this.LayoutButtons.Children.Add(this.ButtonsPortrait);
        }

        // Limits the portrait grid to 60% of the view height by shrinking every row equally.
        // Example: Height 600, margins 13+13 → (600·0.6 − 26) / 7 ≈ 47.7, stored as 47. Rows are
        // never grown back here, and before layout the grid Height is negative, so the test fails.
        var prozentBildschirmAnzeigeButtons = 0.6;
        if ((this.ButtonsPortrait.Height / this.Height) > prozentBildschirmAnzeigeButtons)
        {
          double newHeight = ((this.Height * prozentBildschirmAnzeigeButtons) - this.ButtonsPortrait.Margin.VerticalThickness) / this.ButtonsPortrait.RowDefinitions.Count;
          foreach (var rowDefinition in this.ButtonsPortrait.RowDefinitions)
          {
            rowDefinition.Height = (int)newHeight;
          }

        }
      }
      else
      {
        // The landscape grid has no height cap. It switches in a smaller input margin, with no
        // bottom margin on the input and no top margin on the result, so both labels sit close
        // together.
        this.MinFontSize = MIN_FONT_SIZE_EINGABE_LANDSCAPE;
        if (!Object.Equals(this.LayoutButtons.Children.First(), this.ButtonsLandscape))
        {
          IsLandscape = true;
          this.LabelEingabe.Margin = new Thickness(MARGIN_LAYOUT_LABEL_LANDSCAPE, MARGIN_LAYOUT_LABEL_LANDSCAPE, MARGIN_LAYOUT_LABEL_LANDSCAPE, 0);
          this.LabelEingabe.FontSize = FONT_SIZE_EINGABE_LANDSCAPE;

          this.LabelErgebnis.Margin = new Thickness(MARGIN_LAYOUT_LABEL_LANDSCAPE, 0, MARGIN_LAYOUT_LABEL_LANDSCAPE, MARGIN_LAYOUT_LABEL_LANDSCAPE);
          this.LabelErgebnis.FontSize = FONT_SIZE_EINGABE_LANDSCAPE;

          this.LayoutButtons.Children.Clear();
          this.LayoutButtons.Children.Add(this.ButtonsLandscape);

        }
      }
    }

    #endregion

    #region private methods


    /// <summary>
    /// Adds a portrait-sized button (height 50, font 22) at row/col.
    /// </summary>
    private Button SetButtonPortrait(Grid grid, string text, string commandName, int row, int col, Color color)
    {
      return this.SetButton(grid, text, commandName, row, col, color, HEIGHT_BUTTON, FONT_SIZE_PORTRAIT);
    }

    /// <summary>
    /// Adds a landscape-sized button (height 35, font 18) at row/col.
    /// </summary>
    private Button SetButtonLandscape(Grid grid, string text, string commandName, int row, int col, Color color)
    {
      return this.SetButton(grid, text, commandName, row, col, color, HEIGHT_BUTTON_LANDSCAPE, FONT_SIZE_LANDSCAPE);
    }

    /// <summary>
    /// Creates an outlined white button whose text and border use the given colour, binds its
    /// Command and places it in the grid. The caller can then add spans or bindings to the returned
    /// button.
    /// </summary>
    private Button SetButton(Grid grid, string text, string commandName, int row, int col, Color color, double height, double fontSize)
    {
      // Font scale factor used by the Height handlers below. Both names hold 0.8.
      double prozentBildschirmSchmaler40 = 0.8;
      double prozentBildschirmSchmaler360 = 0.8;
      // Border width is 6% and corner radius is half of the requested height, giving rounded ends.
      // Example: height 50 → border 3, radius 25; height 35 → border 2.1, radius 17.
      var button = new Button
      {
        BackgroundColor = Color.White,
        TextColor = color,
        HeightRequest = height,
        Text = text,
        FontSize = fontSize,
        BorderColor = color,
        BorderWidth = 0.06 * height,
        CornerRadius = (int)(height / 2),
        StyleId = "TaschenrechnerButtonStyle",
      };

      // Compares this view's current size when the button is created. When both are equal, as in
      // the constructor before any layout, no handler is attached and the button keeps the values
      // set above.
      if (Height > Width)
      {
        // When the real height is known, radius and border are recomputed from it. On devices
        // narrower than 359, the font becomes 0.8 × height (e.g. height 47 → 37.6).
        button.PropertyChanged += (s, e) =>
         {
           if (e.PropertyName == nameof(Button.Height))
           {
             button.CornerRadius = (int)(button.Height / 2);
             button.BorderWidth = 0.06 * button.Height;
             if (deviceWidth < 359)
             {
               button.FontSize = prozentBildschirmSchmaler360 * button.Height;
             }
           }
         };
      }
      else if (Height < Width)
      {
        // Same recalculation for buttons created while wider than tall, but the font only scales
        // when the main page is narrower than 591.
        button.PropertyChanged += (s, e) =>
        {
          if (e.PropertyName == nameof(Button.Height))
          {
            button.CornerRadius = (int)(button.Height / 2);
            button.BorderWidth = 0.06 * button.Height;
            if (deviceWidth < 591)
            {
              button.FontSize = prozentBildschirmSchmaler40 * button.Height;
            }
          }
        };
      }

      // Binds by property name against the inherited BindingContext, the view model, so
      // commandName must match a view model member.
      button.SetBinding(Button.CommandProperty, commandName);

      // Places the button at the given row and column of the grid.
      grid.AddChild(button, row, col);

      return button;
    }

    #endregion

  }
}
