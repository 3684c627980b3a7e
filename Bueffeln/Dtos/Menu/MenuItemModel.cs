/*
 * Backs one menu entry. Every property except AlternativeAction passes its new value and backing
 * field to the base class's RaisePropertyChanged helper. IsSelected is an int, and setting it also
 * updates IsSelectedBool, which outside code can only read.
 */
using Bueffeln.Dtos.Enums;
using System;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Menu
{
    public class MenuItemModel : DtoBase
	{
		private string name;
		private ImageSource selectedIcon;
		private ImageSource unselectedIcon;
		private string viewKey;
		private int isSelected;
		private bool isSelectedBool;
		private MenuItemType menuItemType;
        private Thickness margin = new Thickness(0);

		public string Name
		{
			get { return name; }
			set { RaisePropertyChanged(value, ref name); }
		}

		public ImageSource SelectedIcon 
		{ 
			get { return selectedIcon; } 
			set { RaisePropertyChanged(value, ref selectedIcon); }
		}

		public ImageSource UnselectedIcon 
		{ 
			get { return unselectedIcon; } 
			set { RaisePropertyChanged(value, ref unselectedIcon); }
		}

		public string ViewKey
		{
			get { return viewKey; }
			set { RaisePropertyChanged(value, ref viewKey); }
		}

		public Action AlternativeAction { get; set; }

		public int IsSelected 
		{ 
			get {return isSelected;} 
			set 
			{ 
				RaisePropertyChanged(value, ref isSelected);
				// Only the value 1 counts as selected; 0, 2 or -1 all give false. The bool is
				// updated after the int.
				this.IsSelectedBool = value == 1;
			}
		}

		public bool IsSelectedBool
		{
			get { return isSelectedBool; }
			// The setter is private so that IsSelectedBool can change only through IsSelected and
			// stays in step with it.
			private set { RaisePropertyChanged(value, ref isSelectedBool); }
		}

		public MenuItemType MenuItemType 
		{
            get { return menuItemType; }
            set { RaisePropertyChanged(value, ref menuItemType); }
        }

        public Thickness Margin
        {
            get { return margin; }
            set { RaisePropertyChanged(value, ref margin); }
        }
	}
}
