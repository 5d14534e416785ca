using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ConnectGame;
using PlumberGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// What the tests do as a player would: tap, draw a Connect line, turn Plumber pieces, find an open view,
/// and wait for the HTTP thread.
/// </summary>
public static class Finger
{
    /// <summary>A tap on the object, as the event system sends it.</summary>
    public static void Click(GameObject go)
    {
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>A tap on the component's object.</summary>
    public static void Click(Component c)
    {
        Click(c.gameObject);
    }

    /// <summary>The open view (or any scene object) of that name, else null.</summary>
    public static GameObject View(string name)
    {
        return GameObject.Find(name);
    }

    /// <summary>Starts the program from the start object T (as the host does) and waits until the level view it opens once the sign-in has answered has started.</summary>
    public static GameObject Start<T>(string levelView) where T : MonoBehaviour
    {
        new GameObject(typeof(T).Name).AddComponent<T>();
        WaitFor(() => View(levelView) != null);
        Player.Frames(2);
        return View(levelView);
    }

    /// <summary>Taps each Plumber piece until it lies as the solution; framesBetweenTaps lets each turn finish, stopWhenPassed stops once the view's level has passed.</summary>
    public static void SolvePlumber(GameObject board, int framesBetweenTaps = 0, bool stopWhenPassed = false)
    {
        PlumberGameView gaming = stopWhenPassed ? board.GetComponent<PlumberGameView>() : null;
        foreach (var item in board.GetComponentsInChildren<PlumberGameItem>())
        {
            while (!(stopWhenPassed && gaming.GameHadPass) && !item.checkRightRotation(PlumbergameDataManager.Instance.successdatas[item.index].Rotate))
            {
                Click(item);
                if (framesBetweenTaps > 0)
                {
                    Player.Frames(framesBetweenTaps);
                }
            }
        }
    }

    /// <summary>Turns the open Plumber level's pieces to the solution, one turn at a time, and goes on as Next on the clearance screen does (skipAds: without the ad after a level).</summary>
    public static void PassPlumberLevel(bool skipAds = true)
    {
        SolvePlumber(View("PlumberGamingView"), framesBetweenTaps: 8, stopWhenPassed: true);
        Assert.True(Player.RunUntil(() => View("SlideCarGameClearanceView") != null));
        View("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>().ProcceedToNextGame(skipAds);
        Player.Frames(5);
    }

    /// <summary>Taps the ad-free alert's video button three times, each video paying on the frame after.</summary>
    public static void WatchThreeVideos(Transform alert)
    {
        for (int i = 0; i < 3; i++)
        {
            Click(alert.Find("Container/UnlockButton"));
            Player.Frames(2);
        }
    }

    /// <summary>What the game wrote to the console while act ran.</summary>
    public static string Logged(Action act)
    {
        StringWriter log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return log.ToString();
    }

    /// <summary>A finger pressed on the first cell of path, dragged over the others in turn and lifted; cellAt gives a cell's block.</summary>
    public static void Draw(IList<int> path, Func<int, ConnectGameBlock> cellAt)
    {
        var data = new PointerEventData(EventSystem.current);
        ConnectGameBlock first = cellAt(path[0]);
        first.OnPointerDown(data);
        first.OnBeginDrag(data);
        data.dragging = true;
        for (int i = 1; i < path.Count; i++)
        {
            cellAt(path[i]).OnPointerEnter(data);
        }
        data.dragging = false;
        first.OnPointerUp(data);
        first.OnEndDrag(data);
    }

    /// <summary>Draws each line of the loaded Connect level's solution, the blocks looked up anew per line (of blocks sharing an index, the first if keepFirstBlockPerIndex, else the last).</summary>
    public static void DrawSolution(Transform gamearea, bool keepFirstBlockPerIndex)
    {
        foreach (List<int> path in ConnectGameDataManager.Instance.DataModel.successPathList)
        {
            var cells = new Dictionary<int, ConnectGameBlock>();
            foreach (var block in gamearea.GetComponentsInChildren<ConnectGameBlock>())
            {
                if (!keepFirstBlockPerIndex || !cells.ContainsKey(block.NumIndex))
                {
                    cells[block.NumIndex] = block;
                }
            }
            Draw(path, index => cells[index]);
        }
    }

    /// <summary>Runs frames (with a little wall time for the HTTP thread) until cond holds.</summary>
    public static void WaitFor(Func<bool> cond)
    {
        Assert.True(Player.RunUntil(() =>
        {
            if (cond()) return true;
            Thread.Sleep(2);
            return false;
        }, 5000));
    }
}
