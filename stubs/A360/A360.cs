// Stand-in for the A360 SDK, written from the calls that DrareLix makes: the configuration file
// beside this assembly (A360.dll.config), the user profile, the desktop consumer and the
// manager's Init, which keep what they are given.
using System.Configuration;

namespace A360.Common
{
    public static class Config
    {
        /// <summary>
        /// A360.dll.config beside this assembly: appSettings "environment", and the sections
        /// "identity" (OAuthConsumerKey, OAuthConsumerSecret) and "storage" (serviceId).
        /// </summary>
        public static Configuration GetA360Configuration()
        {
            return ConfigurationManager.OpenExeConfiguration(typeof(Config).Assembly.Location);
        }

        /// <summary>
        /// The value of a key in a section of key/value pairs, or null when it has none.
        /// </summary>
        public static string GetValue(ConfigurationSection section, string key)
        {
            KeyValueConfigurationElement element = ((AppSettingsSection)section).Settings[key];
            return element == null ? null : element.Value;
        }
    }
}

namespace A360.Identity
{
    public class UserProfile
    {
        static readonly UserProfile instance = new UserProfile();

        public static UserProfile Instance { get { return instance; } }

        public string ComsumerKey { get; set; }

        public string ConsumerSecret { get; set; }

        public string ServiceId { get; set; }
    }

    public class A360DesktopConsumer
    {
        public A360DesktopConsumer(string consumerKey, string consumerSecret)
        {
            ConsumerKey = consumerKey;
            ConsumerSecret = consumerSecret;
        }

        public string ConsumerKey { get; private set; }

        public string ConsumerSecret { get; private set; }
    }
}

namespace A360.Provider
{
    public static class A360Manager
    {
        public static void Init(A360.Identity.A360DesktopConsumer consumer, A360.Identity.UserProfile profile)
        {
            Consumer = consumer;
            Profile = profile;
        }

        public static A360.Identity.A360DesktopConsumer Consumer { get; private set; }

        public static A360.Identity.UserProfile Profile { get; private set; }
    }
}
