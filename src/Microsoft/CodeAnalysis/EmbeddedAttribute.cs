/*
 * Empty, sealed marker attribute with no members; it only tags whatever it is applied to.
 */
namespace Microsoft.CodeAnalysis
{
    using System;

    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
