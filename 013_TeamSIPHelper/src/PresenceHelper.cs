/*
 * Defines two enums: one tags where a presence change came from, the other gives a call's result.
 * The class has only an empty constructor and holds no state.
 */
namespace TeamSIPHelper
{
    public class PresenceHelper
    {
        #region constructors
        public PresenceHelper()
        {
        }
        #endregion

        #region External Constants
        public enum StateSource
        {
            Unknown,
            Manually,
            Idle,
            Screenlock,
            Outlook,
            OnPhone,
            AppStart,
            AppStop,
            InternalReset,
            /// <summary>
            /// TSIPMenu and Screenlock_Handler share the values of Manually and Screenlock, so a
            /// switch cannot list both names of a pair.
            /// </summary>
            TSIPMenu = Manually,
            Screenlock_Handler = Screenlock
        };

        public enum ReturnCode
        {
            OK,
            NotConnected
        };
        #endregion
    }
}
