using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Web view whose page talks to the app. The platform renderer shows Html and hands every
    /// call of the page's invokeCSharpAction(name, data) to InvokeAction as "name_data"; the
    /// action registered under that name then gets the data. InvokeJS runs script in the page
    /// through the command the renderer provides.
    /// </summary>
    public class HybridWebView : View
    {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(HybridWebView), string.Empty);

        /// <summary>
        /// 0 asks the renderer to scroll back to the top.
        /// </summary>
        public static readonly BindableProperty ScrollHeightProperty = BindableProperty.Create(nameof(ScrollHeight), typeof(double), typeof(HybridWebView), 0.0);

        private readonly Dictionary<string, Action<string>> actions = new Dictionary<string, Action<string>>();

        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        public double ScrollHeight
        {
            get => (double)GetValue(ScrollHeightProperty);
            set => SetValue(ScrollHeightProperty, value);
        }

        /// <summary>
        /// Read by the UWP renderer: the page itself reports pan gestures.
        /// </summary>
        public bool UWPPanUpdatedEventActivedInHtml { get; set; }

        /// <summary>
        /// Set by the renderer; until then InvokeJS does nothing.
        /// </summary>
        public ICommand InvokeJSCommand { get; set; }

        /// <summary>
        /// Raised for every property change, so the renderer can reload on Html and scroll on
        /// ScrollHeight.
        /// </summary>
        public event PropertyChangedEventHandler BindingPropertyChanged;

        public event EventHandler<PanUpdatedEventArgs> PanUpdated;

        public void RegisterAction(string name, Action<string> action)
        {
            actions[name] = action;
        }

        /// <summary>
        /// Called by the renderer when it lets go of this view.
        /// </summary>
        public void Cleanup()
        {
            actions.Clear();
        }

        public void InvokeJS(string script)
        {
            InvokeJSCommand?.Execute(script);
        }

        /// <summary>
        /// What the page's bridge delivers: the action name, an underscore and the data, e.g.
        /// "resultSelected_4711_true" runs the "resultSelected" action with "4711_true". A name
        /// nobody registered is ignored.
        /// </summary>
        public void InvokeAction(string data)
        {
            int separator = data.IndexOf('_');
            string name = separator < 0 ? data : data.Substring(0, separator);
            string value = separator < 0 ? string.Empty : data.Substring(separator + 1);

            if (actions.TryGetValue(name, out Action<string> action))
            {
                action(value);
            }
        }

        /// <summary>
        /// Touches on the page, forwarded by the renderer as pan gestures in Forms units.
        /// </summary>
        public void ThrowPanUpdatedEvent(GestureStatus status, double totalX, double totalY)
        {
            PanUpdated?.Invoke(this, new PanUpdatedEventArgs(status, 0, totalX, totalY));
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            BindingPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
