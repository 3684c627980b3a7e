/*
 * Checks that Xamarin.Forms runs headless in the tests: a bound label follows a model changed off
 * the main thread, application properties survive a save and a read back through the deserializer,
 * and the database lies in the app folder.
 */
using System.ComponentModel;
using System.IO;
using Bueffeln.Logic;
using Bueffeln.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Bueffeln.Tests
{
    public class PlatformTests
    {
        /// <summary>
        /// A minimal bindable model: every set of Text raises PropertyChanged, even when the value
        /// is unchanged.
        /// </summary>
        class Model : INotifyPropertyChanged
        {
            string text;
            public event PropertyChangedEventHandler PropertyChanged;
            public string Text { get => text; set { text = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text))); } }
        }

        public PlatformTests()
        {
            TestApp.Start();
        }

        [Fact]
        public void FormsRunsHeadlessWithPropertiesAndTheDatabaseLiesInTheAppFolder()
        {
            Assert.Equal(Device.Android, Device.RuntimePlatform);

            var model = new Model { Text = "eins" };
            Label label = null;
            // The label is built and bound and the properties are saved inside PlatformInit.Run.
            // The assertion that follows relies on that block having finished.
            PlatformInit.Run(async () =>
            {
                label = new Label { BindingContext = model };
                label.SetBinding(Label.TextProperty, nameof(Model.Text));
                Application.Current.Properties["PlatformTest"] = "No";
                await Application.Current.SavePropertiesAsync();
            });
            Assert.Equal("eins", label.Text);

            // A change from another thread reaches the label through the main thread.
            model.Text = "zwei";
            // The binding update goes through the main thread, so the label is read only after
            // WaitIdle reports that the main thread is idle.
            Assert.True(PlatformInit.WaitIdle());
            Assert.Equal("zwei", label.Text);

            // Reading the properties back through the registered deserializer shows that
            // SavePropertiesAsync stored them.
            Assert.Equal("No", DependencyService.Get<IDeserializer>().DeserializePropertiesAsync().Result["PlatformTest"]);

            // The phone's database and the app's files share the app folder.
            string db = DependencyService.Get<ISQLite>().GetLocation();
            // The path is the app folder joined with the configured database name. FileHandler,
            // given only the file name, finds the file there.
            Assert.Equal(Path.Combine(TestApp.AppFolder, BueffelnHelper.Config().GetDbName()), db);
            Assert.True(new FileHandler().Exists(Path.GetFileName(db)));
        }
    }
}
