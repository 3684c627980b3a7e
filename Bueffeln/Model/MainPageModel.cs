/*
 * Holds the view key and header text; a changed view key is also pushed into CurrentStateHandler.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class MainPageModel : DtoBase
    {
        private string viewKey;
        public string ViewKey 
        { 
            get => viewKey;
            set 
            {
                // Compared first, so an unchanged key writes nothing; a new key is stored and
                // raised, then copied to CurrentState.ViewKey and passed to SetLastViewKey.
                if (viewKey != value)
                {
                    RaisePropertyChanged(value, ref viewKey, nameof(ViewKey));
                    CurrentStateHandler.CurrentState.ViewKey = value;
                    CurrentStateHandler.SetLastViewKey(value);
                }    
            }
        }

        private string headerText;
        public string HeaderText
        {
            get => headerText;
            set 
            {
                if (headerText != value)
                {
                    RaisePropertyChanged(value, ref headerText, nameof(HeaderText));
                }
            }
        }
    }
}
