/*
 * Lightweight view of Frage rows for learning cards and question lists: [Table("Frage")] makes
 * sqlite-net read only obj_id from the table, while every other property is marked Ignore and
 * exists only in memory. The display properties pass the new value, their backing field and their
 * own name to DtoBase's RaisePropertyChanged, and ToString returns AusgabeText.
 */
using System;

namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;
    using Xamarin.Forms;

    #pragma warning disable 1591

	/// <summary>
	/// Fragen-DTO / -Tabelle
	/// </summary>
	[Table("Frage")]
	public class Frage_Key : DtoBase
    {
		/// <summary>
		/// Not marked PrimaryKey here; the key attribute sits on Frage.obj_id, which maps the same
		/// column of the same table.
		/// </summary>
		public string obj_id { get; set; }


		/// <summary>
		/// Numerische Auswertung der Koordinaten in der Karte
		/// Ist temporär und nur zur Lernzeit besetzt
		/// </summary>
		[Ignore]
		public int Nr { get; set; }

		/// <summary>
		/// String, der am unteren Ende der Lernkarte angezeigt wird (bspw. Nr. 368)
		/// </summary>
		[Ignore]
		public string AusgabeText { get; set; }

		/// <summary>
		/// Starts true, so a new item shows the answered icon until set otherwise, while the falsch
		/// icon flag starts false.
		/// </summary>
		private bool isFrageBeantwortetIconVisible = true;
		[Ignore]
		public ImageSource FrageBeantwortetIcon { get { return frageBeantwortetIcon; } set { RaisePropertyChanged(value, ref frageBeantwortetIcon, nameof(FrageBeantwortetIcon)); } }

		[Ignore]
		public bool IsFrageBeantwortetIconVisible { get { return isFrageBeantwortetIconVisible; } set { RaisePropertyChanged(value, ref isFrageBeantwortetIconVisible, nameof(IsFrageBeantwortetIconVisible)); } }

		[Ignore]
		public Color QuestionResultColor { get { return questionResultColor; } set { RaisePropertyChanged(value, ref questionResultColor, nameof(QuestionResultColor)); } }

		private bool isFrageFalschBeantwortetIconVisible;
		[Ignore]
		public bool IsFrageFalschBeantwortetIconVisible { get { return isFrageFalschBeantwortetIconVisible; } set { RaisePropertyChanged(value, ref isFrageFalschBeantwortetIconVisible, nameof(IsFrageFalschBeantwortetIconVisible)); } }

		/// <summary>
		/// Only this colour starts with a value (Transparent); the other colours keep the Color
		/// struct's default until set.
		/// </summary>
		private Color defaultListViewItemBackgroundColor = Color.Transparent;
		private Color listViewItemBackgroundColor;
		[Ignore]
		public Color ListViewItemBackgroundColor { get { return listViewItemBackgroundColor; } set { RaisePropertyChanged(value, ref listViewItemBackgroundColor, nameof(ListViewItemBackgroundColor)); } }
		private Color activeListViewItemBackgroundColor;
		[Ignore]
		public Color ActiveListViewItemBackgroundColor { get { return activeListViewItemBackgroundColor; } set { RaisePropertyChanged(value, ref activeListViewItemBackgroundColor, nameof(ActiveListViewItemBackgroundColor)); } }
		[Ignore]
		public Color DefaultListViewItemBackgroundColor { get { return defaultListViewItemBackgroundColor; } set { RaisePropertyChanged(value, ref defaultListViewItemBackgroundColor, nameof(DefaultListViewItemBackgroundColor)); } }
		private Color listViewItemTextColor;
		[Ignore]
		public Color ListViewItemTextColor { get { return listViewItemTextColor; } set { RaisePropertyChanged(value, ref listViewItemTextColor, nameof(ListViewItemTextColor)); } }

		/// <summary>
		/// Returns AusgabeText as is, so an item whose text was never set yields null.
		/// </summary>
		public override string ToString()
		{
			return AusgabeText;
		}

		/// <summary>
		/// Backing fields for FrageBeantwortetIcon and QuestionResultColor, declared after the
		/// members that use them.
		/// </summary>
		private ImageSource frageBeantwortetIcon;
		private Color questionResultColor;
	}

	#pragma warning restore 1591
}
