namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// A configuration file that can be loaded and asked whether it is loaded.
    /// </summary>
    public interface IConfigurationSupport
    {
        string ConfigurationFile { get; set; }

        bool IsConfigurationLoaded(string file);

        bool IsConfigurationAvailable();
    }
}
