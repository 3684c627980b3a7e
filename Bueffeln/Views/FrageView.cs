/*
 * Hosts a question page in a hybrid web view and connects it to a FrageViewModel in both
 * directions. Named actions raised by the page are forwarded to bindable ICommand properties, and
 * those properties are bound to the view model's commands. The view model sends JavaScript back
 * through a delegate set in the constructor. The constructor runs SetHeaderContent, GetViewModel
 * and AddControls in that order, and only then subscribes to size changes. The first sized layout
 * pass loads the question model, and later passes only report the new height to the page.
 * AddControls can also build a study bar under the page with counters, a progress chart and three
 * popups, and HandleVollbild later collapses or restores that bar's row.
 */
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;
using Bueffeln.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using ProgrammEntryViewModel = Bueffeln.ViewModel.FrageViewModel;

namespace Bueffeln.Views
{
    /// <summary>
    /// SetHeaderContent, GetViewModel and AddControls are virtual and are called from this base
    /// constructor, so an override runs before the subclass's own constructor body and must not
    /// depend on fields that body assigns.
    /// </summary>
    public class FrageView : ViewBase
    {
        /// <summary>
        /// Each command is stored as a static BindableProperty with a CLR wrapper that reads and
        /// writes through GetValue and SetValue, and the default value is null. AddControls binds
        /// each property to the view model command of the same name, and the page action handlers
        /// read the property at the moment of each call.
        /// </summary>
        public static readonly BindableProperty SaveUserInputCommandProperty = BindableProperty.Create(nameof(SaveUserInputCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand SaveUserInputCommand { get => (ICommand)GetValue(SaveUserInputCommandProperty); set => SetValue(SaveUserInputCommandProperty, value); }
        public static readonly BindableProperty ResolveCommandProperty = BindableProperty.Create(nameof(ResolveCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand ResolveCommand { get => (ICommand)GetValue(ResolveCommandProperty); set => SetValue(ResolveCommandProperty, value); }
        public static readonly BindableProperty HinweisAnzeigenCommandProperty = BindableProperty.Create(nameof(HinweisAnzeigenCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand HinweisAnzeigenCommand { get => (ICommand)GetValue(HinweisAnzeigenCommandProperty); set => SetValue(HinweisAnzeigenCommandProperty, value); }
        public static readonly BindableProperty AntwortHinweisAnzeigenCommandProperty = BindableProperty.Create(nameof(AntwortHinweisAnzeigenCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand AntwortHinweisAnzeigenCommand { get => (ICommand)GetValue(AntwortHinweisAnzeigenCommandProperty); set => SetValue(AntwortHinweisAnzeigenCommandProperty, value); }
        public static readonly BindableProperty FragenuebersichtCommandProperty = BindableProperty.Create(nameof(FragenuebersichtCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand FragenuebersichtCommand { get => (ICommand)GetValue(FragenuebersichtCommandProperty); set => SetValue(FragenuebersichtCommandProperty, value); }
        public static readonly BindableProperty TheorieAnzeigenCommandProperty = BindableProperty.Create(nameof(TheorieAnzeigenCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand TheorieAnzeigenCommand { get => (ICommand)GetValue(TheorieAnzeigenCommandProperty); set => SetValue(TheorieAnzeigenCommandProperty, value); }
        public static readonly BindableProperty SelectResultCommandProperty = BindableProperty.Create(nameof(SelectResultCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand SelectResultCommand { get => (ICommand)GetValue(SelectResultCommandProperty); set => SetValue(SelectResultCommandProperty, value); }
        public static readonly BindableProperty ResultSelectedCommandProperty = BindableProperty.Create(nameof(ResultSelectedCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand ResultSelectedCommand { get => (ICommand)GetValue(ResultSelectedCommandProperty); set => SetValue(ResultSelectedCommandProperty, value); }
        public static readonly BindableProperty PlayVideoCommandProperty = BindableProperty.Create(nameof(PlayVideoCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand PlayVideoCommand { get => (ICommand)GetValue(PlayVideoCommandProperty); set => SetValue(PlayVideoCommandProperty, value); }
        public static readonly BindableProperty ShowPictureCommandProperty = BindableProperty.Create(nameof(ShowPictureCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand ShowPictureCommand { get => (ICommand)GetValue(ShowPictureCommandProperty); set => SetValue(ShowPictureCommandProperty, value); }
        public static readonly BindableProperty ChangeFrageCommandProperty = BindableProperty.Create(nameof(ChangeFrageCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand ChangeFrageCommand { get => (ICommand)GetValue(ChangeFrageCommandProperty); set => SetValue(ChangeFrageCommandProperty, value); }
        public static readonly BindableProperty ShowLetzteFrageHinweisCommandProperty = BindableProperty.Create(nameof(ShowLetzteFrageHinweisCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand ShowLetzteFrageHinweisCommand { get => (ICommand)GetValue(ShowLetzteFrageHinweisCommandProperty); set => SetValue(ShowLetzteFrageHinweisCommandProperty, value); }
        public static readonly BindableProperty NextFrageCommandProperty = BindableProperty.Create(nameof(NextFrageCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand NextFrageCommand { get => (ICommand)GetValue(NextFrageCommandProperty); set => SetValue(NextFrageCommandProperty, value); }
        public static readonly BindableProperty FrageBeforeCommandProperty = BindableProperty.Create(nameof(FrageBeforeCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand FrageBeforeCommand { get => (ICommand)GetValue(FrageBeforeCommandProperty); set => SetValue(FrageBeforeCommandProperty, value); }
        public static readonly BindableProperty ComboBoxCommandProperty = BindableProperty.Create(nameof(ComboBoxCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand ComboBoxCommand { get => (ICommand)GetValue(ComboBoxCommandProperty); set => SetValue(ComboBoxCommandProperty, value); }
        public static readonly BindableProperty TextToSpeechCommandProperty = BindableProperty.Create(nameof(TextToSpeechCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand TextToSpeechCommand { get => (ICommand)GetValue(TextToSpeechCommandProperty); set => SetValue(TextToSpeechCommandProperty, value); }
        public static readonly BindableProperty FehlerMeldenCommandProperty = BindableProperty.Create(nameof(FehlerMeldenCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand FehlerMeldenCommand { get => (ICommand)GetValue(FehlerMeldenCommandProperty); set => SetValue(FehlerMeldenCommandProperty, value); }
        public static readonly BindableProperty FrageMarkierenCommandProperty = BindableProperty.Create(nameof(FrageMarkierenCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand FrageMarkierenCommand { get => (ICommand)GetValue(FrageMarkierenCommandProperty); set => SetValue(FrageMarkierenCommandProperty, value); }
        public static readonly BindableProperty FrageMerkenCommandProperty = BindableProperty.Create(nameof(FrageMerkenCommand), typeof(ICommand), typeof(FrageView), null, BindingMode.TwoWay);
        public ICommand FrageMerkenCommand { get => (ICommand)GetValue(FrageMerkenCommandProperty); set => SetValue(FrageMerkenCommandProperty, value); }

        /// <summary>
        /// Created in AddControls. The SizeChanged subscription in the constructor dereferences it,
        /// so it must be assigned before that line runs, while the connector and view model lambdas
        /// read it only when they are invoked.
        /// </summary>
        private HybridWebView hybridWebView;
        /// <summary>
        /// Protected so that subclasses can reach their view model. It is assigned once from
        /// GetViewModel and also set as the BindingContext.
        /// </summary>
        protected FrageViewModel viewModel;

        /// <summary>
        /// The two counter labels are assigned only when the study bar is built, so they stay null
        /// in every other mode.
        /// </summary>
        private Label fragenneuText;
        private Label fragenwiederholungText;
        /// <summary>
        /// Counts only size changes whose height is above 1. The value 1 marks the first load, and
        /// every higher value means an already loaded page is being resized.
        /// </summary>
        private int loadingCount;

        #region Ansicht

        /// <summary>
        /// Protected so subclasses can add to it. HandleVollbild and the collapse branch in
        /// AddControls change RowDefinitions[1], so that row's index must not shift.
        /// </summary>
        protected Grid gridLayout;

        /// <summary>
        /// Order matters: the view model must be the BindingContext before AddControls, because
        /// every binding created there resolves against it. SizeChanged is subscribed last because
        /// hybridWebView only exists once AddControls has run.
        /// </summary>
        public FrageView()
        {
            // The header text comes from the question handler service rather than the view model,
            // which is why this step can run before a view model exists.
            SetHeaderContent();
            viewModel = GetViewModel();
            BindingContext = viewModel;
            AddControls();

            // These connector delegates are static, so whichever FrageView was constructed most
            // recently receives the web view lookups and save requests.
            FrageViewConnector.GetCurrentWebView = () => hybridWebView;

            // The view model sends script through this delegate and never holds the web view
            // itself. The lambda goes through InvokeJs, which reads hybridWebView on every call.
            viewModel.InvokeJsAction = (js) => InvokeJs(js);
            FrageViewConnector.SaveUserInputAction = (actionAfterSaveUserInput) => SaveUserInput(actionAfterSaveUserInput);

            hybridWebView.SizeChanged += WebView_SizeChanged;
        }

        protected virtual void SetHeaderContent()
        {
            // Writes text and menu type onto the header object from GetMenuHeaderContent.
            // HandleVollbild later toggles the visibility of that same header.
            var headerContent = GetMenuHeaderContent();
            headerContent.HeaderText = BueffelnHelper.GetService<IFrageHandler>(true).GetHeaderText();
            headerContent.MenuType = MenuType.Fragen;
        }

        protected virtual FrageViewModel GetViewModel()
        {
            // Overrides may return a derived model. All bindings built in AddControls use
            // FrageViewModel member names, so any returned model has to keep those members.
            return new FrageViewModel(this);
        }

        /// <summary>
        /// The first real layout pass, with a height above 1, builds the question model for that
        /// height. Later size changes (rotation, fullscreen toggling) only pass the new height to
        /// the already loaded page. Heights of 0 or 1 come from layout passes before the view has a
        /// size, and they are ignored so they neither use up the first-load slot nor send a useless
        /// height.
        /// </summary>
        private void WebView_SizeChanged(object sender, EventArgs e)
        {
            if (hybridWebView.Height > 1)
            {
                // The cast truncates, so a height of 640.7 is sent as 640.
                var deviceHeight = (int)hybridWebView.Height;

                // loadingCount only ever grows, so InitFrageModel runs once per view instance. For
                // example, heights 0, 640 and then 600 give one init with 640 and one
                // setDeviceHeight(600).
                if (++loadingCount == 1)
                {
                    viewModel.InitFrageModel(deviceHeight);
                }
                else
                {
                    // The script is built by concatenation, for example setDeviceHeight(600);, and
                    // it relies on the page defining a function of that name.
                    InvokeJs("setDeviceHeight(" + deviceHeight + ");");
                }
            }
        }

        /// <summary>
        /// Lets callers run a follow-up action once the view model has stored the user's input. The
        /// connector routes its calls here.
        /// </summary>
        public void SaveUserInput(Action actionAfterSaveUserInput = null)
        {
            // A null follow-up action is passed to the view model unchanged. This path bypasses
            // SaveUserInputCommand, which the page's saveUserInputAction uses instead.
            viewModel.SaveUserInput(actionAfterSaveUserInput);
        }

        /// <summary>
        /// Subclasses override this to hide the quick-learning icon on their screens.
        /// </summary>
        public virtual bool GetShowSchnellesLernenIconIfActive()
        {
            return true;
        }

        private void InvokeJs(string js)
        {
            // The script text is passed through as it is, so callers must build a complete
            // statement, as WebView_SizeChanged does.
            hybridWebView.InvokeJS(js);
        }

        /// <summary>
        /// Builds a two-row layout: the web view fills row 0, and row 1 (40 units) holds the study
        /// bar. Row 1 is collapsed to 0 when the bar is not shown.
        /// </summary>
        protected virtual void AddControls()
        {
            // The view fills its parent so that the grid's star row has room to stretch the web
            // view.
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            #region Hauptgrid

            // Spacing 0 on both axes keeps the bar flush against the web view, with no gap row in
            // between.
            gridLayout = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // Row index 1 must stay the study bar row, because HandleVollbild and the else branch
            // below resize it by index.
            gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // A fixed 40-unit row. The study bar's own single star row stretches to fill it.
            gridLayout.RowDefinitions.Add(new RowDefinition { Height = 40 });

            // The single star column makes both the web view and the bar span the full width.
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // On iOS only, a third 5-unit row adds bottom spacing below the bar.
            if (Device.RuntimePlatform == Device.iOS)
                gridLayout.RowDefinitions.Add(new RowDefinition { Height = 5 });

            #endregion

            #region WebView

            // FillAndExpand on both axes lets the web view take all of row 0, which is the only
            // star-sized row.
            hybridWebView = new HybridWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                UWPPanUpdatedEventActivedInHtml = true
            };

            // Each page action forwards its raw data string to the bound command. The null checks
            // are needed because a command stays null until the view model provides it, and page
            // events can arrive before that.
            hybridWebView.RegisterAction("resultSelected", (data) =>
            {
                if (ResultSelectedCommand != null)
                {
                    // Because the property is read again on each page call, a command that is
                    // rebound later takes effect without registering the action again. The data
                    // string is passed along unparsed.
                    ResultSelectedCommand.Execute(data);
                }
            });
            // The page names resultSelected and selectResult differ only in word order, and each
            // leads to a different command.
            hybridWebView.RegisterAction("selectResult", (data) =>
            {
                if (SelectResultCommand != null)
                {
                    SelectResultCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("playVideoAction", (data) =>
            {
                if (PlayVideoCommand != null)
                {
                    PlayVideoCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("showPictureAction", (data) =>
            {
                if (ShowPictureCommand != null)
                {
                    ShowPictureCommand.Execute(data);
                }
            });

            // This is the page's own save request, and it goes through the bound command. Native
            // callers use SaveUserInput through the connector instead.
            hybridWebView.RegisterAction("saveUserInputAction", (data) =>
            {
                if (SaveUserInputCommand != null)
                {
                    SaveUserInputCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("resolveAction", (data) =>
            {
                if (ResolveCommand != null)
                {
                    ResolveCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("openHinweisBox", (data) =>
            {
                if (HinweisAnzeigenCommand != null)
                {
                    HinweisAnzeigenCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("fragenuebersicht", (data) =>
            {
                if (FragenuebersichtCommand != null)
                {
                    FragenuebersichtCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("openAntwortHinweisBox", (data) =>
            {
                if (AntwortHinweisAnzeigenCommand != null)
                {
                    AntwortHinweisAnzeigenCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("openTheorie", (data) =>
            {
                if (TheorieAnzeigenCommand != null)
                {
                    TheorieAnzeigenCommand.Execute(data);
                }
            });
            // Page navigation buttons forward and back go through NextFrageCommand and
            // FrageBeforeCommand.
            hybridWebView.RegisterAction("nextFrage", (data) =>
            {
                if (NextFrageCommand != null)
                {
                    NextFrageCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("frageBefore", (data) =>
            {
                if (FrageBeforeCommand != null)
                {
                    FrageBeforeCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("comboBoxAction", (data) =>
            {
                if (ComboBoxCommand != null)
                {
                    ComboBoxCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("textToSpeechAction", (data) =>
            {
                if (TextToSpeechCommand != null)
                {
                    TextToSpeechCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("showLetzteFrageHinweis", (data) =>
            {
                if (ShowLetzteFrageHinweisCommand != null)
                {
                    ShowLetzteFrageHinweisCommand.Execute(data);
                }
            });
            // The page reports that it has finished loading. The handler is currently empty.
            hybridWebView.RegisterAction("pageLoadedAction", (data) =>
            {
                HtmlLoaded();
            });
            hybridWebView.RegisterAction("frageMerkenAction", (data) =>
            {
                if (FrageMerkenCommand != null)
                {
                    FrageMerkenCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("frageMarkierenAction", (data) =>
            {
                if (FrageMarkierenCommand != null)
                {
                    FrageMarkierenCommand.Execute(data);
                }
            });
            hybridWebView.RegisterAction("vollbild", (data) =>
            {
                // Unlike the other actions, this one calls the view model's VollbildCommand
                // directly rather than going through a bindable property of this view.
                viewModel.VollbildCommand.Execute(data);
            });
            hybridWebView.RegisterAction("fehlerMeldenAction", (data) =>
            {
                if (FehlerMeldenCommand != null)
                {
                    FehlerMeldenCommand.Execute(data);
                }
            });
            // Subclasses receive generic calls from the page through the CallExtensionMethod
            // override.
            hybridWebView.RegisterAction("callExtensionMethod", (data) =>
            {
                CallExtensionMethod(data);
            });

            // The page's HTML and its scroll position are both driven by the view model's Model,
            // so replacing Model reloads the page.
            hybridWebView.SetBinding(HybridWebView.HtmlProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.Html)}"));
            // Both bindings go through Model, so they refresh when the view model reports a change
            // of Model. A change deeper in FrageState reaches the web view only if those objects
            // raise their own change notifications.
            hybridWebView.SetBinding(HybridWebView.ScrollHeightProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.FrageState)}.{nameof(FrageViewModel.Model.FrageState.ScrollHeight)}"));

            #endregion

            #region Commands in this view for ContentView

            // These bindings connect this view's command properties to the commands of the same
            // name on the BindingContext.
            SetBinding(ResolveCommandProperty, new Binding(nameof(ProgrammEntryViewModel.ResolveCommand)));
            SetBinding(HinweisAnzeigenCommandProperty, new Binding(nameof(ProgrammEntryViewModel.HinweisAnzeigenCommand)));
            SetBinding(AntwortHinweisAnzeigenCommandProperty, new Binding(nameof(ProgrammEntryViewModel.AntwortHinweisAnzeigenCommand)));
            SetBinding(FragenuebersichtCommandProperty, new Binding(nameof(ProgrammEntryViewModel.FragenuebersichtCommand)));
            SetBinding(TheorieAnzeigenCommandProperty, new Binding(nameof(ProgrammEntryViewModel.TheorieAnzeigenCommand)));
            SetBinding(SaveUserInputCommandProperty, new Binding(nameof(ProgrammEntryViewModel.SaveUserInputCommand)));
            SetBinding(SelectResultCommandProperty, new Binding(nameof(ProgrammEntryViewModel.SelectResultCommand)));
            SetBinding(ResultSelectedCommandProperty, new Binding(nameof(ProgrammEntryViewModel.ResultSelectedCommand)));
            SetBinding(PlayVideoCommandProperty, new Binding(nameof(ProgrammEntryViewModel.PlayVideoCommand)));
            SetBinding(ShowPictureCommandProperty, new Binding(nameof(ProgrammEntryViewModel.ShowPictureCommand)));
            SetBinding(ChangeFrageCommandProperty, new Binding(nameof(ProgrammEntryViewModel.ChangeFrageCommand)));
            SetBinding(NextFrageCommandProperty, new Binding(nameof(ProgrammEntryViewModel.NextFrageCommand)));
            SetBinding(FrageBeforeCommandProperty, new Binding(nameof(ProgrammEntryViewModel.FrageBeforeCommand)));
            SetBinding(ComboBoxCommandProperty, new Binding(nameof(ProgrammEntryViewModel.ComboBoxCommand)));
            SetBinding(TextToSpeechCommandProperty, new Binding(nameof(ProgrammEntryViewModel.TextToSpeechCommand)));
            SetBinding(ShowLetzteFrageHinweisCommandProperty, new Binding(nameof(ProgrammEntryViewModel.ShowLetzteFrageHinweisCommand)));
            SetBinding(FrageMerkenCommandProperty, new Binding(nameof(ProgrammEntryViewModel.FrageMerkenCommand)));
            SetBinding(FrageMarkierenCommandProperty, new Binding(nameof(ProgrammEntryViewModel.FrageMarkierenCommand)));
            SetBinding(FehlerMeldenCommandProperty, new Binding(nameof(ProgrammEntryViewModel.FehlerMeldenCommand)));

            #endregion

            // The web view is added before the study bar, so the bar is later in the child order
            // and its popups, lifted by negative margins, draw above the page.
            gridLayout.Children.Add(hybridWebView, 0, 0);

            #region LernleisteLayout

            // The study bar appears only in STANDARD query mode and when the user setting enables
            // it. In every other case row 1 is collapsed.
            if (BueffelnHelper.GetService<IFrageHandler>(true).Modus == AbfrageModus.STANDARD && BueffelnHelper.GetSettings().LernleisteAnzeigen)
            {
                // ColumnSpacing 7 across nine columns adds 8 gaps of 7, which is 56 units.
                // Together with the fixed widths 1+35+50+35+1 = 122, that makes 178 units plus the
                // two count labels, and the two star columns share whatever width is left.
                var lernleisteLayout = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                    RowSpacing = 0,
                    ColumnSpacing = 7
                };

                // A single star row, so every bar element is vertically limited to the 40-unit
                // grid row.
                lernleisteLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Columns: 1 (edge), 35 (new-questions icon), auto (new count), star, 50 (chart),
                // star, auto (repeat count), 35 (repeat icon), 1 (edge). The two star columns keep
                // the chart centred between the two groups.
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
                lernleisteLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });

                #region FragenNeu

                #region Icon

                // The icon fills the bar's height, and its image is loaded by resource name
                // through the embedded resource handler.
                var fragenneu = new BueffelnImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Frage.fragen_neu.png")
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The tap briefly scales the icon up to 1.3 and back, 160 ms each way, while the
                // bound command does the real work. Exceptions are swallowed because this async
                // void handler may still be animating after the view has been torn down.
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    try
                    {
                        await fragenneu.ScaleTo(1.3, 160);
                        await Task.Delay(10);
                        await fragenneu.ScaleTo(1, 160);
                    }
                    catch (Exception) { }
                };
                // The recognizer's command comes from the inherited BindingContext, the view
                // model, and it runs together with the Tapped animation above.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(FrageViewModel.FragenNeuTappedCommand)));
                fragenneu.GestureRecognizers.Add(tapGestureRecognizer);

                // Column 1 is the fixed 35-unit icon column on the left.
                lernleisteLayout.Children.Add(fragenneu, 1, 0);

                #endregion

                #region Popup

                // The popup shares the icon's grid cell. The -100 top margin lifts it above the
                // 40-unit bar so that it overlays the web view.
                var fragenneuPopup = new AbsoluteLayout
                {
                    Margin = new Thickness(0, -100, 0, 0),
                };
                // The view model opens and closes this popup by changing
                // Model.FrageNeuPopupVisible. The view itself never changes visibility.
                fragenneuPopup.SetBinding(IsVisibleProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.FrageNeuPopupVisible)}"));

                // Placed in the same cell as the icon, so the negative margin measures from the
                // icon's position.
                lernleisteLayout.Children.Add(fragenneuPopup, 1, 0);

                // Two auto rows stack the bubble above its arrow, and one auto column sizes to the
                // 200-unit bubble.
                var popupContainer = new Grid
                {
                    RowSpacing = 0,
                };
                popupContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                popupContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                popupContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                fragenneuPopup.Children.Add(popupContainer);

                // A 200 by 80 bubble with 20 units of horizontal and 10 units of vertical padding
                // leaves 160 by 60 units for the text.
                var innerPopupContainer = new Frame
                {
                    WidthRequest = 200,
                    HeightRequest = 80,
                    BackgroundColor = BueffelnHelper.GetStyle().Gray,
                    CornerRadius = 25,
                    HasShadow = false,
                    Padding = new Thickness(20, 10),
                };

                popupContainer.Children.Add(innerPopupContainer, 0, 0);

                // The triangle below the bubble points down at the icon. Its left margin sets
                // where the tip lands: 30 + 10 = 40 units from the popup's left edge.
                var popupPolygon1 = new Polygon
                {
                    Points = { new Point(0, 0), new Point(20, 0), new Point(10, 17) },
                    Fill = BueffelnHelper.GetStyle().Gray,
                    Margin = new Thickness(30, 0, 0, 0)
                };

                // The arrow is 17 units tall, so the bubble and arrow together are 80 + 17 = 97
                // units high, which is close to the 100 units the popup is lifted.
                popupContainer.Children.Add(popupPolygon1, 0, 1);

                var innerPopupText = new Label
                {
                    TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight,
                    FontSize = Fonts.SmallFontSize,
                    VerticalOptions = LayoutOptions.Center
                };
                // FormattedText is bound so that the view model can supply styled spans.
                innerPopupText.SetBinding(Label.FormattedTextProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.FrageNeuPopupText)}"));


                // The label is the Frame's only content, and with VerticalOptions Center it sits
                // in the middle of the 60-unit text area.
                innerPopupContainer.Content = innerPopupText;

                #endregion

                fragenneuText = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                // The "{0}" format turns the bound count into display text, so 12 is shown as 12.
                fragenneuText.SetBinding(Label.TextProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.AnzahlUngelernteFragen)}", stringFormat: "{0}"));

                // Tapping the number runs the same FragenNeuTappedCommand as the icon, but without
                // the scale animation.
                var fragenneuTextTapGestureRecognizer = new TapGestureRecognizer();
                fragenneuTextTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(FrageViewModel.FragenNeuTappedCommand)));
                fragenneuText.GestureRecognizers.Add(fragenneuTextTapGestureRecognizer);

                // Column 2 is auto-sized, so it grows with the number of digits in the count.
                lernleisteLayout.Children.Add(fragenneuText, 2, 0);

                #endregion

                #region Diagram

                // At 40 units wide in the 50-unit column with Start alignment, the chart leaves 10
                // units free on its right.
                var diagramm = new LernstandDiagramView(true)
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 27,
                    WidthRequest = 40,
                };

                // The chart shows the bound learning-progress percentage, and tapping it toggles
                // its popup through LernstandTappedCommand.
                diagramm.SetBinding(LernstandDiagramView.PercentProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.LernstandPercent)}"));
                var diagrammTapGestureRecognizer = new TapGestureRecognizer();
                diagrammTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(FrageViewModel.LernstandTappedCommand)));
                diagramm.GestureRecognizers.Add(diagrammTapGestureRecognizer);

                // Column 4 is the fixed 50-unit middle column, set between the two star columns.
                lernleisteLayout.Children.Add(diagramm, 4, 0);

                #region Popup

                // The -100 left margin shifts this 200-wide bubble so that it sits roughly centred
                // over the chart column.
                var diagrammPopup = new AbsoluteLayout
                {
                    Margin = new Thickness(-100, -100, 0, 0),
                };
                // Shown and hidden by the view model through Model.LernstandPopupVisible.
                diagrammPopup.SetBinding(IsVisibleProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.LernstandPopupVisible)}"));

                lernleisteLayout.Children.Add(diagrammPopup, 4, 0);

                // Built the same way as the first popup: bubble in row 0 and arrow in row 1.
                var popupContainer2 = new Grid
                {
                    RowSpacing = 0
                };
                popupContainer2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                popupContainer2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                popupContainer2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                diagrammPopup.Children.Add(popupContainer2);

                // The same 200 by 80 bubble with the same padding as the other two popups.
                var innerPopupContainer2 = new Frame
                {
                    WidthRequest = 200,
                    HeightRequest = 80,
                    BackgroundColor = BueffelnHelper.GetStyle().Gray,
                    CornerRadius = 25,
                    HasShadow = false,
                    Padding = new Thickness(20, 10),
                };

                popupContainer2.Children.Add(innerPopupContainer2, 0, 0);

                // Arrow offset 110 (tip at 120) compensates for the -100 horizontal shift, so the
                // tip lands near the chart.
                var popupPolygon2 = new Polygon
                {
                    Points = { new Point(0, 0), new Point(20, 0), new Point(10, 17) },
                    Fill = BueffelnHelper.GetStyle().Gray,
                    Margin = new Thickness(110, 0, 0, 0)
                };

                popupContainer2.Children.Add(popupPolygon2, 0, 1);

                var innerPopupText2 = new Label
                {
                    TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight,
                    FontSize = Fonts.SmallFontSize,
                    VerticalOptions = LayoutOptions.Center
                };
                // Shows styled spans from Model.LernstandPopupText.
                innerPopupText2.SetBinding(Label.FormattedTextProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.LernstandPopupText)}"));

                innerPopupContainer2.Content = innerPopupText2;

                #endregion

                fragenneuText = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                fragenneuText.SetBinding(Label.TextProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.AnzahlUngelernteFragen)}", stringFormat: "{0}"));

                var fragenneuTextTapGestureRecognizer2 = new TapGestureRecognizer();
                fragenneuTextTapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(FrageViewModel.FragenNeuTappedCommand)));
                fragenneuText.GestureRecognizers.Add(fragenneuTextTapGestureRecognizer2);

                lernleisteLayout.Children.Add(fragenneuText, 2, 0);

                #endregion

                #region FragenWiederholung

                // The repeat count on the right mirrors the new count on the left and uses its own
                // tap command.
                fragenwiederholungText = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                // Bound to the number of repeat questions, using the same "{0}" formatting as the
                // new count.
                fragenwiederholungText.SetBinding(Label.TextProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.AnzahlWiederholungsfragen)}", stringFormat: "{0}"));
                var fragenwiederholungTextTapGestureRecognizer = new TapGestureRecognizer();
                fragenwiederholungTextTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(FrageViewModel.FragenWiederholungTappedCommand)));
                fragenwiederholungText.GestureRecognizers.Add(fragenwiederholungTextTapGestureRecognizer);

                // Column 6 is the auto column next to the right-hand icon.
                lernleisteLayout.Children.Add(fragenwiederholungText, 6, 0);

                #region Icon

                // The right-hand icon is loaded by resource name, the same way as the left one.
                var fragenwiederholung = new BueffelnImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Frage.fragen_wiederholung.png")
                };

                var tapGestureRecognizer2 = new TapGestureRecognizer();
                // The same 1.3 scale pulse as the left icon, 160 ms out and 160 ms back, with
                // exceptions swallowed for the same reason.
                tapGestureRecognizer2.Tapped += async (s, e) =>
                {
                    try
                    {
                        await fragenwiederholung.ScaleTo(1.3, 160);
                        await Task.Delay(10);
                        await fragenwiederholung.ScaleTo(1, 160);
                    }
                    catch (Exception) { }
                };
                // Bound to FragenWiederholungTappedCommand, the same command as the repeat count
                // label.
                tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(FrageViewModel.FragenWiederholungTappedCommand)));
                fragenwiederholung.GestureRecognizers.Add(tapGestureRecognizer2);

                // Column 7 is the fixed 35-unit icon column on the right.
                lernleisteLayout.Children.Add(fragenwiederholung, 7, 0);

                #endregion

                #region Popup

                // The -200 left margin keeps this bubble inside the screen, because the repeat
                // icon sits at the right edge.
                var fragenwiederholungPopup = new AbsoluteLayout
                {
                    Margin = new Thickness(-200, -100, 0, 0),
                };
                // Controlled by the view model through Model.FrageWiederholenPopupVisible.
                fragenwiederholungPopup.SetBinding(IsVisibleProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.FrageWiederholenPopupVisible)}"));

                // Shares the right-hand icon's cell, so the -200 margin is measured from that
                // icon.
                lernleisteLayout.Children.Add(fragenwiederholungPopup, 7, 0);

                // Same two-row stack of bubble and arrow as the other popups.
                var popupContainer3 = new Grid
                {
                    RowSpacing = 0
                };
                popupContainer3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                popupContainer3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                popupContainer3.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                fragenwiederholungPopup.Children.Add(popupContainer3);

                // Same 200 by 80 bubble as the other popups.
                var innerPopupContainer3 = new Frame
                {
                    WidthRequest = 200,
                    HeightRequest = 80,
                    BackgroundColor = BueffelnHelper.GetStyle().Gray,
                    CornerRadius = 25,
                    HasShadow = false,
                    Padding = new Thickness(20, 10),
                };

                popupContainer3.Children.Add(innerPopupContainer3, 0, 0);

                // Arrow offset 170 (tip at 180) moves the tip back over the right-hand icon after
                // the -200 shift.
                var popupPolygon3 = new Polygon
                {
                    Points = { new Point(0, 0), new Point(20, 0), new Point(10, 17) },
                    Fill = BueffelnHelper.GetStyle().Gray,
                    Margin = new Thickness(170, 0, 0, 0)
                };

                popupContainer3.Children.Add(popupPolygon3, 0, 1);

                var innerPopupText3 = new Label
                {
                    TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight,
                    FontSize = Fonts.SmallFontSize,
                    VerticalOptions = LayoutOptions.Center
                };
                // Shows styled spans from Model.FrageWiederholenPopupText.
                innerPopupText3.SetBinding(Label.FormattedTextProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.FrageWiederholenPopupText)}"));

                innerPopupContainer3.Content = innerPopupText3;

                #endregion

                fragenneuText = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                fragenneuText.SetBinding(Label.TextProperty, new Binding($"{nameof(FrageViewModel.Model)}.{nameof(FrageViewModel.Model.AnzahlUngelernteFragen)}", stringFormat: "{0}"));

                var fragenneuTextTapGestureRecognizer3 = new TapGestureRecognizer();
                fragenneuTextTapGestureRecognizer3.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(FrageViewModel.FragenNeuTappedCommand)));
                fragenneuText.GestureRecognizers.Add(fragenneuTextTapGestureRecognizer3);

                lernleisteLayout.Children.Add(fragenneuText, 2, 0);

                #endregion

                gridLayout.AddChild(lernleisteLayout, 1, 0);
            }
            else
            {
                // Collapsing row 1 lets the web view take the full height when no study bar is
                // built.
                gridLayout.RowDefinitions[1].Height = new GridLength(0);
            }
            #endregion

            // Content is assigned only after the whole tree is built, so the page receives it in
            // one piece.
            Content = gridLayout;
            // Each new question view starts outside fullscreen mode, whatever the setting held
            // before.
            BueffelnHelper.GetSettings().FrageVollbild = false;
        }

        /// <summary>
        /// Toggles fullscreen by hiding the menu header and collapsing the bar row. The work is
        /// marshalled to the main thread because callers may come from the web view's callback
        /// thread. The row is only resized when the bar setting is on, so a bar that was never
        /// built is never given 40 units.
        /// </summary>
        public void HandleVollbild(bool frageVollbild)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The header is hidden while fullscreen is on and shown again when it is off.
                GetMenuHeaderContent().ShowMenuHeader = !frageVollbild;

                if (BueffelnHelper.GetSettings().LernleisteAnzeigen)
                {
                    // True sets row 1 to 0 and false sets it back to the 40 units AddControls gave
                    // it. The extra 5-unit iOS row is left untouched in both cases.
                    if (frageVollbild)
                        gridLayout.RowDefinitions[1].Height = new GridLength(0);
                    else
                        gridLayout.RowDefinitions[1].Height = new GridLength(40);
                }
            });
        }

        /// <summary>
        /// Hook for subclasses; the base view ignores extension calls from the page.
        /// </summary>
        protected virtual void CallExtensionMethod(string data) { }

        #endregion

        private void HtmlLoaded()
        {
        }
    }
}
