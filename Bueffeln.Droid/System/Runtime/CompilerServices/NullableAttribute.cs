/*
 * An attribute that holds a byte array of nullability flags, which can be attached to classes,
 * members, parameters, return values and generic parameters.
 */
using System;
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single flag is wrapped in a one-element array.
        /// </summary>
        public NullableAttribute(Byte flag) { NullableFlags = new byte[] { flag }; }
        public NullableAttribute(Byte[] flags) { NullableFlags = flags; }
    }
}
