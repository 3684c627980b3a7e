namespace Bueffeln.Config
{
    /// <summary>
    /// Marks the assembly that holds the embedded configuration (Bueffeln.Config.*): EmbeddedResourceHandler anchors its resource lookups on this type.
    /// </summary>
    public class Config
    {
    }
}
