namespace GiftClient
{
    /// <summary>
    /// The remote config: the defaults until a sign-in brings the server's.
    /// </summary>
    public class GiftConfigCache : Singleton<GiftConfigCache>
    {
        private GiftRemoteConfig m_RemoteConfig = new GiftRemoteConfig();

        public GiftRemoteConfig RemoteConfig
        {
            get { return m_RemoteConfig; }
        }

        /// <summary>
        /// A null config is ignored; missing parts of a config get their defaults.
        /// </summary>
        public void ReloadConfig(GiftRemoteConfig config)
        {
            if (config == null)
            {
                return;
            }
            if (config.iap_config == null)
            {
                config.iap_config = new GiftIAPConfig();
            }
            if (config.misc_config == null)
            {
                config.misc_config = new GiftMiscConfig();
            }
            if (config.switchers_config == null)
            {
                config.switchers_config = new GiftSwitchersConfig();
            }
            if (config.bonus_config == null)
            {
                config.bonus_config = new GiftBonusConfig();
            }
            m_RemoteConfig = config;
        }
    }
}
