/*
 * Builds the learning page through overridable hooks called in a fixed order. The constructor
 * calls SetContent, which sets the binding context and header and picks a background image. It
 * also subscribes to scroll messages from KapitelListViewModel. It then builds a two-row grid: the
 * lernometer in row 0, and in row 1 a rounded background under a grid of optional header and hint
 * views, a view switched by "Model.ViewKey", and an optional footer. That grid sits in a scroll
 * view. If GetStaticFooterView returns a view, it is pinned below the scroll view. OnSizeChanged
 * later sets row 0 to the background image height.
 */
using System;

using Xamarin.Forms;
using Bueffeln.ViewModel;
using Bueffeln.Connectoren;
using Bueffeln.Controls;


namespace Bueffeln.Views
{
	public class LernenView : ViewBase
	{
		/// <summary>
		/// Kept as a field so OnSizeChanged can reach its first row.
		/// </summary>
		Grid mainGrid;
		/// <summary>
		/// Created by the field initializer, so it already exists when SetContent and the scroll
		/// handlers use it.
		/// </summary>
		ScrollView scrollView = new ScrollView();

		public LernenView()
		{
			// SetContent and its hooks are virtual and run from this constructor, so derived
			// overrides run before derived constructor bodies.
			SetContent();
		}

		protected virtual void SetContent()
		{
			InitBindingContext();
			SetHeaderContent();

			//set Background-Image
			if (BueffelnHelper.GetService<IConfigurationHandler>().IsContainerApp())
				this.SetBackgroundImageSource(BueffelnHelper.GetService<IThemaAccess>().LoadThemaBanner1(BueffelnHelper.GetService<IThemaAccess>().GetThema().obj_id));
			else
				this.SetBackgroundImageSource(BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("LernometerBackground.jpg"));

			//here I Subscribe to the Messages to occur from the list-Rows
			MessagingCenter.Subscribe<KapitelListViewModel>(this, "invokeScroll", (sender) =>
			{
				// Any KapitelListViewModel sending "invokeScroll" moves this page's scroll view
				// down; the subscription is tied to this page instance.
				ScrollViewToPosition();
			});
			//here I Subscribe to the Messages to occur from the list-Rows
			MessagingCenter.Subscribe<KapitelListViewModel>(this, "invokeBackScroll", (Sender) =>
   		{
				// The matching "invokeBackScroll" message scrolls back up.
				BackScrollViewToPosition();
			});

			mainGrid = new Grid
			{
	
				RowSpacing = 0,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand,

				RowDefinitions =
				{
                    new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },

				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },

				}
			};



			// Both static values are set before the "LernOMeterView" selector below is created.
			LernOMeterViewConnector.SubText = string.Format("{0} {1}", BueffelnHelper.GetService<IFrageAccess>().GetAnzahlFragen(), BueffelnHelper.Translate("Fragen"));
			LernOMeterViewConnector.Score = BueffelnHelper.GetService<IScoreHandler>().CalculateScore();


			var lernometer = new ContentViewSelector(false)
			{
				Key = "LernOMeterView",
				VerticalOptions = LayoutOptions.End,
			};

			mainGrid.Children.Add(lernometer, 0, 0);

			// the hintergrund-Wrapper for the List and the Buttons

