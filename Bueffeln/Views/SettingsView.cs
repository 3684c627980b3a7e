/*
 * Builds a settings page as an accordion: headers for general, topic-specific, chapter-selection
 * and reset settings, each followed by a scrollable content grid, all placed in one
 * AbsoluteLayout. The constructor creates every header and content grid once; later, each header's
 * expand command and every size change call SetAbsoluteLayout. That method computes the y
 * positions of the headers, gives the single open section all remaining height, hides the other
 * contents and moves a separator line to the bottom of the open area. Derived views can change the
 * view model, the content of the general and topic sections, the chapter selection and whether the
 * reset header appears, by overriding the virtual members.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.ViewModel;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    /// <summary>
    /// The page always stacks its sections in the same order: general header, topic header,
    /// optional chapter-selection header, then the reset header. At most one section is open at a
    /// time, and that section's content fills the space between its own header and the next one.
    /// </summary>
    public class SettingsView : ViewBase
    {
        #region Attributs



        #region Protected

        /// <summary>
        /// Stays hidden unless LoadKapitelAuswahlContent finds a chapter selection for the active
        /// topic. SetAbsoluteLayout counts its height and positions it only while it is visible.
        /// </summary>
        protected AccordionItemHeaderButton kapitelAuswahlButton;
        // The extensions fill the chapter selection through this header.
        protected AccordionItemHeaderButton extensionButton => kapitelAuswahlButton;

        /// <summary>
        /// Height of the fixed spacer rows at the top and bottom of the general and topic grids; a
        /// double converts implicitly to an absolute GridLength. The field is static and writable,
        /// so a change affects every instance built after it.
        /// </summary>
        protected static int marginTopButtom = 10;

        #endregion Protected

        #region Private

        /// <summary>
        /// Tells LoadContent which section to build inside the shared scroll-and-shadow wrapper.
        /// </summary>
        private enum ContentType
        {
            Allgemeines,
            Reset,
            KapitelAuswahl,
            Themenspezifisch
        }

        /// <summary>
        /// Accordion headers; their Height and IsExpanded values drive every position that
        /// SetAbsoluteLayout computes.
        /// </summary>
        private AccordionItemHeaderButton allgemeinesButton;
        private AccordionItemHeaderButton themenspezifischesButton;
        private AccordionItemHeaderButton resetButton;
        
        /// <summary>
        /// Moved by SetAbsoluteLayout to one unit above the bottom edge of the open content area.
        /// </summary>
        private SeparatorLine line;

        /// <summary>
        /// Wrapper grids returned by LoadContent; only the grid of the open section is visible
        /// after a layout pass.
        /// </summary>
        private Grid allgemeinesContent;
        private Grid resetContent;
        private Grid kapitelAuswahlContent;
        private Grid themenspezifischContent;

        #endregion Private

        #endregion Attributs



        #region Constructor

        public SettingsView()
        {
            // The binding context is set before any content is built, so the bindings created by
            // the Load methods resolve against this view model.
            BindingContext = GetBindingContext();
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            AbsoluteLayout mainAbsoluteLayout = new AbsoluteLayout();
            // On iOS, 15 units of bottom padding are added to the whole layout.
            if (Device.RuntimePlatform == "iOS")
                mainAbsoluteLayout.Padding = new Thickness(0, 0, 0, 15);

            // General settings start out expanded, and their content is the only one LoadContent
            // leaves visible at first.
            allgemeinesButton = new AccordionItemHeaderButton
            {
                HeaderText = BueffelnHelper.Translate("Settings_Kategorie_AllgemeineEinstellungen"),
                IsExpanded = true,
                ExpandCommand = new Command(allgemeinesButton_Clicked)
            };
            // This is the only header that gets explicit bounds here, at y = 0 with full width;
            // SetAbsoluteLayout never moves it. The other headers and contents only get the width
            // flag now and receive their positions on the first size change.
            mainAbsoluteLayout.Children.Add(allgemeinesButton, new Rectangle(0, 0, 1, allgemeinesButton.HeightRequest), AbsoluteLayoutFlags.WidthProportional);

            // Children are added in stacking order, so each content grid comes right after its
            // header in the child list.
            allgemeinesContent = LoadContent(ContentType.Allgemeines);
            mainAbsoluteLayout.Children.Add(allgemeinesContent);
            AbsoluteLayout.SetLayoutFlags(allgemeinesContent, AbsoluteLayoutFlags.WidthProportional);            
            
            themenspezifischesButton = new AccordionItemHeaderButton
            {
                HeaderText = BueffelnHelper.Translate("Settings_Kategorie_ThemenspezifischeEinstellungen"),
                ExpandCommand = new Command(themenspezifischButton_Clicked)
            };            
            mainAbsoluteLayout.Children.Add(themenspezifischesButton);
            AbsoluteLayout.SetLayoutFlags(themenspezifischesButton, AbsoluteLayoutFlags.WidthProportional);

            themenspezifischContent = LoadContent(ContentType.Themenspezifisch);
            mainAbsoluteLayout.Children.Add(themenspezifischContent);
            AbsoluteLayout.SetLayoutFlags(themenspezifischContent, AbsoluteLayoutFlags.WidthProportional);

            // Created hidden with a placeholder title; it must exist before
            // LoadKapitelAuswahlContent runs a few lines later, because that method changes its
            // title and visibility.
            kapitelAuswahlButton = new AccordionItemHeaderButton
            {
                HeaderText = "KapitelAuswahl",
                IsVisible = false,
                ExpandCommand = new Command(kapitelAuswahlButton_Clicked)
            };
            mainAbsoluteLayout.Children.Add(kapitelAuswahlButton);
            AbsoluteLayout.SetLayoutFlags(kapitelAuswahlButton, AbsoluteLayoutFlags.WidthProportional);

            // This call runs inside the base constructor, so an override of LoadExtensionContent
            // in a derived class runs before that class's own constructor body.
            kapitelAuswahlContent = LoadContent(ContentType.KapitelAuswahl);
            mainAbsoluteLayout.Children.Add(kapitelAuswahlContent);
            AbsoluteLayout.SetLayoutFlags(kapitelAuswahlContent, AbsoluteLayoutFlags.WidthProportional);

            // The header is always created, even when it is not added, because the click handlers
            // and SetAbsoluteLayout read its IsExpanded and Height.
            resetButton = new AccordionItemHeaderButton
            {
                HeaderText = BueffelnHelper.Translate("Settings_Kategorie_LernstandZuruecksetzen"),
                ExpandCommand = new Command(resetButton_Clicked)
            };
            // A derived view that returns false here keeps the reset header off the page. The
            // reset content grid below is still added, but hidden.
            if (ShowLernstandZuruecksetzen())
            {
                mainAbsoluteLayout.Children.Add(resetButton);
                AbsoluteLayout.SetLayoutFlags(resetButton, AbsoluteLayoutFlags.WidthProportional);
            }

            resetContent = LoadContent(ContentType.Reset);
            mainAbsoluteLayout.Children.Add(resetContent);
            AbsoluteLayout.SetLayoutFlags(resetContent, AbsoluteLayoutFlags.WidthProportional);

            // Added last, so it is drawn above the content grids.
            line = new SeparatorLine(true, true);
            mainAbsoluteLayout.Children.Add(line);
            AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.WidthProportional);

            Content = mainAbsoluteLayout;
        }

        #endregion Constructor



        #region Methods

        #region Protected - virtual

        /// <summary>
        /// Override point for derived views that need a specialised view model; it is called once,
        /// at the start of the constructor.
        /// </summary>
        protected virtual SettingsViewModel GetBindingContext()
        {
            return new SettingsViewModel();
        }

        /// <summary>
        /// Load the content for a specific content type.
        /// </summary>
        private Grid LoadContent(ContentType contentType)
        {
            // One star row and one star column, so the scroll view and both shadows share the
            // single cell and overlap there.
            Grid content = new Grid();
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The section content goes inside a scroll view, because SetAbsoluteLayout can give
            // the grid less height than its items need.
            ScrollView scrollView = new ScrollView();
            content.Children.Add(scrollView);

            switch (contentType)
            {
                case ContentType.Allgemeines:
                    scrollView.Content = LoadAllgemeinesContent();
                    break;
                case ContentType.Reset:
                    // Every section except the general one starts hidden until SetAbsoluteLayout
                    // opens it.
                    content.IsVisible = false;
                    scrollView.Content = LoadResetContent();
                    break;
                case ContentType.KapitelAuswahl:
                    content.IsVisible = false;
                    scrollView.Content = LoadKapitelAuswahlContent();
                    break;
                case ContentType.Themenspezifisch:
                    content.IsVisible = false;
                    scrollView.Content = LoadThemaspezifischContent();
                    break;
            }

            // The shadows are added after the scroll view, so they are drawn over the top and
            // bottom edges of the scrolled content.
            FooterSchatten topSchatten = new FooterSchatten
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start
            };
            content.Children.Add(topSchatten);

            // The reset section gets only the top shadow. Every other section also gets a shadow
            // at the bottom, pinned to the end and rotated 180 degrees so it faces upwards.
            if (contentType != ContentType.Reset)
            {
                FooterSchatten footerSchatten = new FooterSchatten
                {
                    IsVisible = true,
                    VerticalOptions = LayoutOptions.End,
                    Rotation = 180
                };
                content.Children.Add(footerSchatten);
            }

            return content;
        }

        /// <summary>
        /// Builds the general settings as one column of rows: a fixed top spacer, one Auto row per
        /// setting, then a fixed bottom spacer. Derived views can replace the whole list.
        /// </summary>
        protected virtual Grid LoadAllgemeinesContent()
        {
            Grid content = new Grid();
            // Row 0 is the top spacer, so the first setting lands in row 1.
            content.RowDefinitions.Add(new RowDefinition { Height = marginTopButtom });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            SettingsItem_CheckBox automatischesFragenUpdate = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_AutomatischesFragenUpdate"),
                Description = BueffelnHelper.Translate("Settings_AutomatischesFragenUpdate_Description")
            };
            // Every check box follows the same pattern: the icon is bound one-way from the model,
            // and the checked state is bound two-way to a field under Model.Settings, so a tap
            // writes straight into the settings object.
            automatischesFragenUpdate.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.AutomatischesFragenUpdate_Icon"));
            automatischesFragenUpdate.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.AutomatischesFragenUpdate", BindingMode.TwoWay));
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // A new Auto row is appended and the item is placed at the last row index, so items
            // can be added or skipped without tracking row numbers. For example, the fourth
            // setting is added while the grid has four rows and lands in row 4.
            content.Children.Add(automatischesFragenUpdate, 0, content.RowDefinitions.Count - 1);

            SettingsItem_CheckBox lernleisteAnzeigen = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_LernleisteAnzeigen"),
                Description = BueffelnHelper.Translate("Settings_LernleisteAnzeigen_Description")
            };
            lernleisteAnzeigen.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.LernleisteAnzeigen_Icon"));
            lernleisteAnzeigen.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.LernleisteAnzeigen", BindingMode.TwoWay));

            // Settings that change how learning is shown also bind their tap to
            // ClearLernenCacheCommand, so the view model can react to the change.
            lernleisteAnzeigen.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("ClearLernenCacheCommand"));

            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.Children.Add(lernleisteAnzeigen, 0, content.RowDefinitions.Count - 1);

            SettingsItem_CheckBox kompakteFragenansichtEnabled = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_KompakteFragenansichtEnabled"),
                Description = BueffelnHelper.Translate("Settings_KompakteFragenansichtEnabled_Description")
            };
            kompakteFragenansichtEnabled.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.KompakteFragenansichtEnabled_Icon"));
            kompakteFragenansichtEnabled.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.KompakteFragenansichtEnabled", BindingMode.TwoWay));
            // This item and the vibration and mobile data items can be hidden by the view model;
            // their Auto rows stay in the grid.
            kompakteFragenansichtEnabled.SetBinding(IsVisibleProperty, new Binding("Model.KompakteFragenansichtVisible"));
            kompakteFragenansichtEnabled.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("ClearLernenCacheCommand"));

            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.Children.Add(kompakteFragenansichtEnabled, 0, content.RowDefinitions.Count - 1);

            // The read-aloud option is only built when the text-to-speech service says speech is
            // available; otherwise no row is created for it and the items below move up one row.
            if (BueffelnHelper.GetService<ITextToSpeech>(true).IsTextToSpeechAvailable())
            {
                SettingsItem_CheckBox vorlesefunktionEnabled = new SettingsItem_CheckBox
                {
                    Text = BueffelnHelper.Translate("Settings_VorlesefunktionEnabled"),
                    Description = BueffelnHelper.Translate("Settings_VorlesefunktionEnabled_Description")
                };
                vorlesefunktionEnabled.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.VorleseFunktion_Icon"));
                vorlesefunktionEnabled.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.VorlesefunktionEnabled", BindingMode.TwoWay));
                vorlesefunktionEnabled.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("ClearLernenCacheCommand"));

                content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                content.Children.Add(vorlesefunktionEnabled, 0, content.RowDefinitions.Count - 1);
            }

            SettingsItem_CheckBox sound = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_Sound"),
                Description = BueffelnHelper.Translate("Settings_Sound_Description")
            };
            sound.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.Sound_Icon"));
            sound.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.PlayAppSounds", BindingMode.TwoWay));
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.Children.Add(sound, 0, content.RowDefinitions.Count - 1);

            SettingsItem_CheckBox vibration = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_Vibration"),
                Description = BueffelnHelper.Translate("Settings_Vibration_Description")
            };
            vibration.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.Vibration_Icon"));
            vibration.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.VibrationOnIncorrectAnswer", BindingMode.TwoWay));
            vibration.SetBinding(IsVisibleProperty, new Binding("Model.VibrationVisible"));
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.Children.Add(vibration, 0, content.RowDefinitions.Count - 1);

            SettingsItem_CheckBox datatransferMobile = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_DatatransferMobile"),
                Description = BueffelnHelper.Translate("Settings_DatatransferMobile_Description")
            };
            datatransferMobile.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.DatatransferMobile_Icon"));
            datatransferMobile.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.DatatransferMobile", BindingMode.TwoWay));
            datatransferMobile.SetBinding(IsVisibleProperty, new Binding("Model.DatatransferMobileVisible"));
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.Children.Add(datatransferMobile, 0, content.RowDefinitions.Count - 1);

            SettingsItem_CheckBox gemerkteFragenLernenRandomEnabled = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_GemerkteFragenLernenRandomEnabled"),
                Description = BueffelnHelper.Translate("Settings_GemerkteFragenLernenRandomEnabled_Description")
            };
            gemerkteFragenLernenRandomEnabled.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.GemerkteFragenLernenRandomEnabled_Icon"));
            gemerkteFragenLernenRandomEnabled.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.Settings.GemerkteFragenLernenRandomEnabled", BindingMode.TwoWay));
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.Children.Add(gemerkteFragenLernenRandomEnabled, 0, content.RowDefinitions.Count - 1);

            // The bottom spacer is added after the last item, whichever items were skipped.
            content.RowDefinitions.Add(new RowDefinition { Height = marginTopButtom });

            return content;
        }

        /// <summary>
        /// Topic-specific settings use a fixed grid: spacer, answer order row, learning algorithm
        /// row, spacer. Items are placed at rows 1 and 2 by index.
        /// </summary>
        protected virtual Grid LoadThemaspezifischContent()
        {
            Grid content = new Grid();
            content.RowDefinitions.Add(new RowDefinition { Height = marginTopButtom });
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.RowDefinitions.Add(new RowDefinition { Height = marginTopButtom });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            SettingsItem_CheckBox antwortReihenfolgeBeibehalten = new SettingsItem_CheckBox
            {
                Text = BueffelnHelper.Translate("Settings_AntwortReihenfolge"),
                Description = BueffelnHelper.Translate("Settings_AntwortReihenfolge_Description")
            };
            antwortReihenfolgeBeibehalten.SetBinding(SettingsItem_CheckBox.IconProperty, new Binding("Model.AntwortReihenfolgeBeibehalten_Icon"));
            // This value is bound under Model.DbSettings instead of Model.Settings, unlike the
            // general check boxes.
            antwortReihenfolgeBeibehalten.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("Model.DbSettings.AntwortReihenfolgeBeibehalten", BindingMode.TwoWay));
            content.Children.Add(antwortReihenfolgeBeibehalten, 0, 1);

            // The description starts with a red notice and then the normal description in the
            // small font size.
            FormattedString buffer = new FormattedString();
            buffer.Spans.Add(new Span { Text = BueffelnHelper.Translate("Settings_LernalgorithmusHinweis"), ForegroundColor = Color.Red });
            buffer.Spans.Add(BueffelnHelper.CreateSpan(Fonts.SmallFontSize, BueffelnHelper.Translate("Settings_Lernalgorithmus_Description")));

            SettingsItem_ComboBox lernalgorithmus = new SettingsItem_ComboBox
            {
                Text = BueffelnHelper.Translate("Settings_Lernalgorithmus"),
                FormattedText = buffer,
                Combobox_Title = BueffelnHelper.Translate("Settings_Lernalgorithmus"),
                Combobox_ShowBueffelImage = false
            };
            lernalgorithmus.SetBinding(SettingsItem_ComboBox.IconProperty, new Binding("Model.Lernalgorithmus_Icon"));
            // The item list and the selected item come from the view model; the selection is
            // written back two-way.
            lernalgorithmus.SetBinding(SettingsItem_ComboBox.SelectedItemProperty, new Binding("Model.Lernalgorithmus_SelectedItem", BindingMode.TwoWay));
            lernalgorithmus.SetBinding(SettingsItem_ComboBox.ItemListProperty, new Binding("Model.Lernalgorithmus_ItemList"));
            content.Children.Add(lernalgorithmus, 0, 2);

            return content;
        }

        /// <summary>
        /// Builds the reset section: a reset button in row 0 and, in row 1, a description and a
        /// mail button.
        /// </summary>
        private Grid LoadResetContent()
        {
            Grid content = new Grid();

            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // This local hides the resetButton field inside this method; the field is the
            // accordion header, and this button performs the reset.
            RoundedButton resetButton = new RoundedButton
            {
                Text = BueffelnHelper.Translate("LernstandReset"),
                Margin = new Thickness(20, 25, 20, 0)
            };
            // The button's lock state comes from the view model, and clicks run
            // ResetScoresCommand.
            resetButton.SetBinding(RoundedButton.IsLockedProperty, new Binding("Model.IsLernstandResetLock"));
            resetButton.SetBinding(RoundedButton.CommandProperty, new Binding("ResetScoresCommand"));

            content.Children.Add(resetButton, 0, 0);

            StackLayout stackLayout = new StackLayout();
            Label lblDescribtion = new Label
            {
                Text = BueffelnHelper.Translate("Settings_LernstandReset_Description_iOS"),
                Margin = new Thickness(20),
                FontSize = Fonts.SmallFontSize
            };

            // The label starts with the iOS description and swaps to the general description on
            // every other platform.
            if (Device.RuntimePlatform != "iOS")
                lblDescribtion.Text = BueffelnHelper.Translate("Settings_LernstandReset_Description");

            stackLayout.Children.Add(lblDescribtion);

            Button btn_Mail = new Button
            {
                CornerRadius = 25,
                Padding = 10,
                HeightRequest = 50,
                WidthRequest = 150,
                Text = BueffelnHelper.Translate("info@study-app.example"),
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize,
                BackgroundColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight
            };
            // A click opens the system mail handler with a mailto URI through Xamarin.Essentials
            // Launcher.
            btn_Mail.Clicked += (object sender, EventArgs args) => { Launcher.OpenAsync(new Uri("mailto:info@study-app.example")); };
            stackLayout.Children.Add(btn_Mail);

            content.Children.Add(stackLayout, 0, 1);

            return content;
        }

        private Grid LoadKapitelAuswahlContent()
        {
            // The chapter selection depends on the active topic, which is read once while the page
            // is built.
            Thema thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false);

            // A topic group's extension brings its own chapter selection.
            var extensionContent = LoadExtensionContent(thema.obj_id);
            // An extension's grid is used as is: the header keeps its placeholder title and stays
            // hidden unless the extension changes it through extensionButton.
            if (extensionContent != null)
                return extensionContent;

            // Only when the helper finds a chapter selection for the topic does the header get a
            // title and become visible, which puts it into the layout that SetAbsoluteLayout
            // computes.
            if (BueffelnHelper.GetService<IGuiKapitelAuswahlHelper>(true).HasKapitelauswahl(thema))
            {
                kapitelAuswahlButton.HeaderText = "Kapitelauswahl";
                kapitelAuswahlButton.IsVisible = true;
                return BueffelnHelper.GetService<IGuiKapitelAuswahlHelper>(true).LoadKapitelauswahl(thema);
            }

            // With no chapter selection, an empty grid stands in so the content field is never
            // null, and the header stays hidden.
            return new Grid();
        }

        /// <summary>
        /// The base view has no extension content.
        /// </summary>
        public virtual Grid LoadExtensionContent(string aktivesThemaId) => null;

        #endregion Protected - virtual



        #region Public - Event

        /// <summary>
        /// Wird bei einer Veränderung der Grösse des Views aufgerufen (z.B. Hintergrund).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnSizeChanged(object sender, EventArgs e)
        {
            // Positions depend on the rendered header heights and the view height, which are only
            // known once the view has a size, so every resize recomputes the whole layout.
            SetAbsoluteLayout();
        }

        #endregion Public - Event



        #region Protected - virtual

        /// <summary>
        /// Checked once in the constructor; later overrides have no effect on a view that is
        /// already built.
        /// </summary>
        protected virtual bool ShowLernstandZuruecksetzen()
        {
            return true;
        }

        protected virtual bool ShowThemaspezifischMenu()
        {
            return true;
        }

        #endregion Protected - virtual



        #region Private

        /// <summary>
        /// The four header handlers follow the same pattern. They act only when the command
        /// parameter is a bool: true closes the other three headers and lays out again, so only one
        /// section stays open.
        /// </summary>
        private void kapitelAuswahlButton_Clicked(object obj)
        {
            if(obj is bool bObj)
            {
                if(bObj)
                {
                    this.resetButton.IsExpanded = false;
                    this.allgemeinesButton.IsExpanded = false;
                    this.themenspezifischesButton.IsExpanded = false;
                    this.SetAbsoluteLayout();
                }
                else
                {
                    // When a header closes, the view is only laid out again if no other header is
                    // open. If one is still open, its state decides the layout and its own handler
                    // has already arranged the view.
                    if (!this.resetButton.IsExpanded && !this.allgemeinesButton.IsExpanded && !this.themenspezifischesButton.IsExpanded)
                    {
                        this.SetAbsoluteLayout();
                    }
                }
            }
        }
        
        /// <summary>
        /// Same pattern as the chapter-selection handler, for the topic header.
        /// </summary>
        private void themenspezifischButton_Clicked(object obj)
        {
            if (obj is bool bObj)
            {
                if (bObj)
                {
                    this.resetButton.IsExpanded = false;
                    this.allgemeinesButton.IsExpanded = false;
                    this.kapitelAuswahlButton.IsExpanded = false;
                    this.SetAbsoluteLayout();
                }
                else
                {
                    if (!this.resetButton.IsExpanded && !this.allgemeinesButton.IsExpanded && !this.kapitelAuswahlButton.IsExpanded)
                    {
                        this.SetAbsoluteLayout();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, for the reset header.
        /// </summary>
        private void resetButton_Clicked(object obj)
        {
            if(obj is bool bObj)
            {
                if (bObj)
                {
                    this.kapitelAuswahlButton.IsExpanded = false;
                    this.allgemeinesButton.IsExpanded = false;
                    this.themenspezifischesButton.IsExpanded = false;
                    this.SetAbsoluteLayout();
                }
                else
                {
                    if (!this.kapitelAuswahlButton.IsExpanded && !this.allgemeinesButton.IsExpanded && !this.themenspezifischesButton.IsExpanded)
                    {
                        this.SetAbsoluteLayout();
                    }
                }
            }            
        }

        /// <summary>
        /// Same pattern, for the general header.
        /// </summary>
        private void allgemeinesButton_Clicked(object obj)
        {
            if (obj is bool bObj)
            {
                if (bObj)
                {
                    this.resetButton.IsExpanded = false;
                    this.kapitelAuswahlButton.IsExpanded = false;
                    this.themenspezifischesButton.IsExpanded = false;
                    this.SetAbsoluteLayout();
                }
                else
                {
                    if(!this.resetButton.IsExpanded && !this.kapitelAuswahlButton.IsExpanded && !this.themenspezifischesButton.IsExpanded)
                    {
                        this.SetAbsoluteLayout();
                    }
                }
            }
        }

        /// <summary>
        /// Computes the page as a stack of headers from the top, with the single open section
        /// taking all the height left over. The general header is always at y = 0, and its y is not
        /// set here.
        /// </summary>
        private void SetAbsoluteLayout()
        {
            // The app's header height is subtracted from the view height together with the heights
            // of all headers.
            double headerheight = BueffelnHelper.GetStyle().HeaderHeight;

            // Sum of the header heights; the chapter-selection header counts only while it is
            // visible. For example, three headers of 50 each with chapter selection hidden give
            // 150.
            double height = this.allgemeinesButton.Height + this.resetButton.Height + ((this.kapitelAuswahlButton.IsVisible) ? this.kapitelAuswahlButton.Height : 0) + this.themenspezifischesButton.Height;
            // Height left for the open section. With a view height of 700, header height 50 and
            // the 150 above, this gives 500 on Android. On iOS versions above 11, another 35 is
            // subtracted.
            double contentheight = Height - height - headerheight - ((Device.RuntimePlatform == "iOS" && DeviceInfo.Version.Major > 11) ? 35 : 0);

            double y_kapitelAuswahl = 0;
            double y_themenspezifisch = 0;
            double y_reset = 0;
            double y_content = 0;
            // The branches are checked in this order, so if several headers were expanded, the
            // first matching section wins. With the numbers above and general open, the content
            // spans 50 to 550, the topic header sits at 550 and the next header at 600.
            if (allgemeinesButton.IsExpanded)
            {
                y_content = this.allgemeinesButton.Height;
                y_themenspezifisch = y_content + contentheight;
                y_kapitelAuswahl = y_themenspezifisch + this.themenspezifischesButton.Height;
                y_reset = y_kapitelAuswahl + ((this.kapitelAuswahlButton.IsVisible) ? this.resetButton.Height : 0);

                AbsoluteLayout.SetLayoutBounds(this.allgemeinesContent, new Rectangle(0, y_content, 1, contentheight));

                this.allgemeinesContent.IsVisible = true;
                this.kapitelAuswahlContent.IsVisible = false;
                this.resetContent.IsVisible = false;
                this.themenspezifischContent.IsVisible = false;
            }
            else if (this.themenspezifischesButton.IsExpanded)
            {
                // Topic open: its header stays right under the general header (50), its content
                // starts below it (100), and the headers after it are pushed down by contentheight
                // (to 600).
                y_themenspezifisch = this.allgemeinesButton.Height;
                y_content = y_themenspezifisch + this.themenspezifischesButton.Height;
                y_kapitelAuswahl = y_content + contentheight;
                y_reset = y_kapitelAuswahl + ((this.kapitelAuswahlButton.IsVisible) ? this.kapitelAuswahlButton.Height : 0);

                AbsoluteLayout.SetLayoutBounds(this.themenspezifischContent, new Rectangle(0, y_content, 1, contentheight));

                this.allgemeinesContent.IsVisible = false;
                this.themenspezifischContent.IsVisible = true;
                this.kapitelAuswahlContent.IsVisible = false;
                this.resetContent.IsVisible = false;
            }
            else if(this.kapitelAuswahlButton.IsVisible && this.kapitelAuswahlButton.IsExpanded)
            {
                // Chapter selection open: the general and topic headers stay stacked at the top,
                // and the content fills the space between the chapter header and the reset header.
                y_themenspezifisch = this.allgemeinesButton.Height;
                y_kapitelAuswahl = this.allgemeinesButton.Height + this.themenspezifischesButton.Height;
                y_content = y_kapitelAuswahl + this.kapitelAuswahlButton.Height;
                y_reset = y_content + contentheight;

                AbsoluteLayout.SetLayoutBounds(this.kapitelAuswahlContent, new Rectangle(0, y_content, 1, contentheight));

                this.allgemeinesContent.IsVisible = false;
                this.kapitelAuswahlContent.IsVisible = true;
                this.resetContent.IsVisible = false;
                this.themenspezifischContent.IsVisible = false;
            }
            else if (resetButton.IsExpanded)
            {
                // Reset open: all other headers are stacked at the top, and the content starts
                // under the reset header. With chapter selection hidden, that gives reset at 100
                // and content from 150.
                y_themenspezifisch = this.allgemeinesButton.Height;
                y_kapitelAuswahl = this.allgemeinesButton.Height + this.themenspezifischesButton.Height;
                y_reset = y_kapitelAuswahl + ((this.kapitelAuswahlButton.IsVisible) ? this.kapitelAuswahlButton.Height : 0);
                y_content = y_reset + this.resetButton.Height;

                AbsoluteLayout.SetLayoutBounds(this.resetContent, new Rectangle(0, y_content, 1, contentheight));

                this.allgemeinesContent.IsVisible = false;
                this.kapitelAuswahlContent.IsVisible = false;
                this.resetContent.IsVisible = true;
                this.themenspezifischContent.IsVisible = false;
            }
            else
            {
                // Nothing open: all headers are stacked at the top, and every content grid is
                // hidden. y_content is still computed, because the separator line uses it.
                y_themenspezifisch = this.allgemeinesButton.Height;
                y_kapitelAuswahl = this.allgemeinesButton.Height + this.themenspezifischesButton.Height;
                y_reset = y_kapitelAuswahl + ((this.kapitelAuswahlButton.IsVisible) ? this.kapitelAuswahlButton.Height : 0);
                y_content = y_reset + this.resetButton.Height;

                this.allgemeinesContent.IsVisible = false;
                this.kapitelAuswahlContent.IsVisible = false;
                this.resetContent.IsVisible = false;
                this.themenspezifischContent.IsVisible = false;
            }
                        
            // The reset header and the topic header are repositioned in every branch, keeping
            // their rendered heights at full width.
            AbsoluteLayout.SetLayoutBounds(this.resetButton, new Rectangle(0, y_reset, 1, this.resetButton.Height));
            AbsoluteLayout.SetLayoutBounds(this.themenspezifischesButton, new Rectangle(0, y_themenspezifisch, 1, this.themenspezifischesButton.Height));

            // A hidden chapter-selection header keeps whatever bounds it had before, since it
            // takes no space in the computed stack.
            if (this.kapitelAuswahlButton.IsVisible)
                AbsoluteLayout.SetLayoutBounds(this.kapitelAuswahlButton, new Rectangle(0, y_kapitelAuswahl, 1, this.kapitelAuswahlButton.Height));

            // The separator sits one unit above the bottom of the open content area. When nothing
            // is open, it uses the same offset below the last header.
            AbsoluteLayout.SetLayoutBounds(this.line, new Rectangle(0, y_content + contentheight - 1, 1, 1));
        }

        #endregion Private

        #endregion Methods
    }
}
