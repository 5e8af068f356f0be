// Stand-in for Steamworks.NET's SteamUtils, over the simulated client.
using System;
using System.Text;
using System.Text.RegularExpressions;
using C = Steamworks.SimulatedSteamClient;

namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID() => C.RunningApp;

        public static bool IsSteamRunningOnSteamDeck() => C.OnSteamDeck;

        public static bool IsSteamInBigPictureMode() => C.InBigPicture;

        public static bool InitFilterText(uint unFilterOptions) => true;

        /// <summary>
        /// Masks each of the client's filtered words, ignoring case, with '*'. The output is cut to
        /// the buffer size less one byte; the count of masked words is returned.
        /// </summary>
        public static int FilterText(ETextFilteringContext eContext, CSteamID sourceSteamID, string pchInputMessage, out string pchOutFilteredText, uint nByteSizeOutFilteredText)
        {
            var masked = 0;
            var output = pchInputMessage;
            foreach (var word in C.FilteredWords)
            {
                output = Regex.Replace(output, Regex.Escape(word), match =>
                {
                    masked++;
                    return new string('*', match.Length);
                }, RegexOptions.IgnoreCase);
            }
            while (Encoding.UTF8.GetByteCount(output) > nByteSizeOutFilteredText - 1)
                output = output.Substring(0, output.Length - 1);
            pchOutFilteredText = output;
            return masked;
        }

        /// <summary>
        /// Outside Big Picture no keyboard is shown. Else the user types the client's GamepadText,
        /// cut to unCharMax, or cancels when it is null.
        /// </summary>
        public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText)
        {
            if (!C.InBigPicture)
                return false;
            C.EnteredGamepadText = C.GamepadText?.Substring(0, (int) Math.Min(unCharMax, C.GamepadText.Length));
            C.Post(new GamepadTextInputDismissed_t { m_bSubmitted = C.EnteredGamepadText != null });
            return true;
        }

        public static uint GetEnteredGamepadTextLength() => (uint) (C.EnteredGamepadText?.Length ?? 0);

        public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
        {
            pchText = C.EnteredGamepadText?.Substring(0, (int) Math.Min(cchText, C.EnteredGamepadText.Length));
            return pchText != null;
        }

        /// <summary>True while the overlay shows a page; the host closes it.</summary>
        public static bool IsOverlayEnabled() => C.OverlayPage != null;
    }
}
