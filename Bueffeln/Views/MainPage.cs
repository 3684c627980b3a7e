/*
 * Hosts a ContentViewSelector whose Key and HeaderText follow Model.ViewKey and Model.HeaderText
 * on a MainPageViewModel created as binding context; Reload asks the selector to rebuild its
 * content.
 */
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
	public class MainPage : ContentView
	{
		private ContentViewSelector content;
		private MainPageViewModel viewModel;
		// Not woven: PropertyChanged.Fody would skip the set when it equals the field content.
		[PropertyChanged.DoNotNotify]
		public new ContentViewSelector Content { get => (ContentViewSelector)base.Content; set => base.Content = value; }

		public MainPage()
		{
			viewModel = new MainPageViewModel();
			BindingContext = viewModel;

			content = new ContentViewSelector(true, true);
			content.SetBinding(ContentViewSelector.KeyProperty, nameof(MainPageViewModel.Model) + ".ViewKey");
			content.SetBinding(ContentViewSelector.HeaderTextProperty, nameof(MainPageViewModel.Model) + ".HeaderText");

			Content = content;
		}

		/// <summary>
		/// Uses the stored field rather than Content, so it still reaches the selector created in
		/// the constructor if Content is replaced later.
		/// </summary>
		public void Reload()
		{
			content.SetContent();
		}
	}
}
