/*
 * Places a view in a Grid cell, with optional spans, after checking the arguments.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln
{
    public static class GridExtension
    {
        /// <summary>
        /// All checks run before any attached property is set, so an invalid call leaves the view
        /// and the grid unchanged. For example, rowIndex 1, columnIndex 2 and columnSpan 2 put the
        /// view in row 1, columns 2 and 3.
        /// </summary>
        public static void AddChild(this Grid grid, View view, int rowIndex = 0, int columnIndex = 0, int rowSpan = 1, int columnSpan = 1)
        {
            if (rowIndex < 0)
            {
                throw new ArgumentOutOfRangeException("rowIndex");
            }
            if (columnIndex < 0)
            {
                throw new ArgumentOutOfRangeException("columnIndex");
            }
            if (rowSpan <= 0)
            {
                throw new ArgumentOutOfRangeException("rowSpan");
            }
            if (columnSpan <= 0)
            {
                throw new ArgumentOutOfRangeException("columnSpan");
            }
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            Grid.SetRow(view, rowIndex);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumn(view, columnIndex);
            Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }
    }
}
