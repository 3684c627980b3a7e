/*
 * Reports a purchase outcome as a Purchased flag plus a message. The three static properties build
 * a new instance on each read, so changing one never affects another. AlreadyPurchased counts as
 * purchased, while DefaultError and UserCancel do not.
 */
namespace Bueffeln.Dtos.Logic
{
	public class InAppPurchaseResult : DtoBase
	{
		public const string STANDARD_MESSAGE_USERCANCEL = "Der In-App-Kauf wurde abgebrochen";
		public const string STANDARD_MESSAGE_ERROR = "Der In-App-Kauf wurde aufgrund eines Fehlers abgebrochen";
		public const string STANDARD_MESSAGE_ALREADYPURCHASED = "Das Produkt wurde bereits gekauft";

		/// <summary>
		/// With this constructor, Message stays null.
		/// </summary>
		public InAppPurchaseResult(bool purchased)
		{
			this.Purchased = purchased;
		}

		public InAppPurchaseResult(bool purchased, string message)
		{
			this.Purchased = purchased;
			this.Message = message;
		}

		public bool Purchased { get; set; }

		public string Message { get; set; }

		public static InAppPurchaseResult DefaultError
		{
			get { return new InAppPurchaseResult(false, STANDARD_MESSAGE_ERROR); }
		}

		public static InAppPurchaseResult UserCancel
		{
			get { return new InAppPurchaseResult(false, STANDARD_MESSAGE_USERCANCEL); }
		}

		public static InAppPurchaseResult AlreadyPurchased
		{
			get { return new InAppPurchaseResult(true, STANDARD_MESSAGE_ALREADYPURCHASED); }
		}
	}

}
