/*
 * Question list view that binds to this extension's FragenListViewModel, so the list filtering
 * applies.
 */
using Bueffeln.Extensions.Jagdscheine;
using Bueffeln.Extensions.Jagdscheine.UI.ViewModel;

namespace Bueffeln.Extensions.Jagdscheine.UI.Views {

	public class FragenListView : Bueffeln.Views.FragenListView {

		public FragenListView() : base() { }

		public override void SetBindingContext() {
			BindingContext = new FragenListViewModel();
		}
	}
}
