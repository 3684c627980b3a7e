/*
 * Backs the chapter purchase screen using the shared static purchase model. It fills the
 * description and the price label whenever a chapter is set, and runs the in-app purchase when the
 * buy command fires. A successful purchase navigates to the learning view; a failed one shows the
 * purchase message in an error box.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Model;
using System.Windows.Input;
using Xamarin.Forms;
using Bueffeln.Menu;
using Bueffeln.Views;
using System;

namespace Bueffeln.ViewModel
{
    public class KapitelKaufViewModel
    {
        public KapitelKaufViewModel()
        {
            Model = KapitelKaufModel.CurrentKapitelKaufModel;

            // Reloads the product info each time a chapter is assigned to the shared model, for
            // example when the chapter list sets the tapped chapter.
            KapitelKaufModel.CurrentKapitelKaufModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(KapitelKaufModel.Kapitel))
                {
                    SetProductInfos();
                }
            };

            KapitelKaufenCommand = new Command(KapitelKaufenEvent);

            // Covers a chapter that was set before this handler existed, since the handler only
            // sees later changes.
            if (Model.Kapitel != null)
            {
                SetProductInfos();
            }
        }

        public KapitelKaufModel Model { get; private set; }

        public ICommand KapitelKaufenCommand { get; set; }

        private void SetProductInfos()
        {
            OverlayHelper.LoadAsync(async () =>
            {             
                Model.Beschreibung = BueffelnHelper.GetService<IKapitelIapHandler>().GetBeschreibung(Model.Kapitel);

                var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
                var iapKey = iap.CreateIAPKey(Model.Kapitel.InAppId);
                var preis = await iap.LoadPriceAsync(iapKey);

                // The price label is written on the main thread because this code runs inside the
                // overlay's async loader.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Model.TextKapitelKaufen = String.Format("Für {0} Kaufen", preis);
                });             

                await iap.IsProductPurchasedAsync(iapKey);
            });
        }

        private async void KapitelKaufenEvent(object obj)
        {
            var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();

            var iapKey = iap.CreateIAPKey(Model.Kapitel.InAppId);
            var purchaseResult = await iap.BuyAsync(iapKey);

            if (purchaseResult.Purchased)
            {
                MenuHelper.ThrowMenuItemCalledEvent(nameof(LernenView), BueffelnHelper.Translate(nameof(LernenView)));
            }
            else
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Error, "InApp-Kauf", purchaseResult.Message);
            }
        }
    }
}
