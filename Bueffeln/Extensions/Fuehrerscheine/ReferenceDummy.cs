namespace Bueffeln.Extensions.Fuehrerscheine {
    /// <summary>
    /// Called only so the assembly is referenced explicitly, because it is otherwise only loaded by
    /// name at runtime.
    /// </summary>
    public static class ReferenceDummy {
        // Sinn dieser Methode ist, eine explizite Referenzierung der Assembly zu erreichen (durch den Aufruf). Dies ist ggf. notwendig, da die Assemblies
        // von dynamischen Instanziierungen verwendet werden (Bsp. Erstellung von Laufzeit-Extension über Assembly-Namen).
        // Verwendung: Implementierung hier, die nie ausgeführt wird, um die Referenz-Erkennung im Compiler zu verhindern -> Mindestens eine Instanz siehe Bueffeln_Droid/MainActivity.cs.

        public static void UseAssembly() {

        }
    }
}
