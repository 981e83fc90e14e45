/*
 * Holds the registry path and value names for the connector's settings. It also holds the number
 * format templates that FormatPhoneNumber fills by replacing C with the country code, A with the
 * area code and N with the remaining digits.
 */
namespace URLEventConnector
{
  class TfDefines
  {
    public static readonly string APP_REGISTRY_PATH = @"Software\Teamfon\URLEventConnector";
      /// <summary>
      /// The internal-number length lives under a different path from the other values.
      /// </summary>
      public static readonly string MAX_INTERN_LENGTH_REGISTRY_PATH = @"Software\Teamfon\TeamSIP 2go";
      public static readonly string REGISTRY_KEY_MAX_INTERN_LENGTH = "maxinternlength";
      public static readonly string REGISTRY_KEY_INCOMING = "incoming";
    public static readonly string REGISTRY_KEY_OUTGOING = "outgoing";
    public static readonly string REGISTRY_KEY_ESTABLISHED = "established";
    public static readonly string REGISTRY_KEY_CLEARED = "cleared";
    public static readonly string REGISTRY_KEY_MISSED = "missed";
    public static readonly string REGISTRY_KEY_MINIMUM_DURATION = "minimumDuration";
    public static readonly string REGISTRY_KEY_ONLY_EXTERN_INCOMING = "onlyExternIncoming";
    public static readonly string REGISTRY_KEY_ONLY_EXTERN_OUTGOING = "onlyExternOutgoing";
    public static readonly string REGISTRY_KEY_ONLY_EXTERN_ESTABLISHED = "onlyExternEstablished";
    public static readonly string REGISTRY_KEY_ONLY_EXTERN_CLEARED = "onlyExternCleared";
    public static readonly string REGISTRY_KEY_ONLY_EXTERN_MISSED = "onlyExternMissed";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT = "numberFormat";

    /// <summary>
    /// Used when the stored format is empty. It equals the plus form, so country 49, area "30" and
    /// rest "1234567" give "+49301234567".
    /// </summary>
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_DEFAULT = "+CAN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS = "+CAN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_E123 = "+C A N";
    /// <summary>
    /// The zero variants put a literal 0 before the area code, so the same example gives
    /// "+490301234567" here and "00490301234567" with the double-zero form.
    /// </summary>
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO = "+C0AN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_ZERO = "00CAN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO = "00C0AN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET = "+C (0)A N";

    public const string REG_KEY_LANGUAGE = "language";
  }
}
