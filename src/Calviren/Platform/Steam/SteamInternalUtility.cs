/*
 * Helpers that turn a Steam EResult into a thrown SteamNativeException. AggressiveInlining asks
 * for these small throw paths to be inlined at call sites.
 */
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using Steamworks;

namespace Calviren.Platform.Steam
{
    internal static class SteamInternalUtility
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Throw(EResult result, string message = null)
        {
            // A null message selects the constructor that takes only the result.
            if (message == null)
            {
                throw new SteamNativeException(result);
            }
            else
            {
                throw new SteamNativeException(result, message);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ThrowIfNotOK(string message, EResult result)
        {
            // Any result other than k_EResultOK throws with both the message and the result code.
            if (result != EResult.k_EResultOK)
            {
                throw new SteamNativeException(result, message);
            }
        }
    }
}
