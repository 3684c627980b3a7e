/*
 * Adds an exam-area combo box to the base exam-mode view and keeps its selection in step with the
 * "PruefungBereichAmateurfunkE" app setting. SetExtensionContent runs Init first. Init builds the
 * key-to-display-name map, restores the stored key and subscribes to the model's change event. The
 * combo box binds two-way to the model's selected display name. Each change of that name is mapped
 * back to its key and saved, where PruefungsModusHandler reads it.
 */
using Bueffeln.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;

namespace Bueffeln.Extensions.AmateurfunkE.UI
{
    public class PruefungsModusView : Bueffeln.Views.PruefungsModusView
    {
        public PruefungModelExtension ModelExtension { get; private set; }

        /// <summary>
        /// Maps setting keys to the display names shown in the combo box. The keys match the cases
        /// in PruefungsModusHandler.GetNewPruefungsFragen.
        /// </summary>
        private Dictionary<string, string> pruefungMapping = new Dictionary<string, string>();

        private void Init()
        {
            // Dictionary.Add throws ArgumentException for a key already present, so Init relies on
            // running once per instance.
            pruefungMapping.Add("All", "Komplett");
            pruefungMapping.Add("Kap1", "Technische Kenntnisse");
            pruefungMapping.Add("Kap2", "Betriebliche Kenntnisse");
            pruefungMapping.Add("Kap3", "Kenntnisse und Vorschriften");

            ModelExtension = new PruefungModelExtension();
            // "None" as the default tells an unset value apart from a stored "All".
            string bereich = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<string>("PruefungBereichAmateurfunkE", "None").ToString();
            if (bereich == "None")
            {
                //if currently no value is set, check if a value for the basic version is set
                string basicBereich = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<string>("PruefungBereich", "All").ToString();
                // A basic value is copied and saved only if it is a known key. Otherwise "All" is
                // used without being written. For example, a basic "Kap2" is saved and shown as
                // "Betriebliche Kenntnisse".
                if (pruefungMapping.ContainsKey(basicBereich))
                {
                    bereich = basicBereich;
                    BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("PruefungBereichAmateurfunkE", bereich);
                }
                else
                {
                    bereich = "All";
                }
            }

            // A stored key that is not in the map falls back to "All", so the indexer below cannot
            // throw KeyNotFoundException.
            if (!pruefungMapping.ContainsKey(bereich))
                bereich = "All";

            ModelExtension.Pruefungbereich_SelectedItem = pruefungMapping[bereich];

            ModelExtension.Pruefungbereich_ItemList = new List<string>(pruefungMapping.Values);
            // The handler is subscribed after the initial selection is set, so restoring the
            // selection does not write the setting back.
            ModelExtension.PropertyChanged += Model_PropertyChanged;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ModelExtension.Pruefungbereich_SelectedItem))
            {
                // This is a reverse lookup by display name. If no entry matches, FirstOrDefault
                // returns null and null is stored.
                string modelValue = pruefungMapping.Where(a => a.Value == ModelExtension.Pruefungbereich_SelectedItem).Select(a => a.Key).FirstOrDefault();
                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("PruefungBereichAmateurfunkE", modelValue);
            }
        }




        public override void SetExtensionContent(Grid layout)
        {
            Init();

            SettingsItem_ComboBox PruefungBereich_Item = new SettingsItem_ComboBox
            {
                Margin = new Thickness(0, 10, 0, 0),
                Text = "Prüfungbereich:",
                Description = "",
                Combobox_ShowBueffelImage = false,
                Combobox_Title = "Prüfungbereich",
                Combobox_Text = ""
            };
            // The path runs through this view's ModelExtension property with the view as source.
            // TwoWay mode lets a user's pick reach the model and trigger Model_PropertyChanged.
            PruefungBereich_Item.SetBinding(SettingsItem_ComboBox.SelectedItemProperty, new Binding(nameof(ModelExtension) + "." + nameof(ModelExtension.Pruefungbereich_SelectedItem), BindingMode.TwoWay, source: this));
            PruefungBereich_Item.SetBinding(SettingsItem_ComboBox.ItemListProperty, new Binding(nameof(ModelExtension) + "." + nameof(ModelExtension.Pruefungbereich_ItemList), source: this));
            layout.Children.Add(PruefungBereich_Item,0, 0);

        }


    }
}
