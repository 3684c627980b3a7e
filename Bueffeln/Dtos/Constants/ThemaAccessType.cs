namespace Bueffeln.Dtos.Constants
{
    /// <summary>
    /// These are access states stored as strings. DEFAULT is the empty string, so checks must
    /// compare by value.
    /// </summary>
    public static class ThemaAccessType
    {
    	/// <summary>
    	/// The default
    	/// </summary>
    	public const string DEFAULT = "";
    	/// <summary>
    	/// The bought
    	/// </summary>
    	public const string GEKAUFT = "Gekauft";
    	/// <summary>
    	/// The unlocked
    	/// </summary>
    	public const string FREIGESCHALTET = "Freigeschaltet";
    	/// <summary>
    	/// The free
    	/// </summary>
    	public const string GRATIS = "Gratis";
    }
}
