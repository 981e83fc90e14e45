/*
 * Pairs a name with an email address for one mail sender or recipient.
 */
namespace FenviVex {
    public class TfContact
    {
        public string name;
        public string email;

        public TfContact(string _name, string _email)
        {
            name = _name;
            email = _email;
        }
    }
}
