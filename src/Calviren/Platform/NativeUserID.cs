/*
 * A platform's user ID, as friend lists, names and local users carry it.
 */
namespace Calviren.Platform
{
    public abstract record NativeUserID : NativeID;
}
