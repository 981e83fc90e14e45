namespace PluginBase {
	public enum PhoneNumberType {
		Unknown,

		Business,			// Geschäftlich
		Business2,			// Geschäftlich2
		Private,			// Privat
		Private2,			// Privat2
		Other,				// Sonstiges
		Other2,				// Andere2
		Other3,				// Andere3
		Other4,				// Andere4

		FaxPrivate,			// Fax (Privat)
		FaxBusiness,		// Fax (Geschäftlich)
		FaxOther,			// Fax (Andere)
		Isdn,				// ISDN
		Pager,				// Pager
		Main,				// Hauptnummer
		Mobile,				// Mobil
		Mobile2,			// Mobil2
		Company,			// Firma
		Car,				// Auto
		Assistant,			// Assistent
		Radio,				// Funk
		Telex,				// Telex
		Textphone,			// Textfon
		Callback,			// Rückrufnummer
		Intern				// Intern
	}
}
