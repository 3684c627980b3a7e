namespace Bueffeln.Extensions.Bodenseepatent {
    /// <summary>
    /// Holds no logic; calling UseAssembly keeps this assembly and its types referenced so model
    /// types resolve.
    /// </summary>
    public static class ReferenceDummy {
		public static void UseAssembly() {
			// this wrapper method is needed to preserve that assembly and all used types in order to ensure correct type resolving for models!
		}
	}
}
