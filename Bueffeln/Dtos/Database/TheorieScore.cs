using Newtonsoft.Json;
using SQLite;

namespace Bueffeln.Dtos.Database
{
	/// <summary>
	/// Theorie-Score-DTO / -Tabelle
	/// </summary>
	[Table("TheorieScore")]
	public class TheorieScore : DtoBase
	{
		/// <summary>
		/// These backing fields let Watched and ViewDate raise change notifications for the UI.
		/// </summary>
		private int viewDate;
		private bool watched;

		#region Properties

		#region theorie_id

		/// <summary>
		/// Gets or sets the theorie_id
		/// </summary>
		/// <value>The theorie_id</value>
		[PrimaryKey, NotNull, Unique]
		public string theorie_id { get; set; }

		#endregion theorie_id

		#region Watched

		/// <summary>
		/// Gets or sets the watched
		/// </summary>
		/// <value>The watched</value>
		[Column("watched")]
		public bool Watched
		{
			get
			{
				return watched;
			}
			set
			{
				RaisePropertyChanged(value, ref watched, nameof(Watched));
			}
		}

		#endregion Watched

		#region ViewDate

		/// <summary>
		/// Gets or sets the ViewDate
		/// </summary>
		/// <value>The ViewDate</value>
		[Column("viewDate")]
		public int ViewDate
		{
			get { return viewDate; }
			set
			{
				RaisePropertyChanged(value, ref viewDate, nameof(ViewDate));
			}
		}

		#endregion ViewDate

		/// <summary>
		/// This has no Column attribute, so it is stored under its own name.
		/// </summary>
		public int MyProperty { get; set; }

		#endregion Properties
	}
}
