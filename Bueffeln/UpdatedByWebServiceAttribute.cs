/*
 * Declares a marker attribute with no members and no AttributeUsage restriction.
 */
using System;

namespace Bueffeln
{
    public class UpdatedByWebServiceAttribute : System.Attribute
    {
    }
}
