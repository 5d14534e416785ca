// Stand-in for Unity Ads' UnityEngine.Advertisements (imported by src, nothing used; a using needs a type in it).
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
    }
}
