/*
 * Describes one menu entry: Title and IconSource set their backing fields through the inherited
 * RaisePropertyChanged, while ViewKey and Action are plain auto-properties that bypass it.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Gui
{
    public class MenuItem: DtoBase
    {
        private string title;
        public string Title
        {
            get { return title; }
            set { RaisePropertyChanged(value, ref title); }
        }

        private ImageSource iconSource;
        public ImageSource IconSource
        {
            get { return iconSource; }
            set { RaisePropertyChanged(value, ref iconSource); }
        }

        public string ViewKey { get; set; }

        /// <summary>
        /// Stays null until assigned, and nothing in this class invokes it.
        /// </summary>
        public Action Action { get; set; }
    }
}
