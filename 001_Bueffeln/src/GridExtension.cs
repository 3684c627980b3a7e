using System;
using Xamarin.Forms;

namespace Bueffeln
{
    public static class GridExtension
    {
        /// <summary>
        /// Places view at the given cell with spans, then adds it to the grid. Row and column must
        /// be 0 or more, spans at least 1, and view not null; otherwise it throws before anything
        /// changes.
        /// </summary>
        public static void AddChild(this Grid grid, View view, int row = 0, int column = 0, int rowspan = 1, int columnspan = 1)
        {
            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }
            if (column < 0)
            {
                throw new ArgumentOutOfRangeException("column");
            }
            if (rowspan <= 0)
            {
                throw new ArgumentOutOfRangeException("rowspan");
            }
            if (columnspan <= 0)
            {
                throw new ArgumentOutOfRangeException("columnspan");
            }
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            Grid.SetRow(view, row);
            Grid.SetRowSpan(view, rowspan);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnspan);
            grid.Children.Add(view);
        }
    }
}
