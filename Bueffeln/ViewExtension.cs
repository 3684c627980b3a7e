using Xamarin.Forms;

namespace Bueffeln
{
    /// <summary>
    /// Short forms the views use while building their layouts in code.
    /// </summary>
    public static class ViewExtension
    {
        /// <summary>
        /// Binds property to path on the view's BindingContext and returns the view, so calls can
        /// be chained.
        /// </summary>
        public static T Bind<T>(this T bindable, BindableProperty property, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null) where T : BindableObject
        {
            bindable.SetBinding(property, new Binding(path, mode, converter));
            return bindable;
        }

        public static Frame SetContent(this Frame frame, View content)
        {
            frame.Content = content;
            return frame;
        }

        public static string Translate(this string key)
        {
            return BueffelnHelper.Translate(key);
        }
    }
}
