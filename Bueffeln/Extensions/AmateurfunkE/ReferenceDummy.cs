namespace Bueffeln.Extensions.AmateurfunkE
{
    //this is only a  dummy class to enforce a reference, so that the assembly gets compiled and linked
    //if no class is referenced from other parts of the main app
    public static class ReferenceDummy
    {
        /// <summary>
        /// Calling this from the main app keeps the assembly referenced, so it is not dropped.
        /// </summary>
        public static void UseAssembly()
        {
        }
    }
}
