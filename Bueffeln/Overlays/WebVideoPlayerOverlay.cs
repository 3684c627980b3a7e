/*
 * Plays a stored video full-screen inside a HybridWebView by generating an HTML page that holds a
 * video element and a small JavaScript API, then drives that page from native controls. The caller
 * sets the static VideoToShow, and optionally LoopVideo, before constructing the overlay. A
 * background loop asks the page for its position every 250 ms, and the page answers through the
 * registered setVideoPosAction, which moves the seek circle and the blue progress bar. Dragging
 * the seek line pauses the video, calls skipPercent while moving and resumes playback on release,
 * while a tap on the video toggles the controls. Dispose stops the polling loop and releases the
 * forced landscape orientation.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Menu;
using Xamarin.Forms;


namespace Bueffeln.Overlays
{
    public class WebVideoPlayerOverlay : OverlayBase
    {
        /// <summary>
        /// Static input read by the constructor and by SetHtml, so it must be set before the
        /// overlay is created, and every instance reads whatever value is current at that moment.
        /// </summary>
        public static Video VideoToShow { get; set; }
        /// <summary>
        /// When true, the video tag gets the loop attribute in both the embedded and the file-based
        /// HTML variants.
        /// </summary>
        public static bool LoopVideo { get; set; } = false;

        private Datei videoDatei;
        private Bild vorschauBild;
        private HybridWebView hybridWebView;
        /// <summary>
        /// Playback time in seconds, kept as the string the page reports. It is passed back into
        /// SetHtml on resize so the rebuilt page skips to it, and "0" means no skip call is
        /// emitted.
        /// </summary>
        private string videoPos = "0";
        /// <summary>
        /// Last reported percent, nominally 0 to 100. VideoTapped and SetVideoPos treat values of
        /// 99 or more as the end of the video.
        /// </summary>
        private double videoPosPercent = 0;
        private Task posTask;
        /// <summary>
        /// Loop condition for posTask; Dispose sets it to false so the polling loop exits after its
        /// current delay.
        /// </summary>
        private bool posTaskRunning = true;
        private XamarinCanvasView playCircle;
        private XamarinCanvasView playLineBlueContainer;
        private XamarinCanvasView.RectangleElement playLineBlack;
        private BueffelnImage closeButton;
        private Grid controls;
        /// <summary>
        /// TranslationX of playCircle when the drag began; the handlers add e.TotalX to it.
        /// </summary>
        private double panStartPos;
        /// <summary>
        /// True while a drag is active, and SetVideoPos ignores position reports during that time
        /// so polling does not move the circle under the user's finger.
        /// </summary>
        private bool panStarted;
        private bool firstPlay = true;
        /// <summary>
        /// Horizontal margin of the control grid, which is also subtracted when the black track
        /// width is computed.
        /// </summary>
        private int gridMarginH = 25;
        /// <summary>
        /// Lets PlayCircle_Pan_PanUpdated process only every other Running event.
        /// </summary>
        private bool handleNextPanEvent = true;

        public WebVideoPlayerOverlay() : base()
        {
            // Returns early with no fields set. playLineBlueContainer stays null on this path.
            if (VideoToShow == null)
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Warning, BueffelnHelper.Translate("Video"), BueffelnHelper.Translate("MsgVideoNotFound"));
                return;
            }
            // Hides the menu header so the web view fills the whole overlay.
            GetMenuHeaderContent().ShowMenuHeader = false;
            // Ausrichtung auf Landscape zwingen
            BueffelnHelper.GetService<IOrientationHandler>().ForceLandscape();

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Black;

            Grid grid = new Grid();

            hybridWebView = new HybridWebView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The page's JavaScript calls these names through invokeCSCode: setVideoPosAction with
            // "time_percent", and videoTapped on a click.
            hybridWebView.RegisterAction("setVideoPosAction", (string data) => { SetVideoPos(data); });
            hybridWebView.RegisterAction("videoTapped", (string data) => { VideoTapped(); });

            // Both objects must be loaded before the first SizeChanged, because SetHtml reads
            // videoDatei and vorschauBild.
            videoDatei = BueffelnHelper.GetService<IDateiAccess>().GetDatei(VideoToShow.datei_id);
            vorschauBild = BueffelnHelper.GetService<IBildAccess>().GetVorschauBild(VideoToShow);
            grid.Children.Add(hybridWebView);

            // Starts visible, but the HideControls call at the end of the constructor hides it
            // together with the control bar.
            closeButton = new BueffelnImage()
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.CloseButton_black.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 50,
                WidthRequest = 50,
                Margin = 5,
                IsVisible = true
            };
            TapGestureRecognizer videoCloseTap = new TapGestureRecognizer();
            videoCloseTap.Tapped += CloseTap_Tapped;
            closeButton.GestureRecognizers.Add(videoCloseTap);
            grid.Children.Add(closeButton);

            controls = CreateControls();
            grid.Children.Add(controls);

            // No HTML is assigned here. The page is only built in VideoPlayerOverlay_SizeChanged,
            // once Width and Height are known, starting at position "0".
            Content = grid;
            SizeChanged += VideoPlayerOverlay_SizeChanged;

            // Every 250 ms the loop posts a GetVideoPos() call to the main thread, and it keeps
            // going until posTaskRunning becomes false.
            posTask = new Task(async () =>
            {
                while (posTaskRunning)
                {
                    await Task.Delay(250);
                    Device.BeginInvokeOnMainThread(() => { hybridWebView.InvokeJS("GetVideoPos()"); });
                }
            });
            posTask.Start();
            // Controls start hidden and appear when the video is tapped or playback passes 99%.
            HideControls();
        }

        /// <summary>
        /// Builds the bottom bar: one 50-high row, a 50-wide column for play/pause and a star
        /// column holding the seek line. The seek line stacks three canvas views in slideBox: the
        /// black track, the blue progress bar whose width follows playCircle.TranslationX, and the
        /// circle. The DrawingArea lambdas read grid.Width and grid.Height at draw time, so the
        /// shapes follow the layout.
        /// </summary>
        private Grid CreateControls()
        {
            int controlSize = 50;
            int lineMarginH = 20;
            Grid grid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(gridMarginH, 5)
            };
            grid.RowDefinitions.Add(new RowDefinition() { Height = controlSize });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = controlSize });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            XamarinCanvasView bgElement = new XamarinCanvasView();
            bgElement.CanvasElements.Add(new XamarinCanvasView.RectangleElement(bgElement)
            {
                BorderRadius = 12,
                DrawingArea = () => new Rectangle(0, 0, grid.Width, grid.Height),
                CanvasDrawMode = XamarinCanvasView.CanvasDrawMode.Fill,
                FillColor = BueffelnHelper.GetStyle().DefaultBackgroundColor
            });
            // The rounded background spans both columns: row 0, column 0, one row, two columns.
            grid.AddChild(bgElement, 0, 0, 1, 2);

            SeparatorLine sep = new SeparatorLine(true)
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            grid.Children.Add(sep, 0, 0);

            BueffelnImage playPauseButton = new BueffelnImage()
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.play_pause.png"),
                HeightRequest = controlSize,
                WidthRequest = controlSize
            };
            TapGestureRecognizer playPauseTap = new TapGestureRecognizer();
            playPauseTap.Tapped += playPauseTap_Tapped;
            playPauseButton.GestureRecognizers.Add(playPauseTap);
            grid.Children.Add(playPauseButton, 0, 0);

            Grid slideBox = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                Margin = new Thickness(0, 0, 12, 0)
            };

            XamarinCanvasView playLine = new XamarinCanvasView();
            // Track width is the grid width minus gridMarginH, controlSize and lineMarginH, so a
            // 600-wide grid gives 600-25-50-20 = 505. That width minus 20, the circle's diameter,
            // is the travel range used in all position math.
            playLineBlack = new XamarinCanvasView.RectangleElement(playLine)
            {
                BorderRadius = 3,
                DrawingArea = () => new Rectangle(lineMarginH, (grid.Height / 2) - 3, grid.Width - gridMarginH - controlSize - lineMarginH, 6),
                CanvasDrawMode = XamarinCanvasView.CanvasDrawMode.Fill,
                FillColor = Color.Black
            };
            playLine.CanvasElements.Add(playLineBlack);
            slideBox.Children.Add(playLine);

            playCircle = new XamarinCanvasView();
            playLineBlueContainer = new XamarinCanvasView();
            playLineBlueContainer.CanvasElements.Add(new XamarinCanvasView.RectangleElement(playLineBlueContainer)
            {
                BorderRadius = 3f,
                DrawingArea = () => new Rectangle(lineMarginH, (grid.Height / 2) - 3, Math.Max(5,playCircle.TranslationX + 5), 6),
                CanvasDrawMode = XamarinCanvasView.CanvasDrawMode.Fill,
                FillColor = BueffelnHelper.GetStyle().Blue
            });

            slideBox.Children.Add(playLineBlueContainer);

            // A 20×20 circle drawn at lineMarginH and centered vertically. It is moved only
            // through TranslationX, which ranges from 0 to the track width minus 20.
            playCircle.CanvasElements.Add(new XamarinCanvasView.CircleElement(playCircle)
            {
                StrokeThickness = 3,
                DrawingArea = () => new Rectangle(lineMarginH, (grid.Height / 2) - 10, 20, 20),
                CanvasDrawMode = XamarinCanvasView.CanvasDrawMode.FillAndStroke,
                StrokeColor = Color.Black,
                FillColor = Color.White
            });

            // On UWP and WPF the pan recognizer goes on the whole slideBox (grid_Pan_PanUpdated);
            // on other platforms it goes on the circle (PlayCircle_Pan_PanUpdated). Exactly one of
            // the two is attached.
            if (Device.RuntimePlatform != "UWP" && Device.RuntimePlatform != "WPF")
            {
                PanGestureRecognizer playCirclePan = new PanGestureRecognizer();
                playCirclePan.PanUpdated += PlayCircle_Pan_PanUpdated;
                playCircle.GestureRecognizers.Add(playCirclePan);
            }
            slideBox.Children.Add(playCircle);

            if (Device.RuntimePlatform == "UWP" || Device.RuntimePlatform == "WPF")
            {
                PanGestureRecognizer gridPan = new PanGestureRecognizer();
                gridPan.PanUpdated += grid_Pan_PanUpdated;
                slideBox.GestureRecognizers.Add(gridPan);
            }

            grid.Children.Add(slideBox, 1, 0);

            return grid;
        }

        /// <summary>
        /// Started records the circle offset and pauses the video. Running sets the offset to start
        /// plus TotalX, clamps it to [0, track−20], redraws the blue bar and seeks to the integer
        /// percent. Any other status, including Completed and Canceled, resumes playback.
        /// </summary>
        private void grid_Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    panStartPos = playCircle.TranslationX;
                    hybridWebView.InvokeJS("pause();");
                    panStarted = true;
                    break;
                case GestureStatus.Running:
                    double newPos = panStartPos + e.TotalX;
                    double maxpos = playLineBlack.DrawingArea().Width - 20;
                    if (newPos > maxpos) { newPos = maxpos; }
                    if (newPos < 0) { newPos = 0; }
                    Device.BeginInvokeOnMainThread(() => {
                        playCircle.TranslationX = newPos;
                        playLineBlueContainer.ThrowRedrawEvent();
                    });
                    // With a track width of 505 the range is 485, so newPos 242.5 gives (int)50.0
                    // = 50 and skipPercent(50) jumps to half the duration. Because the value is
                    // truncated, 100 is reached only when newPos equals maxpos.
                    int newPosPercent = (int)(newPos / (playLineBlack.DrawingArea().Width - 20) * 100);
                    hybridWebView.InvokeJS("skipPercent(" + newPosPercent + ");");
                    break;
                // Completed and Canceled both land here, so playback resumes even when a drag is
                // cancelled.
                default:
                    hybridWebView.InvokeJS("play();");
                    panStarted = false;
                    break;
            }
        }

        /// <summary>
        /// Same flow as grid_Pan_PanUpdated, but the base that TotalX is added to depends on the
        /// platform, and Running events are thinned out.
        /// </summary>
        private void PlayCircle_Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    panStartPos = playCircle.TranslationX;
                    hybridWebView.InvokeJS("pause();");
                    panStarted = true;
                    handleNextPanEvent = true;
                    break;
                case GestureStatus.Running:
                    // Every second Running event is dropped: after a handled event the flag is
                    // false, and the next event only sets it back to true.
                    if (!handleNextPanEvent)
                    {
                        handleNextPanEvent = true;
                        return;
                    }
                    handleNextPanEvent = false;
                    // Outside iOS, TotalX is added to the circle's current offset, which has
                    // already moved during the drag; on iOS it is added to the offset at drag
                    // start.
                    double newPos = playCircle.TranslationX + e.TotalX;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        newPos = panStartPos + e.TotalX;
                    }
                    double maxpos = playLineBlack.DrawingArea().Width - 20;
                    if (newPos > maxpos) { newPos = maxpos; }
                    if (newPos < 0) { newPos = 0; }
                    Device.BeginInvokeOnMainThread(() => {
                        playCircle.TranslationX = newPos;
                        playLineBlueContainer.ThrowRedrawEvent();
                    });
                    int newPosPercent = (int)(newPos / (playLineBlack.DrawingArea().Width - 20) * 100);
                    hybridWebView.InvokeJS("skipPercent(" + newPosPercent + ");");
                    break;
                default:
                    hybridWebView.InvokeJS("play();");
                    // Resets the start so the next gesture begins from the final position.
                    panStartPos = playCircle.TranslationX;
                    panStarted = false;
                    break;
            }
        }

        /// <summary>
        /// closeButton visibility stands in for whether the controls are shown. When they are shown
        /// and the video is below 99%, playback resumes and the controls hide. In every other case
        /// the controls are shown and playback is left as it is.
        /// </summary>
        private void VideoTapped()
        {
            if (closeButton.IsVisible && videoPosPercent < 99)
            {
                hybridWebView.InvokeJS("play();");
                HideControls();
            }
            else
            {
                ShowControls();
            }
        }

        /// <summary>
        /// The change is posted to the main thread because callers include web view action
        /// callbacks.
        /// </summary>
        private void ShowControls()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                closeButton.IsVisible = true;
                controls.IsVisible = true;
            });
        }

        private void HideControls()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                closeButton.IsVisible = false;
                controls.IsVisible = false;
            });
        }

        /// <summary>
        /// play_pause toggles playback in the page, and clearing panStarted lets position reports
        /// move the slider again.
        /// </summary>
        private void playPauseTap_Tapped(object sender, EventArgs e)
        {
            panStarted = false;
            hybridWebView.InvokeJS("play_pause();");
        }

        /// <summary>
        /// Leaves the overlay through the menu's back-button event rather than disposing it here.
        /// </summary>
        private void CloseTap_Tapped(object sender, EventArgs e)
        {
            MenuHelper.ThrowBackButtonCalledEvent();
        }

        /// <summary>
        /// Marks the blue bar canvas as disposed if it exists, stops the polling loop and frees the
        /// orientation forced in the constructor.
        /// </summary>
        public override void Dispose()
        {
            if (playLineBlueContainer != null)
            {
                playLineBlueContainer.IsDisposed = true;
            }
            this.posTaskRunning = false;
            BueffelnHelper.GetService<IOrientationHandler>().Free();
            base.Dispose();
        }

        /// <summary>
        /// Rebuilds the whole page on every size change and resumes from the last reported
        /// videoPos. On UWP desktop in portrait, the control bar gets an extra 50 units of bottom
        /// margin.
        /// </summary>
        private void VideoPlayerOverlay_SizeChanged(object sender, EventArgs e)
        {
            SetHtml(this.videoPos);
            if (Device.RuntimePlatform == "UWP" && Device.Idiom == TargetIdiom.Desktop)
            {
                if (Width > Height)
                {
                    controls.Margin = new Thickness(this.gridMarginH, 5);
                }
                else
                {
                    controls.Margin = new Thickness(this.gridMarginH, 5, this.gridMarginH, 50);
                }
            }
        }

        /// <summary>
        /// Handles the "seconds_percent" string from GetVideoPos, for example "12.5_25". Nothing
        /// happens during a drag, or when the data is empty or has no "_".
        /// </summary>
        private void SetVideoPos(string data)
        {
            if (panStarted) { return; }
            if (!string.IsNullOrEmpty(data))
            {
                if (data.Contains("_"))
                {
                    string[] values = data.Split('_');
                    this.videoPos = values[0];
                    string percent = values[1];

                    // video.duration is NaN before the metadata loads, which makes the percent
                    // NaN; it is treated as 0.
                    if (percent == "NaN")
                    {
                        percent = "0";
                    }

                    // Commas are replaced so that decimals written in a comma culture still parse
                    // under the invariant culture.
                    percent = percent.Replace(',', '.');
                    if (Double.TryParse(percent, NumberStyles.Any, CultureInfo.InvariantCulture, out double xPercentDouble))
                    {
                        this.videoPosPercent = xPercentDouble;
                        // With a range of 485, 25% gives xPos = 121.25.
                        double xPos = (playLineBlack.DrawingArea().Width - 20) * xPercentDouble / 100;
                        // Forward moves animate over 250 ms, matching the poll interval. Because
                        // the blue bar reads TranslationX when it draws, it is redrawn 25 times at
                        // 10 ms intervals to follow the animation. Backward moves, such as a seek
                        // back or a loop restart, jump at once.
                        if (xPos > playCircle.TranslationX)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await playCircle.TranslateTo(xPos, 0, 250);
                            });
                            Task.Run(async () =>
                            {
                                for (int i = 0; i < 25; i++)
                                {
                                    Device.BeginInvokeOnMainThread(() => { this.playLineBlueContainer.ThrowRedrawEvent(); });
                                    await Task.Delay(10);
                                }
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                playCircle.TranslationX = xPos;
                                playLineBlueContainer.ThrowRedrawEvent();
                            });
                        }

                        // Near the end the controls appear so the user can close or replay the
                        // video.
                        if (videoPosPercent > 99) { ShowControls(); }
                        // On the first parsed report, play() is sent once more if the position is
                        // exactly 0. firstPlay is cleared after any parsed report.
                        if (firstPlay && videoPosPercent == 0) { hybridWebView.InvokeJS("play();"); }
                        firstPlay = false;
                    }

                }
            }
        }

        /// <summary>
        /// Builds the full page: a wrapper div that differs by platform, the video tag, the
        /// JavaScript API, an onload handler that skips to startPos and plays after 250 ms, and a
        /// click handler. Assigning Html replaces the whole page.
        /// </summary>
        private void SetHtml(string startPos)
        {
            double height = Height;
            double width = Width;

            // On Android with embedded playback, the video is scaled to fit while keeping its
            // aspect ratio. For an 800×400 overlay (ratio 0.5) and a 1280×720 video (0.5625 >
            // 0.5), height is the limit, so the factor is 400/720 ≈ 0.556 and the size ≈ 711×400.
            if (Device.RuntimePlatform == "Android" && DeviceInformationHandler.DeviceInformation.CanPlayEmbeddedHtmlVideo)
            {
                double factor = 1.0;
                double screenRatio = (this.Height / this.Width);
                if (((double)VideoToShow.Height / (double)VideoToShow.Width) > screenRatio)
                {
                    factor = (this.Height / VideoToShow.Height);
                }
                else
                {
                    factor = (this.Width / VideoToShow.Width);
                }
                height = VideoToShow.Height * factor;
                width = VideoToShow.Width * factor;
            }

            string vidHtml = "";
            if (Device.RuntimePlatform == "UWP")
            {
                vidHtml = "<div style=\"height:100%;min-height:100%;width:100%;min-width:100%;text-align:center\">";
            }
            else if (Device.RuntimePlatform == "Android")
            {
                vidHtml = "<div style=\"padding:0;margin:0;text-align:center;position:relative;top:0px;\">";
            }
            else
            {
                vidHtml = "<div style=\"padding:0;margin:0;text-align:center;position:relative;top:50%;transform:perspective(1px) translateY(-50%);-webkit-transform:perspective(1px) translateY(-50%);-ms-transform:perspective(1px) translateY(-50%);\">";
            }

            if (DeviceInformationHandler.DeviceInformation.CanPlayEmbeddedHtmlVideo)
            {
                vidHtml += "<video class='video' " + (LoopVideo ? "loop " : "") + "width='" + width + "' height='" + height + "' webkit-playsinline='webkit-playsinline' playsinline poster='data:" + vorschauBild.ContentType + ";base64," + Convert.ToBase64String(vorschauBild.Daten) + "' ><source type='" + videoDatei.ContentType + "' src='data:" + videoDatei.ContentType + ";base64," + Convert.ToBase64String(videoDatei.Daten) + "' /></video>";
            }
            else
            {
                string videoPath = BueffelnHelper.GetService<IFileHandler>().WriteFileToCache(videoDatei.obj_id + ".mp4", videoDatei.Daten, false);
                string vorschauPath = BueffelnHelper.GetService<IFileHandler>().WriteFileToCache(vorschauBild.obj_id + ".jpg", vorschauBild.Daten, false);
                vidHtml += "<video class='video' " + (LoopVideo ? "loop " : "") + "width ='" + width + "' height='" + height + "' poster='file://" + vorschauPath + "' ><source type='" + videoDatei.ContentType + "' src='file://" + videoPath + "' /></video>";
            }

            vidHtml += "</div>";

            string videoHtml = "<html><head>";
            videoHtml += "<meta name='viewport' content='width=device-width, initial-scale=1.0, user-scalable=no'>";
            // The click binding near the end uses $('video'), so the packages loaded here must
            // provide that function.
            videoHtml += "<script type='text/javascript'>" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadJavascriptPackagesFromConfig() + "</script>";
            // Every function acts on the first video element. invokeCSCode swallows errors thrown
            // by invokeCSharpAction, and GetVideoPos sends "currentTime_percent".
            videoHtml += "<script type='text/javascript'>\r\n" +
                                "function invokeCSCode(context, data) { try { invokeCSharpAction(context, data); } catch (err) { } }\r\n\r\n" +
                                "function GetVideoPos() {\r\n" +
                                "   var video = document.getElementsByTagName('video')[0];\r\n" +
                                "    invokeCSCode('setVideoPosAction',video.currentTime + '_' + (video.currentTime * 100 / video.duration));\r\n" +
                                "}\r\n\r\n" +
                                "function play() {\r\n" +
                                "   var video = document.getElementsByTagName('video')[0];\r\n" +
                                "   if (video.paused) {\r\n" +
                                "      video.play();\r\n" +
                                "   }\r\n" +
                                "}\r\n\r\n" +
                                "function pause() {\r\n" +
                                "   var video = document.getElementsByTagName('video')[0];\r\n" +
                                "   if (video.paused == false) {\r\n" +
                                "      video.pause();\r\n" +
                                "   }\r\n" +
                                "}\r\n\r\n" +
                                "function play_pause() {\r\n" +
                                "   var video = document.getElementsByTagName('video')[0];\r\n" +
                                "   if (video.paused) {\r\n" +
                                "      video.play();\r\n" +
                                "   } else {\r\n" +
                                "      video.pause();\r\n" +
                                "   }\r\n" +
                                "}\r\n\r\n" +
                                "function restart() {\r\n" +
                                "   var video = document.getElementsByTagName('video')[0];\r\n" +
                                "    video.currentTime = 0;\r\n" +
                                "}\r\n\r\n" +
                                "function skip(value) {\r\n" +
                                "   var video = document.getElementsByTagName('video')[0];\r\n" +
                                "   video.currentTime = value;\r\n" +
                                "}    \r\n\r\n" +
                                "function skipPercent(value) {\r\n" +
                                "   var video = document.getElementsByTagName('video')[0];\r\n" +
                                "   video.currentTime = video.duration * value / 100;\r\n" +
                                "}    \r\n" +
                            "</script>";
            // 250 ms after load the page skips to startPos seconds, unless startPos is "0", and
            // then plays. startPos is inserted into the script as it stands.
            videoHtml += "</head><body style='background-color: black;padding:0;margin:0;' width='100%' onload='setTimeout(function(){ " + (startPos != "0" ? "skip(" + startPos + ");" : "") +"play(); }, 250);'>";
            videoHtml += vidHtml;
            videoHtml += "<script type='text/javascript'>\r\n" +
                        "$('video').click(function() {\r\n" +
                          "invokeCSCode('videoTapped','');\r\n" +
                        "});\r\n" +
                            "</script>";
            videoHtml += " </body></html>";

            hybridWebView.Html = videoHtml;
        }

        /// <summary>
        /// Disposes the overlay and then asks OverlayHelper to hide it.
        /// </summary>
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            Dispose();
            OverlayHelper.ThrowHideOverlayCalledEvent(null, null);
        }
    }
}
