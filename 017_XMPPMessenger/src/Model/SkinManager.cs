using System;
using System.IO;
using System.Xml.Serialization;
using log4net;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// Loads a skin file (Skins\&lt;name&gt;.xml beside the program, checked against the schema
    /// it names) into ApplicationBase.SKIN.
    /// </summary>
    public static class SkinManager
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public const string DefaultSkin = "Default";

        /// <summary>
        /// A skin that can't be read leaves the current one in place and returns false.
        /// </summary>
        public static bool LoadSkin(string name, ApplicationBase applicationBase)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Skins", name + ".xml");
            bool valid = true;
            XmlTools.ValidateXSD(path, (s, e) =>
            {
                log.Warn("Skin " + name + ": " + e.Message);
                if (e.Severity == System.Xml.Schema.XmlSeverityType.Error)
                    valid = false;
            });
            if (!valid)
                return false;

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    applicationBase.SKIN = (Skin)new XmlSerializer(typeof(Skin)).Deserialize(stream);
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Unable to load skin " + path, ex);
                return false;
            }
        }
    }
}
