/*
 * Builds the topic list for one area and handles taps that expand one topic at a time. The
 * constructor starts LoadData inside the loading overlay. LoadData fetches the container's topics
 * from the webservice, maps each one to a cell with decoded name and icon, sorts them by name and
 * adds the cells on the main thread. A tap collapses the expanded cell and expands the tapped one
 * unless it was the same cell. It also sets ThemaInfoViewModel.ActionAfterLoadView so the list
 * scrolls to that cell after the detail view loads.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.Model;
using Bueffeln.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using System;

namespace Bueffeln.ViewModel
{
    public class ThemenAuswahlViewModel
    {
        private ThemenAuswahlView view;
        public ThemenAuswahlModel Model { get; private set; }
        /// <summary>
        /// Area filter passed to the webservice. LoadData resets it to empty after a successful
        /// fetch, so a later load without a new value asks with an empty id.
        /// </summary>
        public static string GebietId { get; set; } = "";

        /// <summary>
        /// Loading starts in the overlay right away; the commands are wired after it has been
        /// started.
        /// </summary>
        public ThemenAuswahlViewModel(ThemenAuswahlView view)
        {
            this.view = view;
            this.Model = new ThemenAuswahlModel();
            OverlayHelper.LoadAsync(() =>
            {
                return LoadData();
            });

            InitCommands();
        }

        public ICommand TapThemaCommand { get; set; }

        /// <summary>
        /// State of a topic in a topic list: 1 to buy, 2 free, 3 bought, 4 to buy and loaded,
        /// 5 bought and loaded, 6 free and loaded.
        /// </summary>
        public static int GetThemeStatus(IInAppPurchaseLogicHandler iapService, Dtos.Database.Thema thema)
        {
            bool geladen = BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(thema.obj_id);
            // Free takes precedence over purchased: a free topic returns 2 or 6 even if it is also
            // a full version.
            if (BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos(thema))
            {
                return geladen ? 6 : 2;
            }
            if (iapService.IsVollversion(thema))
            {
                return geladen ? 5 : 3;
            }
            return geladen ? 4 : 1;
        }

        /// <summary>
        /// The shopping cart for a topic still to buy, else no icon.
        /// </summary>
        public static ImageSource GetThemeState(IInAppPurchaseLogicHandler iapService, Dtos.Database.Thema thema)
        {
            // Only statuses 1 and 4 describe topics that are neither free nor a full version.
            int status = GetThemeStatus(iapService, thema);
            return status == 1 || status == 4 ? BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.ic_shoppingcart.png") : null;
        }

        private void InitCommands()
        {
            this.TapThemaCommand = new Command(TapThemaEvent);
        }

        /// <summary>
        /// Expects the command parameter to be the tapped element, with the cell as its binding
        /// context. Tapping the expanded cell only collapses it. Tapping another cell collapses the
        /// old one and expands the new one, with green colors and its id as the selection.
        /// </summary>
        private void TapThemaEvent(object obj)
        {
            ThemenAuswahlElement element = (ThemenAuswahlElement)obj;
            ThemenCellContent selectedItem = (ThemenCellContent)element.BindingContext;
            ThemenCellContent currentlySelectedItem = this.Model.ThemenList
                .FirstOrDefault(a => a.IsExpanded);

            if (currentlySelectedItem != null)
            {
                currentlySelectedItem.IsExpanded = false;
                currentlySelectedItem.FrameBackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
                currentlySelectedItem.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                this.Model.SelectedThemaId = null;
            }

            if (currentlySelectedItem != selectedItem)
            {
                // Runs once after the detail view has loaded, waiting 50 ms before scrolling to
                // the tapped element.
                ThemaInfoViewModel.ActionAfterLoadView = async () =>
                {
                    await Task.Delay(50);
                    await this.view.ScrollToAsync(element);
                };
                selectedItem.IsExpanded = true;
                selectedItem.FrameBackgroundColor = BueffelnHelper.GetStyle().GreenButtonColor;
                selectedItem.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColorLight;
                this.Model.SelectedThemaId = selectedItem.ThemaId;
            }
        }

        private async Task LoadData()
        {
            try
            {
                // Clearing the list first means a retry does not duplicate cells.
                this.Model.ThemenList.Clear();

                string containerId = BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId();
                var webserviceResult = await BueffelnHelper.GetService<IWebServiceAccess>()
                    .GetContainerThemenUTCAsync(containerId, GebietId);
                // For testers in one area, a fixed extra topic is put first if the service did not
                // list it. Its name is Base64-encoded like the service names, so the mapping below
                // decodes it the same way.
                if (BueffelnHelper.GetSettings().IsTester 
                    && GebietId == "bc195bde-9469-4bab-92b7-8a328df6147d")
                {
                    if (!webserviceResult.Themen.Any(a => 
                        a.ThemaId == "c0d5353b-9697-46cc-aa4a-65f19bf9e40f"))
                    {
                        webserviceResult.Themen.Insert(0, new WebServiceGetContainerThemenUTCResultItem()
                        {
                            GebietID = "bc195bde-9469-4bab-92b7-8a328df6147d",
                            ThemaId = "c0d5353b-9697-46cc-aa4a-65f19bf9e40f",
                            Name = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Beispielfragen"))
                        });
                    }
                }
                // When the webservice call throws, this line is not reached, so a retry asks for
                // the same area.
                GebietId = "";
                // A topic counts as a full version when its id occurs as a substring of this
                // settings string.
                string vollversionen = BueffelnHelper.GetSettings().Vollversionen;


                // Names and icons arrive Base64-encoded, and empty values give empty text or no
                // icon. Cells are sorted by decoded text, and the previously selected topic stays
                // expanded.
                webserviceResult.Themen
                    .Select(item => new ThemenCellContent
                    {
                        Text = 
                                string.IsNullOrEmpty(item.Name) 
                                ? string.Empty 
                                : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(item.Name)),
                        RowHeight = 60,
                        Icon = string.IsNullOrEmpty(item.Icon) ? null 
                            : Convert.FromBase64String(item.Icon).ToImageSource(),
                        ThemaId = item.ThemaId,
                        IsDownloaded = BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(item.ThemaId),
                        IsExpanded = item.ThemaId == this.Model.SelectedThemaId,
                        GebietID = item.GebietID,
                        IsVollversion = vollversionen.Contains(item.ThemaId)
                    })
                    .OrderBy(a => a.Text)
                    .ForEach(item =>
                    {
                        if (item.ThemaId == this.Model.SelectedThemaId)
                        {
                            item.FrameBackgroundColor = BueffelnHelper.GetStyle().GreenButtonColor;
                            item.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColorLight;
                        }
                        else
                        {
                            item.FrameBackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
                            item.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                        }
                        // Adds are queued on the main thread in sorted order.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.Model.ThemenList.Add(item);
                        });
                    });

                OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
            }
            catch (Bueffeln.Dtos.Exceptions.ConnectionNotPossibleException)
            {
                // Retry hides the overlay and runs LoadData again in a new overlay; abort only
                // hides the overlay. Other exception types are not caught here.
                OverlayHelper.ShowMessagebox(
                    Dtos.Enums.MessageBoxType.RetryAbort,
                    BueffelnHelper.Translate("PO_Verbindungsfehler"),
                    BueffelnHelper.Translate("PO_VerbindungsfehlerText"),
                    () =>
                    {
                        OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
                        OverlayHelper.LoadAsync(() =>
                        {
                            return LoadData();
                        });
                    },
                    () =>
                    {
                        OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
                    });
            }
        }
    }
}
