/*
 * Declares two enumerations with fixed numeric values: phone number kinds numbered 1 to 24, and
 * phone book search fields numbered 0 to 4.
 */
namespace EWSConnector
{
    /// <summary>
    /// Explicit values start at 1, so default(PhoneNumberType), which is 0, matches no named
    /// member.
    /// </summary>
    public enum PhoneNumberType
    {
        PNT_Business = 1,
        PNT_Business2 = 2,
        PNT_Private = 3,
        PNT_Private2 = 4,
        PNT_Other = 5,
        PNT_Other2 = 6,
        PNT_Other3 = 7,
        PNT_Other4 = 8,
        PNT_FaxPrivate = 9,
        PNT_FaxBusiness = 10,
        PNT_FaxOther = 11,
        PNT_Isdn = 12,
        PNT_Pager = 13,
        PNT_Main = 14,
        PNT_Mobile = 15,
        PNT_Mobile2 = 16,
        PNT_Company = 17,
        PNT_Car = 18,
        PNT_Assistant = 19,
        PNT_Radio = 20,
        PNT_Telex = 21,
        PNT_Textphone = 22,
        PNT_Callback = 23,
        PNT_Intern = 24,
    }

    public enum PhoneBookSearchParam
    {
        PBSP_Lastname = 0,
        PBSP_Company = 1,
        PBSP_City = 2,
        PBSP_Firstname = 3,
        PBSP_Complex = 4,
    }
}
