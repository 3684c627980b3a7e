using System;
using Bueffeln.Interfaces.GUI;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Shows the view that PluginViews.xml names for Key; a new Key builds a new view. The topic
    /// group (GruppenKz) of the active topic picks its own overrides. The class named there is
    /// either a view or an IViewFactory that makes one.
    /// </summary>
    public class ContentViewSelector : ContentView
    {
        public static readonly BindableProperty KeyProperty = BindableProperty.Create(nameof(Key), typeof(string), typeof(ContentViewSelector), null, propertyChanged: KeyProperty_Changed);

        /// <summary>
        /// When set, it replaces the header text of the next view shown.
        /// </summary>
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(ContentViewSelector), null);

        private readonly bool canSelectProgramm;
        private readonly bool canSelectCategory;

        /// <summary>
        /// Raised after a new view was put in place.
        /// </summary>
        public event EventHandler ContentViewSelected;

        /// <summary>
        /// The flags are handed to a ViewBase as SetIsTopView(isTopView, isMainPage): a top view
        /// gets the header and the background image, the main page also drives the status bar.
        /// Without them the view is shown embedded.
        /// </summary>
        public ContentViewSelector(bool canSelectProgramm = false, bool canSelectCategory = false)
        {
            this.canSelectProgramm = canSelectProgramm;
            this.canSelectCategory = canSelectCategory;
        }

        private static void KeyProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((ContentViewSelector)bindable).SetContent();
        }

        public string Key
        {
            get => (string)GetValue(KeyProperty);
            set => SetValue(KeyProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        /// <summary>
        /// Builds the view for the current Key again; without a Key nothing changes.
        /// </summary>
        public void SetContent()
        {
            if (string.IsNullOrEmpty(Key))
            {
                return;
            }

            var view = GetPluginViewByKey(Key);

            if (view is ViewBase viewBase)
            {
                viewBase.SetIsTopView(canSelectProgramm, canSelectCategory);
                if (!string.IsNullOrEmpty(HeaderText))
                {
                    viewBase.SetHeaderText(HeaderText);
                }
            }

            Content = view;
            ContentViewSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A new instance of the view class configured for the key. A key that no level of
        /// PluginViews.xml defines, or a class that does not exist, throws.
        /// </summary>
        public static View GetPluginViewByKey(string key)
        {
            string gruppenKz = BueffelnHelper.GetService<IThemaAccess>().GetThema()?.GruppenKz;
            string className = BueffelnHelper.GetService<IConfigurationHandler>().GetPluginViewAttribute(key, gruppenKz);

            // All views are in this assembly, so the plain class name is enough.
            Type type = Type.GetType(className, true);
            object instance = Activator.CreateInstance(type);

            if (instance is IViewFactory viewFactory)
            {
                return viewFactory.CreateView();
            }

            return (View)instance;
        }
    }
}
