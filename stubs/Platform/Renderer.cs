// Stands in for Xamarin.Forms' Android renderers (FormsAppCompatActivity.LoadApplication): there is nothing to
// draw, but every element of the shown page is made "platform enabled", the page gets the screen's size
// and its Appearing, and the app gets its start, as on the phone. No script runs in a HybridWebView's page
// here: what the app runs in it is recorded, without the markup. A page's alert is shown over it until a button answers it.
using System.Linq;
using System.Text.RegularExpressions;
using Bueffeln.Controls;
using Xamarin.Forms;

namespace Bueffeln.Platform
{
    public static class Renderer
    {
        /// <summary>The dialog of the alert a page asked for (Page.DisplayAlert), until one of its buttons is tapped.</summary>
        public static AlertDialog Alert { get; private set; }

        public class AlertDialog : ContentPage { }

        /// <summary>Shows the application's main page and starts it (OnStart); later main pages are shown too.</summary>
        public static void LoadApplication(Application app)
        {
            // Page.DisplayAlert hands the alert to the platform, which shows it as a dialog of its title, message and buttons.
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(app, "Xamarin.SendAlert", (page, args) => Alert = new AlertDialog { Content = new StackLayout { Children =
                { new Label { Text = args.Title }, new Label { Text = args.Message }, Answer(args, args.Accept, true), Answer(args, args.Cancel, false) } } });
            PlatformInit.Invoke(() =>
            {
                Page shown = null;
                app.DescendantAdded += (s, e) => Enable(e.Element);
                app.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage) && app.MainPage != shown)
                    {
                        shown?.SendDisappearing();
                        Show(shown = app.MainPage);
                    }
                };
                Show(shown = app.MainPage);
                app.SendStart();
            });
        }

        static Button Answer(Xamarin.Forms.Internals.AlertArguments args, string text, bool result) => new Button { Text = text, Command = new Command(() =>
        {
            Alert = null;
            args.SetResult(result);
        }) };

        static void Show(Page page)
        {
            if (page == null)
                return;
            Enable(page);
            page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            page.SendAppearing();
        }

        static void Enable(Element element)
        {
            foreach (var scroll in element.Descendants().Prepend(element).OfType<ScrollView>())
            {
                scroll.ScrollToRequested -= ScrollTo;
                scroll.ScrollToRequested += ScrollTo;
            }
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var child in element.Descendants().OfType<VisualElement>())
                child.IsPlatformEnabled = true;
            foreach (var web in element.Descendants().Prepend(element).OfType<HybridWebView>().Where(a => a.InvokeJSCommand == null))
                web.InvokeJSCommand = new Command<string>(script => PlatformInit.Record("page: " + System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(script, "<[^>]*>|\\\\[rn]", " "), "\\s+", " "))));
        }

        /// <summary>A scroll view scrolls where asked and reports the scroll finished (ScrollToAsync waits for it).</summary>
        static void ScrollTo(object sender, ScrollToRequestedEventArgs e)
        {
            IScrollViewController scroll = (ScrollView)sender;
            var point = e.Mode == ScrollToMode.Element ? scroll.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
            scroll.SetScrolledPosition(point.X, point.Y);
            scroll.SendScrollFinished();
        }
    }
}
