/*
 * View model for the question screen in this extension. It overrides two message boxes of the base
 * view model: the error-report notice and the question's hint.
 */
using Bueffeln.Extensions.Jagdscheine;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Extensions.Jagdscheine.UI.Views;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Jagdscheine.UI.ViewModel {
	public class FrageViewModel : Bueffeln.ViewModel.FrageViewModel {
		
		public FrageViewModel(Bueffeln.Views.FrageView view) : base(view) {			
		}

		protected override void ShowMessageBoxFehlerMelden() {
			var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
			// Shows translated title and text with a check box. Its callback raises the overlay
			// event named FehlerMeldenOverlay.
			OverlayHelper.ShowMsgBoxWithCheckBox(BueffelnHelper.Translate("FehlerMelden"), BueffelnHelper.Translate("FehlerMeldenHinweisFachlich"), 
				() => OverlayHelper.ThrowShowOverlayCalledEvent("FehlerMeldenOverlay"));
		}

		protected override void ShowMessageBoxHinweis() {
			var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
			var frage = Model.FrageState.Frage;
			// The hint is first converted from BbCode to HTML with the question's obj_id, and only
			// the resulting HTML is passed through Translate before it is shown in a
			// MessageBoxWebView.
			var htmlHinweis = BueffelnHelper.Translate(BueffelnHelper.GetService<IBbCodeConverter>().ToHtml(frage.Hinweis, frage.obj_id, frage.obj_id, false, false));
			OverlayHelper.ShowMessagebox(MessageBoxType.Information, "Hinweis", new Bueffeln.Extensions.Jagdscheine.UI.Views.MessageBoxWebView(htmlHinweis));
		}
	}
}
