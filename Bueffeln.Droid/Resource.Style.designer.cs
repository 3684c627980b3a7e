#pragma warning disable 1591

namespace Bueffeln.Droid
{
    // Helper class with nested resource references
	[System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Build.Tasks", "13.2.1.111")]
    public partial class Resource
    {

        public partial class Style
        {
            static Style()
            {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style()
            {
            }
        }
    }
}
#pragma warning restore 1591
