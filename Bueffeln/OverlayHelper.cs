/*
 * Static front end for the app's overlays. Each Show and Load method writes its settings into
 * static members of an overlay class, then raises ShowOverlayCalled with that overlay's key,
 * posted to the main thread, where a subscriber opens it. HideOverlayCalled is raised the same
 * way. Because the settings are static, each call overwrites the previous call's values, and any
 * member a method does not assign keeps its last value.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln
{
    public static class OverlayHelper
    {
        public static Func<bool> IsOverlayOpen;

        /// <summary>
        /// Both events are raised through BeginInvokeOnMainThread and only when a subscriber is
        /// attached. With none, a call has no effect beyond the static settings it wrote.
        /// </summary>
        public static Action<string> ShowOverlayCalled;
        public static Action<Action, string> HideOverlayCalled;

        /// <summary>
        /// Set synchronously before the show event is posted, so it names the requested overlay
        /// even before that overlay opens. Hiding does not change it.
        /// </summary>
        public static string CurrentViewKey { get; set; }

        public static void ThrowShowOverlayCalledEvent(string viewKey)
        {
            CurrentViewKey = viewKey;

            Device.BeginInvokeOnMainThread(() =>
            {
                ShowOverlayCalled?.Invoke(viewKey);
            });
        }

        /// <summary>
        /// Passes the optional after-hide action and view key straight to the subscriber on the
        /// main thread.
        /// </summary>
        public static void ThrowHideOverlayCalledEvent(Action actionAfterHide = null, string viewKey = null)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                HideOverlayCalled?.Invoke(actionAfterHide, viewKey);
            });
        }

        /// <summary>
        /// Configures the progress overlay to run action and clears any progress bar view model
        /// left over from LoadAsyncProgressBar. actionAfterHideOverlay is stored alongside.
        /// </summary>
        public static void LoadAsync(Func<Task> action, bool hideStatusbar = false, Action actionAfterHideOverlay = null)
        {
            Bueffeln.Overlays.ProgressOverlay.HideStatusbar = hideStatusbar;
            Bueffeln.Overlays.ProgressOverlay.ViewModelProgressBar = null;
            Bueffeln.Overlays.ProgressOverlay.Action = action;
            Bueffeln.Overlays.ProgressOverlay.ActionAfterHideOverlay = actionAfterHideOverlay;
            ThrowShowOverlayCalledEvent("ProgressOverlay");
        }

        /// <summary>
        /// Unlike the first LoadAsync, HideStatusbar is not assigned here, so the value from the
        /// last LoadAsync call stays in effect.
        /// </summary>
        public static void LoadAsyncProgressBar(object viewModelProgressBar, Func<Task> action, Action actionAfterHideOverlay = null)
        {
            Bueffeln.Overlays.ProgressOverlay.ViewModelProgressBar = viewModelProgressBar;
            Bueffeln.Overlays.ProgressOverlay.Action = action;
            Bueffeln.Overlays.ProgressOverlay.ActionAfterHideOverlay = actionAfterHideOverlay;
            ThrowShowOverlayCalledEvent("ProgressOverlay");
        }

        /// <summary>
        /// Wraps the synchronous action in an async lambda: action runs to completion when the
        /// wrapper is invoked, and the returned task is already complete. HideStatusbar keeps its
        /// last value here too.
        /// </summary>
        public static void LoadAsync(Action action, Action actionAfterHideOverlay = null)
        {
            Bueffeln.Overlays.ProgressOverlay.ViewModelProgressBar = null;
            Bueffeln.Overlays.ProgressOverlay.Action = async () =>
            {
                action();
                await Task.FromResult(true);
            };
            Bueffeln.Overlays.ProgressOverlay.ActionAfterHideOverlay = actionAfterHideOverlay;
            ThrowShowOverlayCalledEvent("ProgressOverlay");
        }

        /// <summary>
        /// Plain-text message box that writes every MessageBoxOverlay member any method here
        /// touches, so no earlier value carries over. cancelAction becomes the no result, and
        /// HideOverlayAfterButtonClick is set to true.
        /// </summary>
        public static void ShowMessagebox(Dtos.Enums.MessageBoxType messageBoxType, string title, string message,
            Action yesAction = null, Action cancelAction = null, Action thirdAction = null, bool hidestatusBar = false, bool hideMenuHeader = false)
        {
            Bueffeln.Overlays.MessageBoxOverlay.HideMenuHeader = hideMenuHeader;
            Bueffeln.Overlays.MessageBoxOverlay.HideStatusbar = hidestatusBar;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxType = messageBoxType;
            Bueffeln.Overlays.MessageBoxOverlay.Title = title;
            Bueffeln.Overlays.MessageBoxOverlay.Text = message;
            Bueffeln.Overlays.MessageBoxOverlay.MsgView = null;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_YesAction = yesAction;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_NoAction = cancelAction;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_ThirdAction = thirdAction;
            Bueffeln.Overlays.MessageBoxOverlay.HideOverlayAfterButtonClick = true;
            Bueffeln.Overlays.MessageBoxOverlay.ShowMsgView100PercentHeight = false;
            Bueffeln.Overlays.MessageBoxOverlay.Bueffel = false;
            Bueffeln.Overlays.MessageBoxOverlay.ConfettiBackground = false;
            OverlayHelper.ThrowShowOverlayCalledEvent("MessageBoxOverlay");
        }

        /// <summary>
        /// Fullscreen variant with no callbacks: the confetti background is on and the Bueffel flag
        /// comes from configuration. HideStatusbar is not assigned, so it keeps the value from the
        /// previous call.
        /// </summary>
        public static void ShowBasicFullscreenMessage(Dtos.Enums.MessageBoxType messageBoxType, string title, string text, bool hideMenuHeader = false)
        {
            Bueffeln.Overlays.MessageBoxOverlay.HideMenuHeader = hideMenuHeader;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxType = messageBoxType;
            Bueffeln.Overlays.MessageBoxOverlay.Title = title;
            Bueffeln.Overlays.MessageBoxOverlay.Text = text;
            Bueffeln.Overlays.MessageBoxOverlay.MsgView = null;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_YesAction = null;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_NoAction = null;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_ThirdAction = null;
            Bueffeln.Overlays.MessageBoxOverlay.HideOverlayAfterButtonClick = true;
            Bueffeln.Overlays.MessageBoxOverlay.ShowMsgView100PercentHeight = false;
            Bueffeln.Overlays.MessageBoxOverlay.Bueffel = BueffelnHelper.Config().ShowBueffelInOverlay();
            Bueffeln.Overlays.MessageBoxOverlay.ConfettiBackground = true;
            OverlayHelper.ThrowShowOverlayCalledEvent("MessageBoxOverlay");
        }

        /// <summary>
        /// Text is cleared so only message is shown. HideStatusbar is not set and keeps its last
        /// value.
        /// </summary>
        public static void ShowMessagebox(Dtos.Enums.MessageBoxType messageBoxType, string title, View message, bool showMsgView100PercentHeight = false,
            Action yesAction = null, Action noAction = null, Action thirdAction = null, bool hideMenuHeader = false)
        {
            Bueffeln.Overlays.MessageBoxOverlay.HideMenuHeader = hideMenuHeader;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxType = messageBoxType;
            Bueffeln.Overlays.MessageBoxOverlay.Title = title;
            Bueffeln.Overlays.MessageBoxOverlay.MsgView = message;
            Bueffeln.Overlays.MessageBoxOverlay.Text = "";
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_YesAction = yesAction;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_NoAction = noAction;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_ThirdAction = thirdAction;
            Bueffeln.Overlays.MessageBoxOverlay.HideOverlayAfterButtonClick = true;
            Bueffeln.Overlays.MessageBoxOverlay.Bueffel = false;
            Bueffeln.Overlays.MessageBoxOverlay.ShowMsgView100PercentHeight = showMsgView100PercentHeight;
            Bueffeln.Overlays.MessageBoxOverlay.ConfettiBackground = false;
            OverlayHelper.ThrowShowOverlayCalledEvent("MessageBoxOverlay");
        }

        /// <summary>
        /// News box with an optional link and a checkbox that is on by default; okAction is its
        /// only callback.
        /// </summary>
        public static void ShowNewsBox(string titel, string text, string link = null, Action okAction = null, bool showMsgView100PercentHeight = false, bool withCheckbox = true)
        {
            Bueffeln.Overlays.NewsBoxOverlay.Title = titel;
            Bueffeln.Overlays.NewsBoxOverlay.Text = text;
            Bueffeln.Overlays.NewsBoxOverlay.Link = link;
            Bueffeln.Overlays.NewsBoxOverlay.OkAction = okAction;
            Bueffeln.Overlays.NewsBoxOverlay.ShowMsgView100PercentHeight = showMsgView100PercentHeight;
            Bueffeln.Overlays.NewsBoxOverlay.WithCheckbox = withCheckbox;
            Bueffeln.Overlays.MessageBoxOverlay.Bueffel = false;
            Bueffeln.OverlayHelper.ThrowShowOverlayCalledEvent("NewsBoxOverlay");
        }

        /// <summary>
        /// Sets the checkbox box type with okAction as the yes result. HideMenuHeader and
        /// HideStatusbar are not assigned and keep their last values.
        /// </summary>
        public static void ShowMsgBoxWithCheckBox(string titel, string text, Action okAction = null)
        {
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxType = Dtos.Enums.MessageBoxType.MessageBoxWithCheckBox;
            Bueffeln.Overlays.MessageBoxOverlay.Title = titel;
            Bueffeln.Overlays.MessageBoxOverlay.Text = text;
            Bueffeln.Overlays.MessageBoxOverlay.MsgView = null;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_YesAction = okAction;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_NoAction = null;
            Bueffeln.Overlays.MessageBoxOverlay.MessageBoxResult_ThirdAction = null;
            Bueffeln.Overlays.MessageBoxOverlay.HideOverlayAfterButtonClick = true;
            Bueffeln.Overlays.MessageBoxOverlay.ShowMsgView100PercentHeight = false;
            Bueffeln.Overlays.MessageBoxOverlay.Bueffel = false;
            Bueffeln.Overlays.MessageBoxOverlay.ConfettiBackground = false;
            Bueffeln.OverlayHelper.ThrowShowOverlayCalledEvent("MessageBoxOverlay");
        }

        /// <summary>
        /// Shows an ad overlay for the current topic only if the handler allows it and returns a
        /// link object. The work then moves to the thread pool: Link is Base64 text decoded as
        /// UTF-8, and the size and dimensions are stored before the show event is requested.
        /// </summary>
        public static void ShowWerbung()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();

            if (BueffelnHelper.GetService<IWerbelinkHandler>().ShowWerbung(thema))
            {
                var werbeObj = BueffelnHelper.GetService<IWerbelinkHandler>().GetWerbelink(thema);

                if (werbeObj != null)
                {
                    Task.Run(() =>
                    {
                        var base64EncodedBytes = System.Convert.FromBase64String(werbeObj.Link);

                        Bueffeln.Overlays.WerbungOverlay.ShowAdSize = BueffelnHelper.GetService<IWerbelinkHandler>().GetShowAdSize();
                        Bueffeln.Overlays.WerbungOverlay.WerbungHeight = werbeObj.Height;
                        Bueffeln.Overlays.WerbungOverlay.WerbungWidth = werbeObj.Width;
                        Bueffeln.Overlays.WerbungOverlay.Link = System.Text.Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);

                        // ThrowShowOverlayCalledEvent posts to the main thread again, so the event
                        // fires on a later main-loop pass than this outer post.
                        Device.BeginInvokeOnMainThread(() => Bueffeln.OverlayHelper.ThrowShowOverlayCalledEvent("WerbungOverlay"));
                    });
                }
            }
        }
    }
}
