namespace TeamSIPBackendDAL
{
    /// <summary>
    /// Own presence as chosen in the menu, numbered as the PEP states (TeamSIPHelper.PresenceDefines).
    /// </summary>
    public enum PresenceState
    {
        Available = 1,
        Away = 2,
        DND = 3
    }
}
