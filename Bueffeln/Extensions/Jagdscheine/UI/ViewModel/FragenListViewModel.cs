/*
 * Reworks the question list of the current theme as the list view model is built. It strips
 * markers for the TIERSPUREN group and makes sure some questions are free and listed first.
 */
using Bueffeln.ViewModel;
using Bueffeln.Extensions.Jagdscheine;
using System.Linq;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace Bueffeln.Extensions.Jagdscheine.UI.ViewModel {

	public class FragenListViewModel : Bueffeln.ViewModel.FragenListViewModel {

		public FragenListViewModel() : base() {
			var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
			if (thema.GruppenKz == Constants.TIERSPUREN) {
				// Each marker is removed on its own, so text between two markers stays.
				var regEx = new Regex("#.*?#");
				foreach(var frage in Model.FragenList) {
					frage.Text = regEx.Replace(frage.Text, "").Trim();
				}
				// Questions that held only markers and whitespace are now empty and are dropped
				// before the free quota is counted.
				Model.FragenList.RemoveAll(item => string.IsNullOrEmpty(item.Text));
			}
			if ( Model.FragenList.Count(f => f.Free) == 0) {
				// The first quarter, rounded down, becomes free: 10 questions give 2.5, so items 0
				// and 1; fewer than 4 give none.
				int anzahlFreieFragen = (int)(0.25 * Model.FragenList.Count);
				for (int i = 0; i < anzahlFreieFragen;i++) {
					Model.FragenList[i].Free = true;
				}
			}
			else if (Model.FragenList.Any(f => !f.Free)) {
				// This runs only when free and non-free questions are mixed. The stable sort puts
				// free ones first and keeps each group's order.
				Model.FragenList = Model.FragenList.OrderByDescending(f => f.Free).ToList();
			}
		}
	}
}
