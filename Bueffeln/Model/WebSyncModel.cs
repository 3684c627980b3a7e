/*
 * Bindable state for the web sync screen. Every setter goes through DtoBase.RaisePropertyChanged
 * with the property's name, so views bound to these properties are notified when WebSyncViewModel
 * changes them.
 */
using Bueffeln.Dtos;
using Xamarin.Forms;

namespace Bueffeln.Model
{
	public class WebSyncModel : DtoBase
	{
		#region Constructor

		public WebSyncModel()
		{
		}

		#endregion

		#region Properties

		private ImageSource bueffelImage;
		public ImageSource BueffelImage
		{
			get { return bueffelImage; }
			set
			{
				RaisePropertyChanged<ImageSource>(value, ref bueffelImage, "BueffelImage");
			}
		}

		private string letzterSync;
		public string LetzterSync
		{
			get { return letzterSync; }
			set
			{
				RaisePropertyChanged<string>(value, ref letzterSync, "LetzterSync");
			}
		}

		private string username;
		public string Username
		{
			get { return username; }
			set
			{
				RaisePropertyChanged<string>(value, ref username, "Username");
			}
		}

		/// <summary>
		/// WebSyncViewModel stores the account token here, not a typed password.
		/// </summary>
		private string password;
		public string Password
		{
			get { return password; }
			set
			{
				RaisePropertyChanged<string>(value, ref password, "Password");
			}
		}

		/// <summary>
		/// Holds either "WebSyncView_Login" or "WebSyncView_SignedIn", both set by
		/// WebSyncViewModel, so the view can switch between its two states.
		/// </summary>
		private string viewKey;
		public string ViewKey
		{
			get { return viewKey; }
			set
			{
				RaisePropertyChanged<string>(value, ref viewKey, "ViewKey");
			}
		}

		#endregion
	}
}
