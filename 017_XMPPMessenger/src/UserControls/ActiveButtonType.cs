/*
 * Selectable button states; Nix is zero, so it is the default.
 */
namespace XMPPMessenger.UserControls
{
    public enum ActiveButtonType { Nix = 0, Kontakte, Verlauf, Kurzwahlen, Einstellungen }
}
