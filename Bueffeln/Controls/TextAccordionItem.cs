using System;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A foldable section with a header button and any view as body. The header button drives the
    /// open state; ExpandChangedAction hears of every change.
    /// </summary>
    public class TextAccordionItem : AccordionItem
    {
        private readonly ContentView body;

        public TextAccordionItem()
        {
            HeaderButton = new AccordionItemHeaderButton
            {
                ExpandCommand = new Command(isExpanded => IsExpanded = (bool)isExpanded)
            };
            Children.Add(HeaderButton);

            body = new ContentView { IsVisible = false };
            Children.Add(body);
        }

        public AccordionItemHeaderButton HeaderButton { get; }

        public string HeaderText
        {
            get => HeaderButton.HeaderText;
            set => HeaderButton.HeaderText = value;
        }

        public View Content
        {
            get => body.Content;
            set => body.Content = value;
        }

        public Action<TextAccordionItem> ExpandChangedAction { get; set; }

        protected override void OnIsExpandedChanged()
        {
            HeaderButton.IsExpanded = IsExpanded;
            body.IsVisible = IsExpanded;
            ExpandChangedAction?.Invoke(this);
        }
    }
}
