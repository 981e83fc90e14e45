/*
 * Three states for a settings section; Unknown is zero and so the default.
 */
namespace XMPPMessenger
{
    public enum SettingRubrikStateType { Unknown, Active, Inactive }
}
