using System;
using System.ComponentModel;
using System.IO;
using Bueffeln.Platform;
using Xamarin.Forms;
using Xunit;

namespace Bueffeln.Tests
{
    public class PlatformTests
    {
        class Model : INotifyPropertyChanged
        {
            string text;
            public event PropertyChangedEventHandler PropertyChanged;
            public string Text { get => text; set { text = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text))); } }
        }

        [Fact]
        public void FormsRunsHeadlessWithPropertiesAndTheDatabaseLiesInTheAppFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "bueffeln-platform-" + Guid.NewGuid().ToString("N"));
            PlatformInit.Init(folder);
            Assert.Equal(Device.Android, Device.RuntimePlatform);

            var model = new Model { Text = "eins" };
            Label label = null;
            PlatformInit.Run(async () =>
            {
                var app = new Application();
                label = new Label { BindingContext = model };
                label.SetBinding(Label.TextProperty, nameof(Model.Text));
                app.MainPage = new ContentPage { Content = label };
                app.Properties["RateApp"] = "No";
                await app.SavePropertiesAsync();
            });
            Assert.Equal("eins", label.Text);

            // A change from another thread reaches the label through the main thread.
            model.Text = "zwei";
            Assert.True(PlatformInit.WaitIdle());
            Assert.Equal("zwei", label.Text);

            PlatformInit.Invoke(() => Assert.Equal("No", new Application().Properties["RateApp"]));

            using (var db = DependencyService.Get<ISQLite>().GetConnection("probe.sqlite"))
                db.Execute("create table probe (x int)");
            Assert.True(File.Exists(Path.Combine(folder, "probe.sqlite")));
        }
    }
}
