/*
 * Builds a form for reporting a fault in a question: a multi-line editor, an optional screenshot
 * switch and a send button. Sending composes an email about the question held in the static Frage
 * property. The switch row is only created when the mail handler reports attachment support, which
 * is why the send path checks sendAttachement for null. Sending first validates the text length,
 * then builds recipient, subject and body from the current Thema and the question, and appends
 * device and version details. It then either sends directly, or, when a screenshot is requested,
 * hides the overlay and sends from the hide callback. Problems are reported with a
 * MessageBoxOverlay laid over the form instead of closing it.
 */
using System;
using System.Collections.Generic;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class FehlerMeldenOverlay : OverlayBase
    {
        /// <summary>
        /// Must be set before the send button is clicked, because the mail body reads Nr, OrgId and
        /// Fragentext from it.
        /// </summary>
        public static Frage Frage { get; set; }

        protected BueffelnSwitch sendAttachement;
        protected Editor text;

        protected IMailHandler mailHandler;

        private Grid layout;

        public FehlerMeldenOverlay()
        {
            #region MenuHeader
            GetMenuHeaderContent().HeaderText = BueffelnHelper.Translate("FMO_Title");
            #endregion

            mailHandler = BueffelnHelper.GetService<IMailHandler>(true);

            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            // Row 1 holds the text frame. Row 2 holds the switch in the 75-unit column and its
            // label in the second column. Row 4 holds the send button across both columns. Row 3
            // stays empty, and rows 0 and 5 provide spacing.
            layout = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 5,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20) }, //Margin Top
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, //Container
                    new RowDefinition { Height = GridLength.Auto }, //Send Email Attachment
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }, //Send Button
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, //Free Space
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(75) }, //Switch
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            if (mailHandler.CanSendEmailAttachments)
            {
                #region Screenshot

                sendAttachement = new BueffelnSwitch
                {
                    HeightRequest = 25,
                    Margin = new Thickness(5)
                };
                layout.AddChild(sendAttachement, 2, 0);

                layout.AddChild(new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Fonts.DefaultFontSize,
                    Text = BueffelnHelper.Translate("FMO_ScreenshotAnhaengen")
                }, 2, 1);

                #endregion
            }

            var senden = new RoundedButton
            {
                Text = BueffelnHelper.Translate("FMO_Senden"),
                Margin = new Thickness(15, 20, 15, 0),
            };
            senden.Clicked += Senden_Clicked;
            layout.AddChild(senden, 4, 0, 1, 2);


            //Text Frame
            Grid backgroundTextAktiv = new Grid
            {
                BackgroundColor = BueffelnHelper.GetStyle().OverlayActiveTextboxColor,
                IsVisible = false
            };
            // This tinted backdrop spans all six rows and both columns and is visible only while
            // the editor has focus. Because it is added after the switch and button, it covers
            // them. The frame is added next, so it stays above the backdrop.
            layout.AddChild(backgroundTextAktiv, 0, 0, 6, 2);

            var frame = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = false,
                BorderColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                CornerRadius = 10,
                Margin = new Thickness(10, 0, 10, 20),
            };
            layout.AddChild(frame, 1, 0, 1, 2);

            var textGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }, //Entry for Text
                    new RowDefinition { Height = GridLength.Auto }, //Optional Info Text
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            frame.Content = textGrid;

            // The editor starts with an empty string, so the Replace chain in Senden_Clicked
            // begins from text rather than null.
            text = new Editor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
                Text = "",
                FontSize = Fonts.DefaultFontSize,
            };
            // The focus and unfocus handlers toggle the tinted backdrop around the editor.
            text.Focused += (object s, FocusEventArgs e) =>
            {
                backgroundTextAktiv.IsVisible = true;
            };
            text.Unfocused += (object s, FocusEventArgs e) =>
            {
                backgroundTextAktiv.IsVisible = false;
            };

            textGrid.Children.Add(text, 0, 0);

            // This hint uses the same translated FMO_Text string that Senden_Clicked strips from
            // the input before measuring it.
            textGrid.Children.Add(new Label
            {
                TextColor = BueffelnHelper.GetStyle().DefaultSeperatorLineColorLight,
                FontSize = Fonts.DefaultFontSize,
                Text = BueffelnHelper.Translate("FMO_Text"),
            }, 0, 1);

            Content = layout;
        }

        /// <summary>
        /// The static MessageBoxOverlay settings are assigned before the box is created. The box
        /// spans the whole grid over the form, and its OK action only removes it from this grid, so
        /// the report form stays open. MessageBoxResult_YesAction is static, so it always belongs
        /// to the most recently shown box.
        /// </summary>
        protected void ShowMessageBox(string title, string text)
        {
            MessageBoxOverlay.Title = title;
            MessageBoxOverlay.Text = text;
            MessageBoxOverlay.MessageBoxType = MessageBoxType.OKOnly;
            MessageBoxOverlay.HideOverlayAfterButtonClick = false;
            MessageBoxOverlay.ShowMsgView100PercentHeight = false;

            var msgBox = new MessageBoxOverlay();

            layout.AddChild(msgBox, 0, 0, 6, 2);

            MessageBoxOverlay.MessageBoxResult_YesAction = () =>
            {
                layout.Children.Remove(msgBox);
            };
        }

        /// <summary>
        /// These three virtual members supply the fallback recipient, the subject prefix and the
        /// greeting, so a derived overlay can replace them. The address is used only when the Thema
        /// has no ServiceEmail.
        /// </summary>
        protected virtual string GetEmailAdresse()
        {
            return "info@talvora.example";
        }

        protected virtual string GetAppName()
        {
            return "ObdaRex";
        }

        protected virtual string GetAnrede()
        {
            return "Hallo Büffeln.Net Team";
        }

        protected virtual async void Senden_Clicked(object sender, EventArgs e)
        {
            // The translated hint text and all CR and LF characters are removed before counting.
            // For example, "ok\r\n" becomes "ok" with length 2. That is below 3, so a warning is
            // shown and nothing is sent.
            if (text.Text.Replace(BueffelnHelper.Translate("FMO_Text"), "").Replace("\n", "").Replace("\r", "").Length < 3)
            {
                ShowMessageBox(BueffelnHelper.Translate("FMO_MsgTextZuKurz_Title"), BueffelnHelper.Translate("FMO_MsgTextZuKurz_Text"));
                return;
            }

            //Create Mail
            Thema thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false);

            // In the body format, {0} is the newline and {1} is the question number. {2} is the
            // OrgId in parentheses, or empty. {3} is the question text converted from BBCode to
            // plain text, and {4} is the Thema name. Two trailing newlines separate this from the
            // user's text appended next.
            EmailMessage mail = new EmailMessage(null, null, null)
            {
                Recipients = new List<string>() { string.IsNullOrEmpty(thema.ServiceEmail) ? GetEmailAdresse() : thema.ServiceEmail },
                Subject = GetAppName() + " - App - Fehler bei einer Frage - " + thema.Bezeichnung,
                Message = string.Format(GetAnrede() + ",{0}{0}die Frage Nr. {1}{2}{0}{3}{0}aus der Prüfung '{4}' enthält einen Fehler." + Environment.NewLine + Environment.NewLine, Environment.NewLine, Frage.Nr, string.IsNullOrEmpty(Frage.OrgId) ? "" : "(" + Frage.OrgId + ")", BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToText(Frage.Fragentext), thema.Bezeichnung)
            };

            mail.Message += (text.Text);
            // Any failure while reading the version is swallowed and leaves an empty string, so
            // the trailer then ends in a bare "V".
            string versionString = "";
            try
            {
                versionString = BueffelnHelper.GetService<IAppVersionHandler>(true).GetVersionFromConfig();
            }
            catch
            {

            }
            // The trailer lists the device model, operating system, system version, hardware
            // version and idiom, followed by the database's last update. The last update comes
            // from a second GetThema call.
            mail.Message += string.Format("{0}{0}{1}, {2}, {3}, {4}, {5}{0}DB zuletzt aktualisiert am {6} V{7}",
                Environment.NewLine,
                DeviceInformationHandler.DeviceInformation.DeviceModel, DeviceInformationHandler.DeviceInformation.OperatingSystem, DeviceInformationHandler.DeviceInformation.SystemVersion, DeviceInformationHandler.DeviceInformation.HardwareVersion, Device.Idiom.ToString(),
                BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false).LastUpdate,
                versionString);

            // Without a mail account, a warning box appears and the overlay stays open, so the
            // typed text is kept.
            if (mailHandler.CanSendEmail)
            {
                // A screenshot is attached only when the switch exists, is checked, and the
                // handler still reports attachment support.
                if (sendAttachement != null && sendAttachement.Checked && mailHandler.CanSendEmailAttachments)
                {
                    // Only on Android is storage permission checked, asynchronously. On every
                    // other platform the flag is false. If permission is denied, a warning is
                    // shown and no mail is sent.
                    bool permissionNotGranted = Device.RuntimePlatform == "Android" && !await BueffelnHelper.GetService<IPermissionHandler>(true).CheckExternalStoragePermissionAsync();
                    if (permissionNotGranted)
                    {
                        ShowMessageBox(BueffelnHelper.Translate("Warnung"), BueffelnHelper.Translate("FMO_MsgZugriffsrechteScreenshot"));
                    }
                    else
                    {
                        // Capturing the screenshot from the current question web view and sending
                        // the mail both happen inside the callback handed to the hide event.
                        OverlayHelper.ThrowHideOverlayCalledEvent(() =>
                        {
                            //Screenshot and Mail should send
                            byte[] screenshot = BueffelnHelper.GetService<IScreenshotHandler>(true).TakeScreenshot(FrageViewConnector.GetCurrentWebView());

                            // A null or empty screenshot is not attached, and the mail is still
                            // sent without it.
                            if (screenshot != null && screenshot.Length > 0)
                            {
                                mail.Attachments.Add(new EmailAttachment()
                                {
                                    FileContent = screenshot,
                                    ContentType = "image/jpeg",
                                    FileName = string.Format("screenshot-{0}.jpg", DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss"))
                                });
                            }

                            mailHandler.SendEmail(mail);
                        });
                    }
                }
                else
                {
                    // Without a screenshot, the mail is handed to the handler first and the
                    // overlay is hidden afterwards.
                    mailHandler.SendEmail(mail);

                    OverlayHelper.ThrowHideOverlayCalledEvent(null);
                }
            }
            else
            {
                ShowMessageBox(BueffelnHelper.Translate("Warnung"), BueffelnHelper.Translate("FMO_MsgNoMailaccount"));
            }
        }
    }
}
