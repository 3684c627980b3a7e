/*
 * Search result row read from the Frage table by sqlite-net, carrying obj_id, OrgId and the stored
 * question text plus Ignore-marked display state (AusgabeText, background colour, IsLastItem). For
 * image-swipe questions the stored text is JSON, and Fragentext returns only its fragentext field.
 */
using System;

namespace Bueffeln.Dtos.Database
{
	using SQLite;
	using Newtonsoft.Json;
	using Xamarin.Forms;

#pragma warning disable 1591
	using Dtos.Logic;



	/// <summary>
	/// Fragen-DTO / -Tabelle
	/// </summary>
	[Table("Frage")]
	public class Frage_Suchergebnis : DtoBase
    {
		public string obj_id { get; set; }

		public string OrgId { get; set; }

		public string Fragentext 
		{
			get {
				// The comparison uses fragenTyp, the field written by the Fragentyp setter; the
				// value 11 (ImageSwipe) selects the JSON path.
				if (fragenTyp == (int) FragenTyp.ImageSwipe)
				{
					return parseFragentext(fragenText);
				}
				else
				{
					return fragenText;
				}
			}
			set { RaisePropertyChanged(value, ref fragenText, nameof(Fragentext)); }
		}

		private string parseFragentext(string json)
		{
			// Every '#' is stripped, including any inside the text itself, before the rest is read
			// as FrageImageSwipeConfig JSON.
			json = json.Replace("#", "");

			try
			{
				FrageImageSwipeConfig settings = JsonConvert.DeserializeObject<FrageImageSwipeConfig>(json);

				return settings.fragentext;
			}
			catch (JsonReaderException)
			{
				// Malformed JSON gives an empty text rather than an exception; other exception
				// types are not caught here.
				return "";
			}
		}


		public int Fragentyp { get { return (int) FragenTyp.MultipleChoice; } set { RaisePropertyChanged(value, ref fragenTyp, nameof(Fragentyp)); } }

		private string fragenText;
		private int fragenTyp;

		/// <summary>
		/// String, der am unteren Ende der Lernkarte angezeigt wird (bspw. Nr. 368)
		/// </summary>
		[Ignore]
		public string AusgabeText
		{
			get { return ausgabeText; }
			set { RaisePropertyChanged(value, ref ausgabeText, nameof(AusgabeText)); }
		}
		private string ausgabeText;

		[Ignore]
		public Color ListViewItemBackgroundColor
		{
			get { return listViewItemBackgroundColor; }
			set { RaisePropertyChanged(value, ref listViewItemBackgroundColor, nameof(ListViewItemBackgroundColor)); }
		}
		private Color listViewItemBackgroundColor;

		[Ignore]
		public bool IsLastItem { get { return isLastItem; } set { RaisePropertyChanged(value, ref isLastItem, nameof(IsLastItem)); } }

		private bool isLastItem;

		public override string ToString()
		{
			return AusgabeText;
		}
	}

	#pragma warning restore 1591
}
