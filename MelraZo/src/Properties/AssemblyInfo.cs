// log4net reads its configuration (the log4net section of MelraZo.exe.config) when MelraZoLogger
// asks for its logger the first time.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
