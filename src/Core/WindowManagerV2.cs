using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen stack. Each layer holds a stack of views; a lower layer number is nearer the
/// viewer, so the popup layer (-1) lies above the window layer (10). Views are loaded from
/// Resources/Prefabs/Views/&lt;name&gt;, named exactly as the view, and sized to the design
/// resolution as a full-screen canvas would size them. Every member is static; the class is a
/// MonoBehaviour only because two screens derive from it.
/// </summary>
public class WindowManagerV2 : MonoBehaviour
{
    /// <summary>
    /// Window ids that stand for the layer holding them.
    /// </summary>
    public static class WindowType
    {
        public const int Letmeout_StageSelection_Page = (int)WindowLayerV2.Window;
    }

    private const string sViewPrefabFolder = "Prefabs/Views/";
    private const float sDesignWidth = 750;
    private const float sDesignHeight = 1334;

    private static SortedDictionary<int, List<WindowViewInfo>> s_Layers = new SortedDictionary<int, List<WindowViewInfo>>();

    public static Vector2 GetDesignResolution()
    {
        return new Vector2(sDesignWidth, sDesignHeight);
    }

    /// <summary>
    /// Opens the view on top of the layer and returns it before its Start runs. The view below
    /// gets ViewDidDisappear. realTime and the last three arguments have no effect here.
    /// </summary>
    public static GameObject ShowView(string viewName, int layer = (int)WindowLayerV2.Window, bool realTime = false, bool p4 = true, bool p5 = true, int p6 = 0)
    {
        GameObject prefab = Resources.Load<GameObject>(sViewPrefabFolder + viewName);
        if (prefab == null)
        {
            Debug.LogError("WindowManagerV2: no view prefab " + sViewPrefabFolder + viewName);
            return null;
        }
        List<WindowViewInfo> stack = GetStack(layer);
        WindowViewInfo covered = stack.Count > 0 ? stack[stack.Count - 1] : null;

        GameObject view = Instantiate(prefab);
        view.name = viewName;
        view.GetComponent<RectTransform>().sizeDelta = GetDesignResolution();
        WindowViewInfo info = new WindowViewInfo(viewName, view);
        stack.Add(info);

        if (covered != null && covered.Controller != null)
        {
            covered.Controller.ViewDidDisappear(info);
        }
        return view;
    }

    public static GameObject ShowPopUpView(string viewName)
    {
        return ShowView(viewName, (int)WindowLayerV2.Popup);
    }

    /// <summary>
    /// Closes the topmost view of all layers: a popup before any window.
    /// </summary>
    public static void CloseView()
    {
        foreach (KeyValuePair<int, List<WindowViewInfo>> layer in s_Layers)
        {
            if (GetStack(layer.Key).Count > 0)
            {
                CloseView(layer.Key);
                return;
            }
        }
    }

    /// <summary>
    /// Closes the top view of the layer; the view uncovered gets ViewIsUncovered, then
    /// ViewDidAppear.
    /// </summary>
    public static void CloseView(int layer)
    {
        List<WindowViewInfo> stack = GetStack(layer);
        if (stack.Count == 0)
        {
            return;
        }
        WindowViewInfo closed = PopTop(stack);
        UncoverTop(stack, closed);
    }

    public static void CloseWindow(int layer)
    {
        CloseView(layer);
    }

    /// <summary>
    /// Closes the views above viewName in the layer. Nothing closes when the view is absent.
    /// </summary>
    public static void CloseToView(string viewName, int layer = (int)WindowLayerV2.Window)
    {
        int index = GetViewIndex(viewName, layer);
        if (index < 0)
        {
            Debug.LogWarning("WindowManagerV2: CloseToView found no view " + viewName);
            return;
        }
        List<WindowViewInfo> stack = GetStack(layer);
        if (index == stack.Count - 1)
        {
            return;
        }
        WindowViewInfo closed = null;
        while (stack.Count - 1 > index)
        {
            closed = PopTop(stack);
        }
        UncoverTop(stack, closed);
    }

    /// <summary>
    /// The view on top of the layer; an info without name or view when the layer is empty.
    /// </summary>
    public static WindowViewInfo GetTopView(int layer = (int)WindowLayerV2.Window)
    {
        List<WindowViewInfo> stack = GetStack(layer);
        return stack.Count > 0 ? stack[stack.Count - 1] : new WindowViewInfo(null, null);
    }

    /// <summary>
    /// Position of the view in the layer's stack counted from the bottom, or -1 when absent.
    /// </summary>
    public static int GetViewIndex(string viewName, int layer = (int)WindowLayerV2.Window)
    {
        List<WindowViewInfo> stack = GetStack(layer);
        for (int i = stack.Count - 1; i >= 0; i--)
        {
            if (stack[i].Name == viewName)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The view of the layer at index, counted from the top when fromTop, else from the bottom;
    /// null when there is none.
    /// </summary>
    public static GameObject GetWindow(int layer, bool fromTop, int index)
    {
        List<WindowViewInfo> stack = GetStack(layer);
        int position = fromTop ? stack.Count - 1 - index : index;
        return position >= 0 && position < stack.Count ? stack[position].View : null;
    }

    /// <summary>
    /// The layer's stack, without the views destroyed by other means.
    /// </summary>
    private static List<WindowViewInfo> GetStack(int layer)
    {
        List<WindowViewInfo> stack;
        if (!s_Layers.TryGetValue(layer, out stack))
        {
            stack = new List<WindowViewInfo>();
            s_Layers.Add(layer, stack);
        }
        stack.RemoveAll(info => info.View == null);
        return stack;
    }

    private static WindowViewInfo PopTop(List<WindowViewInfo> stack)
    {
        WindowViewInfo closed = stack[stack.Count - 1];
        stack.RemoveAt(stack.Count - 1);
        if (closed.Controller != null)
        {
            closed.Controller.ViewWillClose();
        }
        Destroy(closed.View);
        return closed;
    }

    private static void UncoverTop(List<WindowViewInfo> stack, WindowViewInfo closed)
    {
        if (stack.Count == 0)
        {
            return;
        }
        WindowViewController uncovered = stack[stack.Count - 1].Controller;
        if (uncovered != null)
        {
            uncovered.ViewIsUncovered(closed);
            uncovered.ViewDidAppear(closed);
        }
    }
}
