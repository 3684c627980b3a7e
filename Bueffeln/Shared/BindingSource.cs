/*
 * Wraps an action in a Command and returns a Binding to its Action property, so code can bind a
 * command without a view model.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Shared
{
    public class BindingSource
    {
        public BindingSource(Action<object> action)
        {
            Action = new Command(action);
        }

        public ICommand Action { get; set; }

        public static Binding CreateBinding(Action<object> action)
        {
            BindingSource bindingSource = new BindingSource(action);
            return new Binding(nameof(BindingSource.Action), source: bindingSource);
        }
    }
}