			var wrapperGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },

				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
				}
			};

			// Holds the next free row. The grid starts with one auto row reserved for the
			// always-present view selector, and each optional view adds its own row. For example,
			// with only a hint view, the grid has two rows: hint in row 0 and selector in row 1.
			int rowCount = 0;

			var headerView = GetHeaderView();
			if (headerView != null)
			{
				wrapperGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				wrapperGrid.Children.Add(headerView, 0, rowCount);
				rowCount++;
			}

			var hinweisView = GetHinweisView();
			if (hinweisView != null)
			{
				wrapperGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				wrapperGrid.Children.Add(hinweisView, 0, rowCount);
				rowCount++;
			}

			var viewSelector = new ContentViewSelector(false);
			// The key is bound to Model.ViewKey, so the middle content changes whenever the view
			// model changes that key.
			viewSelector.SetBinding(ContentViewSelector.KeyProperty, new Binding("Model.ViewKey"));
			wrapperGrid.Children.Add(viewSelector, 0, rowCount);
			rowCount++;

			var footerView = GetFooterView();
			if (footerView != null)
			{
				wrapperGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				wrapperGrid.Children.Add(footerView, 0, rowCount);
				rowCount++;
			}
       

			//background for the 10px gap at the bottom of the lernometer
			var boxView = new BoxView
			{
				BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
				CornerRadius = new CornerRadius(10, 10, 0, 0),
				Margin = new Thickness(0, -10, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// The BoxView is added first, so it lies beneath wrapperGrid. Its -10 top margin pulls
			// its rounded top corners 10 units up behind the lernometer's bottom.
			mainGrid.Children.Add(boxView, 0, 1);
			mainGrid.Children.Add(wrapperGrid, 0, 1);

			scrollView.Content = mainGrid;

			//the static footer at the bottom, below the scrollview
			var staticFooterView = GetStaticFooterView();
			// With a static footer the scroll view takes the star row and the footer the auto row
			// below it, so the footer stays visible while content scrolls.
			if (staticFooterView != null)
			{
				var secondMainGrid = new Grid
				{
					RowSpacing = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = GridLength.Auto },
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
					}
				};

				secondMainGrid.Children.Add(scrollView, 0, 0);
				secondMainGrid.Children.Add(staticFooterView, 0, 1);

				Content = secondMainGrid;
			}
			else
			{
				Content = scrollView;
			}
		}

		protected virtual void InitBindingContext()
		{
			// The view model receives this page.
			BindingContext = new LernenViewModel(this);
		}

		protected virtual View GetHeaderView()
		{
			return null;
		}
		protected virtual View GetFooterView()
		{
			return null;
		}

		protected virtual View GetStaticFooterView()
		{
			return null;
		}

		#region ScrollView Methods
		/// <summary>
		/// Scrolls 150 units below the current position with animation, e.g. from ScrollY 300 to
		/// 450; the returned task is not awaited.
		/// </summary>
		void ScrollViewToPosition()
		{
			scrollView.ScrollToAsync(0, scrollView.ScrollY + 150, true);
		}

		void BackScrollViewToPosition()
		{
			//Go back only if the whole thing is not scrolled to the top.
			if (scrollView.ScrollY >= 150)
			{
				// ScrollY 400 goes to 250; below 150, for example 100, the else branch goes to 0
				// instead of a negative offset.
				scrollView.ScrollToAsync(0, scrollView.ScrollY - 150, true);
			}
			else
			{
				scrollView.ScrollToAsync(0,0 , true);

			}
		}
		#endregion

		/// <summary>
		/// Shows a tappable hint only when GetFragenLimit returns a non-empty string. The text is
		/// formatted with the total question count, and a tap runs HinweisTappedCommand. Returning
		/// null makes SetContent skip the row.
		/// </summary>
		protected virtual View GetHinweisView()
		{
			//new hintbox
			if (!String.IsNullOrEmpty(BueffelnHelper.GetService<IFrageHandler>().GetFragenLimit()))
			{
				var fragencount = BueffelnHelper.GetService<IQueryAccess>().GetAllFragenCount();
				var hinweisText = string.Format(BueffelnHelper.GetService<ILanguageHandler>().Translate("LernenView_Hinweistext"), fragencount);

				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("HinweisTappedCommand"));
				var label = new Label
				{
					Text = hinweisText,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					FontSize = Fonts.SmallFontSize,
					Margin = new Thickness(5, 10, 5, 0),
				};
				label.GestureRecognizers.Add(tapGestureRecognizer);

				return label;
			}

			return null;
		}


		protected override void OnSizeChanged(object sender, EventArgs e)
		{
            // Posted to the main thread, so the row update runs after this handler returns.
            Device.BeginInvokeOnMainThread(() => 
            {
    			var imageHeight = BackgroundImageView == null 
                    ? 0 
                    : BackgroundImageView.GetBackgroundImageHeight(true);

    			// The double converts to an absolute GridLength, replacing the Auto height; with
    			// no BackgroundImageView the row height is 0.
    			mainGrid.RowDefinitions[0].Height = imageHeight;
            });
		}

		protected virtual void SetHeaderContent()
		{
			// By default the header is made transparent; derived pages can override this.
			SetHeaderTransparent();
		}
	}
}
