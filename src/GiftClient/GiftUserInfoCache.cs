namespace GiftClient
{
    /// <summary>
    /// The signed-in user; before a sign-in, a user with an empty id.
    /// </summary>
    public class GiftUserInfoCache : Singleton<GiftUserInfoCache>
    {
        private GiftUserInfo m_CurrentUser = new GiftUserInfo { user_id = string.Empty, ut = string.Empty };

        public GiftUserInfo CurrentUser
        {
            get { return m_CurrentUser; }
        }

        public void ReloadUser(GiftUserInfo user, long utcTime)
        {
            if (user != null)
            {
                // A null id from the server becomes empty, as in the user held before any sign-in.
                if (user.user_id == null)
                {
                    user.user_id = string.Empty;
                }
                // The given object is kept, not copied, so later changes to it show here.
                m_CurrentUser = user;
            }
        }

        public void UpdateCoinsInfo(GiftUserInfo user)
        {
            if (user != null)
            {
                // Only the coins are taken; the rest of the current user stays.
                m_CurrentUser.coins = user.coins;
            }
        }
    }
}
