/*
 * A platform's DLC ID; TryGetDLCDefinition matches it with value equality.
 */
namespace Calviren.Platform
{
    public abstract record NativeDLCID : NativeID;
}
