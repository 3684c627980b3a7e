using System;

namespace Bueffeln.Dtos.ExcludeFromUnitTests
{
    /// <summary>
    /// Marks a member that coverage counts leave out; the text says why.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Property)]
    public class ExcludeFromCodeCoverageAttribute : Attribute
    {
        public ExcludeFromCodeCoverageAttribute(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; }
    }
}
