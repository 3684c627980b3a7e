/*
 * Builds the slide-in side menu and lets the user close it. The constructor creates the
 * MenuViewModel and makes it the binding context. It then builds the whole visual tree through
 * SetContent and hooks OnMenuOpeningAction so that each opening refreshes the items for
 * App.MainPageModel.ViewKey. SetContent uses a two-column grid. The left column holds the header
 * image (and optional logo), then the item list bound to ViewModel.MenuItems, then a fixed
 * impressum entry. The right column is a tap area that hides the menu. Item taps run
 * ViewModel.OpenItemCommand with the tapped item's ViewKey, and a leftward pan past 100 units also
 * hides the menu.
 */
using System;
using Xamarin.Forms;
using Bueffeln.Dtos.Gui;
using Bueffeln.Views;

namespace Bueffeln.Menu
{
	public class MenuView : ViewBase
	{
		protected Image HeaderImage;
		protected Image IconImage;
		protected Grid mainLayout;
		protected MenuViewModel ViewModel;
		/// <summary>
		/// Parameterless handlers combined with +=; the constructor adds one that reloads the menu
		/// items for the current view key.
		/// </summary>
		public MenuOpeningAction OnMenuOpeningAction;
		protected StackLayout listStackLayout;
		/// <summary>
		/// Last leftward pan offset, truncated to int; compared against -100 when the pan
		/// completes.
		/// </summary>
		protected int swipePos;

		/// <summary>
		/// ViewModel must be assigned before SetContent runs, because SetContent reads ViewModel,
		/// its items and its commands. SetContent is virtual, so an override runs before any
		/// derived constructor body.
		/// </summary>
		public MenuView():base()
		{
			ViewModel = new MenuViewModel();
			BindingContext = ViewModel;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			SetContent();
			OnMenuOpeningAction += () => ViewModel.UpdateMenuItems(App.MainPageModel.ViewKey);
		}

		/// <summary>
		/// Describes a close-style header with the translated "Menu" title and header colours, but
		/// ShowMenuHeader false keeps it hidden.
		/// </summary>
		protected override MenuHeaderContent LoadMenuHeaderContent()
		{
			return new MenuHeaderContent
			{
				HeaderText = BueffelnHelper.Translate("Menu"),
				MenuType = MenuType.Close,
				HeaderBackgroundColor = BueffelnHelper.GetStyle().HeaderColor,
				MenuButtonBackgroundColor = BueffelnHelper.GetStyle().HeaderColor,
				ShowMenuHeader = false
			};
		}

		protected virtual void SetContent()
		{
			// Columns split the width two-thirds to one-third. After the fixed 60-unit bottom row,
			// the star rows share the rest 3:7, e.g. a height of 760 leaves 700, giving rows of
			// 210 and 490.
			mainLayout = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength(66.66666, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = new GridLength(33.33333, GridUnitType.Star),
					}
				},
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = new GridLength(3, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = new GridLength(7, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = 60
					}
				},
				RowSpacing = 0
			};

