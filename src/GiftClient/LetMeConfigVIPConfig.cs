/*
 * Plain data holder of VIP window display flags, a time limit and slogan text.
 */
namespace GiftClient
{
    public class LetMeConfigVIPConfig
    {
        public bool force_show_vip_windows;
        public int subscription_force_show_time_limited;
        public bool m_windows_slogan;
        public string m_windows_slogan_text;
        public bool show_membership_scene_button_title;
    }
}
