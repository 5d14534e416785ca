using UnityEngine;

/// <summary>
/// The light sweeping over a button. Nothing is drawn here, so stopping or running it changes
/// nothing visible.
/// </summary>
public class FlowLightController : MonoBehaviour
{
    public void StopFlowLight(bool stop)
    {
    }
}
