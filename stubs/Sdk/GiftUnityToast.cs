// Stand-in for the maker's toast SDK (GiftUnityToast): a toast prints its text; the busy spinner shows nothing.
using UnityEngine;

namespace GiftUnityToast
{
    public enum UnityToastPosition
    {
        Center
    }

    public class UnityToast
    {
        private static UnityToast s_Instance;

        public static UnityToast Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new UnityToast();
                }
                return s_Instance;
            }
        }

        public void ShowToast(string text, int seconds)
        {
            Debug.Log("Toast: " + text);
        }

        public void ShowToastActivity(UnityToastPosition position)
        {
        }

        public void HideToastActivity()
        {
        }
    }
}
