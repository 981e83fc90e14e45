/*
 * Validates an XML file against the schemas it declares inline or by schema location, and reports
 * errors and warnings to a caller-supplied handler.
 */
using log4net;
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace XMPPMessenger.Tools
{
    public class XmlTools
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static void ValidateXSD(string xmlFilepath, ValidationEventHandler callback)
		{
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.Schema;
				settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ProcessInlineSchema;
				settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ProcessSchemaLocation;
				settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings;
				settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(callback);
				// Validation happens only as the reader advances, so the empty loop reads through
				// the whole document to raise every event.
				XmlReader r = XmlReader.Create(xmlFilepath, settings);
				while (r.Read())
				{
				}
			}
			catch (Exception ex)
			{
				// I/O and well-formedness errors end up here and are only logged, while schema
				// problems go to the callback.
				log.Warn("Unable validating skin file " + xmlFilepath, ex);
			}
		}
    }
}
