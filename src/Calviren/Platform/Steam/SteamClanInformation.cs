/*
 * Record pairing a Steam clan ID with its name, kept from Unity code stripping.
 */
using UnityEngine.Scripting;

namespace Calviren.Platform.Steam
{
    [Preserve]
    public record SteamClanInformation(ulong ClanId, string ClanName);
}
