/*
 * Question view that swaps in this extension's FrageViewModel, so its own message boxes are used.
 */
using Bueffeln.ViewModel;
using Bueffeln.Extensions.Jagdscheine.UI.ViewModel;

namespace Bueffeln.Extensions.Jagdscheine.UI.Views {
	
	public class FrageView : Bueffeln.Views.FrageView {

		protected override Bueffeln.ViewModel.FrageViewModel GetViewModel() {
			return new Bueffeln.Extensions.Jagdscheine.UI.ViewModel.FrageViewModel(this);
		}

	}
}
