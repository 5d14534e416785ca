// Stand-in for the maker's network-reachability observer (NetworkObserver). It reports the engine's
// Application.internetReachability, and no change is ever announced.

using System;
using UnityEngine;

namespace NetworkObserver
{
    public class NetworkObserveManager
    {
        private static NetworkObserveManager s_Instance;

        public event Action<NetworkReachability> NetworkChangedAction;

        public static NetworkObserveManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new NetworkObserveManager();
                }
                return s_Instance;
            }
        }

        public NetworkReachability CurrentReachability
        {
            get { return Application.internetReachability; }
        }
    }
}
