/*
 * Adds an exam area picker to the exam mode view and keeps it in step with the PruefungBereich
 * setting. Init maps setting keys to German labels, selects the label for the stored key, and
 * subscribes to the model. SetExtensionContent must run Init before binding, since the bindings
 * read ModelExtension. The combobox shows labels while the setting stores keys, so changes are
 * translated back through the same mapping.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bueffeln.Extensions.AmateurfunkA.UI
{
    public class PruefungsModusView : Bueffeln.Views.PruefungsModusView
    {
        public PruefungModelExtension ModelExtension { get; private set; }

        private Dictionary<string, string> pruefungMapping = new Dictionary<string, string>();

        /// <summary>
        /// Fills the mapping with Dictionary.Add, so it must run only once per instance; a second
        /// call throws on the duplicate keys.
        /// </summary>
        private void Init()
        {
            pruefungMapping.Add("All", "Komplett");
            pruefungMapping.Add("Ext", "Erweiterung der E-Lizenz");
            pruefungMapping.Add("Kap1", "Technische Kenntnisse");
            pruefungMapping.Add("Kap2", "Betriebliche Kenntnisse");
            pruefungMapping.Add("Kap3", "Kenntnisse und Vorschriften");

            ModelExtension = new PruefungModelExtension();

            string selection = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("PruefungBereich", "None").ToString();
            bool lernErweiterung = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("ErweiterungLernen", false);
            // "None" and any unmapped key get a default, which is also written back:
            // ErweiterungLernen true gives "Ext", false gives "All".
            if (selection == "None" || !pruefungMapping.ContainsKey(selection))
            {
                if (lernErweiterung)
                {
                    ModelExtension.Pruefungbereich_SelectedItem = pruefungMapping["Ext"];
                    BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("PruefungBereich", "Ext");
                }
                else
                {
                    ModelExtension.Pruefungbereich_SelectedItem = pruefungMapping["All"];
                    BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("PruefungBereich", "All");
                }
            }
            else
            {
                ModelExtension.Pruefungbereich_SelectedItem = pruefungMapping[selection];
            }

            ModelExtension.Pruefungbereich_ItemList = new List<string>(pruefungMapping.Values);

            // Subscribing after the initial selection means the setup above does not trigger a
            // save through Model_PropertyChanged.
            ModelExtension.PropertyChanged += Model_PropertyChanged;
        }
        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Pruefungbereich_SelectedItem")
            {
                // Reverse lookup from label to key. The labels are unique, so at most one matches,
                // and an unmatched label yields null.
                string selectedValue = pruefungMapping.Where(a => a.Value == ModelExtension.Pruefungbereich_SelectedItem).Select(a => a.Key).FirstOrDefault();
                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("PruefungBereich", selectedValue);
            }
        }

        public override void SetExtensionContent(Grid layout)
        {
            Init();

            var itemExtension = new Controls.SettingsItem_ComboBox()
            {
                Text = "Prüfungbereich:",
                Description = "",
                Combobox_ShowBueffelImage = false,
                Combobox_Title = "Prüfungbereich",
                Combobox_Text = "",
                Margin = new Thickness(0, 10, 0, 0)
            };
            // TwoWay, with this view as source, so a picked label flows into ModelExtension and on
            // to the setting.
            itemExtension.SetBinding(Controls.SettingsItem_ComboBox.SelectedItemProperty, new Binding("ModelExtension.Pruefungbereich_SelectedItem", BindingMode.TwoWay, null, null, null, this));
            itemExtension.SetBinding(Controls.SettingsItem_ComboBox.ItemListProperty, new Binding("ModelExtension.Pruefungbereich_ItemList", BindingMode.Default, null, null, null, this));

            layout.Children.Add(itemExtension, 0, 0);
        }
    }
}
