namespace miteRen.Infrastructure.Client.Persistence.App.Configurations.Model
{
    public class ConfigurationFromFile
    {
        /// <summary>
        /// Both paths default to an empty string rather than null.
        /// </summary>
        public string DBPath { get; set; } = "";
        public string ConfigFile { get; set; } = "";

        /// <summary>
        /// Fiscal service addresses; empty keeps the built-in FURS and CIS addresses.
        /// </summary>
        public string FURSUrl { get; set; } = "";
        public string CISUrl { get; set; } = "";

        /// <summary>
        /// Address the public client installer is downloaded from; empty keeps the built-in one.
        /// </summary>
        public string DownloadUrl { get; set; } = "";
    }
}
