// Stand-in for the maker's launch SDK (GiftUnityLaunch): the interface an attribution tracker
// implements.

namespace GiftUnityLaunch
{
    public interface IAppTracker
    {
        void StartTrack(string key, string iOSAppid, string custom_user_id);
    }
}
