using UnityEngine;
using NetworkObserver;

public class NetworkObserve : MonoBehaviour
{
    private NetworkReachability m_CurrentNetworkReachability;

    // Use this for initialization
    void Start()
    {
        m_CurrentNetworkReachability = NetworkObserveManager.Instance.CurrentReachability;
        NetworkStatusConfirmed(m_CurrentNetworkReachability);
        NetworkObserveManager.Instance.NetworkChangedAction += NetworkStatusCHanged;
    }

    void OnDestroy()
    {
        NetworkObserveManager.Instance.NetworkChangedAction -= NetworkStatusCHanged;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void NetworkStatusCHanged(NetworkReachability reachability)
    {
        if (m_CurrentNetworkReachability != reachability)
        {
            m_CurrentNetworkReachability = reachability;
            NetworkStatusConfirmed(reachability);
        }
    }

    private void NetworkStatusConfirmed(NetworkReachability reachability)
    {
        var result = reachability == NetworkReachability.NotReachable ? "no network" : "success";
        Singleton<EventLogger>.Instance.LogEvent("network_state", "network_info", result);
    }
}
