/*
 * Holds the registry location and value names for the connector's settings, plus the phone-number
 * templates that FormatPhoneNumber fills in, where C is the country code, A the area code and N
 * the subscriber number, and every other character is kept as it is.
 */
using System;

namespace OdbcEventConnector
{
    class TfDefines
    {
        public static readonly String APP_REGISTRY_PATH = @"Software\Quarolin\OdbcEventConnector";
        public static readonly String REGISTRY_KEY_DATA_SOURCE = "dataSource";
        public static readonly String REGISTRY_KEY_INCOMING_CALL = "incomingCall";
        public static readonly String REGISTRY_KEY_OUTGOING_CALL = "outgoingCall";
        public static readonly String REGISTRY_KEY_ESTABLISHED_CALL = "establishedCall";
        public static readonly String REGISTRY_KEY_CLEARED_CALL = "clearedCall";
        public static readonly String REGISTRY_KEY_CANCELLED_RINGING = "cancelledRinging";
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT = "numberFormat";
        /// <summary>
        /// Used when no format is configured; identical to the plus template.
        /// </summary>
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT_DEFAULT = "+CAN";
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT_PLUS = "+CAN";
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT_E123 = "+C A N";
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO = "+C0AN";
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT_ZERO = "00CAN";
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO = "00C0AN";
        /// <summary>
        /// For example, +49 30 1234567 renders as "+49 (0)30 1234567".
        /// </summary>
        public static readonly String REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET = "+C (0)A N";
        public const String REG_KEY_LANGUAGE = "language";
    }
}
