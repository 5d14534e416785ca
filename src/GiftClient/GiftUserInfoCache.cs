namespace GiftClient
{
    /// <summary>
    /// The signed-in user; before a sign-in, a user with an empty id.
    /// </summary>
    public class GiftUserInfoCache : Singleton<GiftUserInfoCache>
    {
        private GiftUserInfo m_CurrentUser = new GiftUserInfo { user_id = string.Empty, ut = string.Empty };
        private long m_LoginUTCTime = -1;

        public GiftUserInfo CurrentUser
        {
            get { return m_CurrentUser; }
        }

        /// <summary>
        /// The server's time of the last sign-in (milliseconds since 1970 UTC), -1 when unknown.
        /// </summary>
        public long LoginUTCTime
        {
            get { return m_LoginUTCTime; }
        }

        /// <summary>
        /// utcTime -1 means the answer carried no time: the last one is kept.
        /// </summary>
        public void ReloadUser(GiftUserInfo user, long utcTime)
        {
            if (user != null)
            {
                if (user.user_id == null)
                {
                    user.user_id = string.Empty;
                }
                m_CurrentUser = user;
            }
            if (utcTime != -1)
            {
                m_LoginUTCTime = utcTime;
            }
        }

        public void UpdateCoinsInfo(GiftUserInfo user)
        {
            if (user != null)
            {
                m_CurrentUser.coins = user.coins;
            }
        }
    }
}
