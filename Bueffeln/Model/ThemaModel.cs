/*
 * Holds the values a topic page binds to, each as a property whose setter passes the new value,
 * the backing field by reference and the property's name to the base class's RaisePropertyChanged.
 * No property changes another, so callers must keep related ones in step themselves, such as
 * ProgressBarVisible with PercentProgress and ProgressText.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln.Model
{
	/// <summary>
	/// Bindable state for a topic entry: description, buy label and the download progress of its
	/// file.
	/// </summary>
	public class ThemaModel : Bueffeln.Dtos.DtoBase
	{
		//----------------------------------------------------------------------------------------
		#region Constructor

		public ThemaModel()
		{
		}

		#endregion

		//----------------------------------------------------------------------------------------
		#region Properties

		private string beschreibung;
		public string Beschreibung
		{
			get { return beschreibung; }
			set
			{
				// Each setter goes through RaisePropertyChanged with the property name; the name
				// string must match the property for bindings to update.
				RaisePropertyChanged<string>(value, ref beschreibung, "Beschreibung");
			}
		}

		private string buttonText;
		public string ButtonText
		{
			get { return buttonText; }
			set
			{
				RaisePropertyChanged<string>(value, ref buttonText, "ButtonText");
			}
		}

		private bool progressBarVisible;
		public bool ProgressBarVisible
		{
			get { return progressBarVisible; }
			set
			{
				RaisePropertyChanged<bool>(value, ref progressBarVisible, "ProgressBarVisible");
			}
		}

		private double percentProgress;
		/// <summary>
		/// The setter checks no range, so the scale (0 to 1 or 0 to 100) is set only by the callers
		/// and the bound control.
		/// </summary>
		public double PercentProgress
		{
			get { return percentProgress; }
			set
			{
				RaisePropertyChanged<double>(value, ref percentProgress, "PercentProgress");
			}
		}

		private long fileSize;
		/// <summary>
		/// A long, so sizes above int.MaxValue bytes (about 2 GB) still fit; this class does not
		/// fix the unit.
		/// </summary>
		public long FileSize
		{
			get { return fileSize; }
			set
			{
				RaisePropertyChanged<long>(value, ref fileSize, "FileSize");
			}
		}

		private string filePath;
		public string FilePath
		{
			get { return filePath; }
			set
			{
				RaisePropertyChanged<string>(value, ref filePath, "FilePath");
			}
		}

		private DateTime creationFileDate;
		/// <summary>
		/// Holds DateTime.MinValue until a caller sets it.
		/// </summary>
		public DateTime CreationFileDate
		{
			get { return creationFileDate; }
			set
			{
				RaisePropertyChanged<DateTime>(value, ref creationFileDate, "CreationFileDate");
			}
		}

		private string progressText;
		public string ProgressText
		{
			get { return progressText; }
			set
			{
				RaisePropertyChanged<string>(value, ref progressText, "ProgressText");
			}
		}

		private string kaufenLabelText;
		public string KaufenLabelText
		{
			get { return kaufenLabelText; }
			set
			{
				RaisePropertyChanged<string>(value, ref kaufenLabelText, "KaufenLabelText");
			}
		}

		private Color kaufenLabelTextColor;
		/// <summary>
		/// Color is a struct, so until set this holds default(Color), not a colour from the style.
		/// </summary>
		public Color KaufenLabelTextColor
		{
			get { return kaufenLabelTextColor; }
			set
			{
				RaisePropertyChanged<Color>(value, ref kaufenLabelTextColor, "KaufenLabelTextColor");
			}
		}

		/// <summary>
		/// Starts true so the start button is usable before any download state is set.
		/// </summary>
		private bool isStartCommandButtonEnabled = true;
		public bool IsStartCommandButtonEnabled
		{
			get { return isStartCommandButtonEnabled; }
			set
			{
				RaisePropertyChanged<bool>(value, ref isStartCommandButtonEnabled, "IsStartCommandButtonEnabled");
			}
		}

		private bool downloadFinished;
		/// <summary>
		/// Starts false and is kept apart from PercentProgress; nothing here sets it when the
		/// progress reaches its end.
		/// </summary>
		public bool DownloadFinished
		{
			get { return downloadFinished; }
			set
			{
				RaisePropertyChanged<bool>(value, ref downloadFinished, "DownloadFinished");
			}
		}

		#endregion
	}
}
