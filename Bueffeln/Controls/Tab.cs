/*
 * Bindable tab model that pairs a title with the element it shows and a selection flag. Each
 * setter goes through DtoBase.RaisePropertyChanged, so bound views can follow changes.
 */
using Bueffeln.Dtos;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class Tab : DtoBase
    {
        private string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                RaisePropertyChanged(value, ref title);
            }
        }

        private Element view;
        public Element View
        {
            get
            {
                return view;
            }
            set
            {
                RaisePropertyChanged(value, ref view);
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                RaisePropertyChanged(value, ref isSelected);
            }
        }

        /// <summary>
        /// Title and View are assigned through their setters, so notifications go out during
        /// construction; IsSelected stays false until set.
        /// </summary>
        public Tab(string title, Element view)
        {
            Title = title;
            View = view;
        }
    }
}
