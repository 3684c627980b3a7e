/*
 * A content view whose Content is built by the LoadView factory. It rebuilds when LoadView is
 * assigned and when Refresh changes to true.
 */
namespace Bueffeln.Controls
{
    using System;
    using Xamarin.Forms;

    public class ViewReloader : ContentView
    {
        public static readonly BindableProperty RefreshProperty = BindableProperty.Create(nameof(Refresh), typeof(bool), typeof(ViewReloader), null, BindingMode.TwoWay, null, RefreshChanged);
        public static readonly BindableProperty LoadViewProperty = BindableProperty.Create(nameof(LoadView), typeof(Func<View>), typeof(ViewReloader), null, BindingMode.TwoWay, null, LoadViewChanged);

        private static void RefreshChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a change to true reloads. Bindable properties raise this callback only when the
            // value changes, so Refresh must go back to false before the next true triggers
            // another reload.
            if (object.Equals(newValue, true))
            {
                ((ViewReloader)bindable).LoadContent();
            }
        }

        public bool Refresh
        {
            get { return (bool)GetValue(RefreshProperty); }
            set { SetValue(RefreshProperty, value); }
        }

        private static void LoadViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ViewReloader)bindable).LoadContent();
        }

        public Func<View> LoadView
        {
            get { return (Func<View>)GetValue(LoadViewProperty); }
            set { SetValue(LoadViewProperty, value); }
        }

        private void LoadContent()
        {
            // With no LoadView set, Content becomes null.
            Content = LoadView?.Invoke();
        }
    }
}