			// Only row 0 is filled: Children.Add without a position places the list in row 0,
			// column 0.
			var topMenuList = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = GridLength.Star
					}
				},
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = GridLength.Auto
					},
					new RowDefinition
					{
						Height = GridLength.Auto
					},
					new RowDefinition
					{
						Height = GridLength.Auto
					}
				},
				VerticalOptions=LayoutOptions.Start,
				HorizontalOptions=LayoutOptions.Center,
				RowSpacing = 0,
				ColumnSpacing = 0,
				BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor

			};

			listStackLayout = new StackLayout
			{
				Spacing = 0,
				BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor
			};
			ViewModel.LoadMenuItems(); 
			// Each generated cell gets one menu item as its binding context. Colours come from the
			// integer IsSelected, and the two icon opacities from the bool IsSelectedBool, one
			// negated, so exactly one icon shows.
			var itemTemplate = new DataTemplate(() =>
			{
				var cell = new MenuItemCell();
				cell.RowDefinitions.Add(new RowDefinition
				{
					Height = 40
				});

				cell.SetBinding(MenuItemCell.TextProperty, "Name");
				cell.SetBinding(MenuItemCell.ViewKeyProperty, "ViewKey");
				cell.SetBinding(MenuItemCell.TextColorProperty, new Binding("IsSelected", mode: BindingMode.OneWay,converter:new MenuItemTextColorConverter()));
				cell.SetBinding(MenuItemCell.BackgroundColorProperty, new Binding("IsSelected", mode: BindingMode.OneWay, converter: new MenuItemBackgroundColorConverter()));
				cell.SetBinding(MenuItemCell.SelectedIconOpacityProperty, new Binding("IsSelectedBool", mode: BindingMode.OneWay, converter: new Converter.BoolToOpacityConverter()));
				cell.SetBinding(MenuItemCell.UnselectedIconOpacityProperty, new Binding("IsSelectedBool", mode: BindingMode.OneWay, converter: new Converter.NegateBoolToOpacityConverter()));
				cell.SetBinding(MenuItemCell.SelectedIconProperty, "SelectedIcon");
				cell.SetBinding(MenuItemCell.UnselectedIconProperty, "UnselectedIcon");
				cell.SetBinding(MenuItemCell.MarginProperty, "Margin");
				var tapGestureRecognizer = new TapGestureRecognizer();
				// The command needs an explicit source because the cell's own context is the item,
				// not the view model; the parameter stays bound to the item's ViewKey.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenItemCommand",source:this.ViewModel));
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("ViewKey"));
				cell.GestureRecognizers.Add(tapGestureRecognizer);

				return cell;
			});
			// BindableLayout creates one cell per item inside the StackLayout, without
			// virtualization.
			BindableLayout.SetItemsSource(listStackLayout, ViewModel.MenuItems);
			BindableLayout.SetItemTemplate(listStackLayout, itemTemplate);
			topMenuList.Children.Add(listStackLayout);


			HeaderImage = new Image { Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("MenuBackground.jpg"), Aspect = Aspect.AspectFill };
			AbsoluteLayout.SetLayoutFlags(HeaderImage, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

			IconImage = new Image
			{
				Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Bueffeln_Logo_gross.png"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};

			var headerBox = new Grid
			{
				BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor
			};

			// The background box spans rows 0 and 1 and is added first, so the header image and
			// logo added later are drawn on top of it.
			mainLayout.Children.Add(headerBox, 0, 0);
			Grid.SetRowSpan(headerBox, 2);
			mainLayout.Children.Add(HeaderImage, 0, 0);
			if (BueffelnHelper.Config().ShowBueffelnIconInThemenview())
			{
				mainLayout.Children.Add(IconImage, 0, 0);
			}
			mainLayout.Children.Add(topMenuList, 0, 1);

			var bottomMenuList = new Grid
			{
				BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor
			};
			// Built like the template cells, but bound to the fixed ViewModel.ImpressumItem and
			// without the Margin binding.
			var impressum = new MenuItemCell
			{
				BindingContext = ViewModel.ImpressumItem,
			};
			impressum.RowDefinitions.Add(new RowDefinition
			{
				Height = 40
			});
			impressum.SetBinding(MenuItemCell.TextProperty, "Name");
			impressum.SetBinding(MenuItemCell.ViewKeyProperty, "ViewKey");
			impressum.SetBinding(MenuItemCell.TextColorProperty, new Binding("IsSelected", mode: BindingMode.OneWay, converter: new MenuItemTextColorConverter()));
			impressum.SetBinding(MenuItemCell.BackgroundColorProperty, new Binding("IsSelected", mode: BindingMode.OneWay, converter: new MenuItemBackgroundColorConverter()));
			impressum.SetBinding(MenuItemCell.SelectedIconOpacityProperty, new Binding("IsSelectedBool", mode: BindingMode.OneWay, converter: new Converter.BoolToOpacityConverter()));
			impressum.SetBinding(MenuItemCell.UnselectedIconOpacityProperty, new Binding("IsSelectedBool", mode: BindingMode.OneWay, converter: new Converter.NegateBoolToOpacityConverter()));
			impressum.SetBinding(MenuItemCell.SelectedIconProperty, "SelectedIcon");
			impressum.SetBinding(MenuItemCell.UnselectedIconProperty, "UnselectedIcon");
			var bottomTapGestureRecognizer = new TapGestureRecognizer();
			bottomTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenItemCommand", source: this.ViewModel));
			bottomTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("ViewKey"));
			impressum.GestureRecognizers.Add(bottomTapGestureRecognizer);
			bottomMenuList.Children.Add(impressum);

			mainLayout.Children.Add(bottomMenuList, 0, 2);

			// Covers column 1 in rows 0 and 1 only; the bottom row's right side is not tappable.
			var closePane = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			TapGestureRecognizer taptogestureRecognizer = new TapGestureRecognizer();
			taptogestureRecognizer.Tapped += (s, e) => MenuHelper.HideMenuCalled?.Invoke();
			closePane.GestureRecognizers.Add(taptogestureRecognizer);
			mainLayout.Children.Add(closePane,1,0);
			Grid.SetRowSpan(closePane,2);

			var panGestureRecognizer = new PanGestureRecognizer();
			// While running, only leftward movement moves the view and updates swipePos. On
			// completion the view always animates back to 0. Dragging to -140 hides the menu
			// first, while ending at -60 only snaps back.
			panGestureRecognizer.PanUpdated += (s, e) =>
			{
				
				if (e.StatusType == GestureStatus.Running)
				{
					if (e.TotalX < 0)
					{
						this.TranslateTo(e.TotalX, 0, 150);
						swipePos = (int)e.TotalX;
					}
				}

				if (e.StatusType == GestureStatus.Completed)
				{
					if (swipePos < -100)
					{
						MenuHelper.HideMenuCalled?.Invoke();
					}
					this.TranslateTo(0, 0, 150);
				}
			};
			GestureRecognizers.Add(panGestureRecognizer);

			// Assigned last, once the grid holds every child.
			this.Content = mainLayout;
		}
	}
}
