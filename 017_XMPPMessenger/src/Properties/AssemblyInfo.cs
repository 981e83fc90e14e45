// log4net reads its configuration (App.config) at the first logger.
[assembly: log4net.Config.XmlConfigurator(Watch = false)]
