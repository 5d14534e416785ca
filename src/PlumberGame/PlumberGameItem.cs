using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PlumberGame
{
    /// <summary>
    /// One piece on the board (the component of the "Gameitem/Road{RoadsId}_0" prefabs). A tap
    /// turns it a quarter turn, then raises CheckConnect (the water is traced again) and CheckWin,
    /// which reads the colours that trace set.
    /// </summary>
    public class PlumberGameItem : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Openings joined by each channel of a piece at Rotate 0, by RoadsId, two per channel: 1
        /// source and 2 exit (one opening), 3 straight, 4 T that splits the water, 5 corner, 6
        /// crossroads, 7 two corners.
        /// </summary>
        private static readonly int[][] s_Channels =
        {
            null,
            new int[] { 0, 0 },
            new int[] { 0, 0 },
            new int[] { 0, 2 },
            new int[] { 0, 1, 0, 3, 1, 3 },
            new int[] { 0, 1 },
            new int[] { 0, 2, 1, 3 },
            new int[] { 0, 1, 2, 3 },
        };

        public ItemCongfig Road;
        public int index;
        /// <summary>
        /// Set when a hint has turned the piece to the solution; the piece then stays put.
        /// </summary>
        public bool isCurrent;
        public List<Outlet> OutLetPairs = new List<Outlet>();
        public event Action CheckWin;
        public event Action CheckConnect;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Sources and exits are fixed, as is a piece a hint has placed.
            if (Road.RoadsId == 1 || Road.RoadsId == 2 || isCurrent)
            {
                return;
            }
            ItemRotated(() => { }, 1);
            CheckConnect();
            CheckWin();
        }

        /// <summary>
        /// Builds the channels from RoadsId and Rotate: each opening turns by Rotate, (o + Rotate) % 4.
        /// </summary>
        public void setOutletPairs()
        {
            int[] ends = s_Channels[Road.RoadsId];
            OutLetPairs = new List<Outlet>();
            for (int i = 0; i < ends.Length; i += 2)
            {
                OutLetPairs.Add(new Outlet((ends[i] + Road.Rotate) % 4, (ends[i + 1] + Road.Rotate) % 4));
            }
        }

        /// <summary>
        /// True when the piece lies as the solution's rotation, or as one that looks the same: a
        /// half turn of a straight, a crossroads or two corners.
        /// </summary>
        public bool checkRightRotation(int solvedRotate)
        {
            int period = (Road.RoadsId == 3 || Road.RoadsId == 6 || Road.RoadsId == 7) ? 2 : 4;
            return (Road.Rotate - solvedRotate) % period == 0;
        }

        /// <summary>
        /// Quarter turns that take the rotation cur to target.
        /// </summary>
        public int GetRotateNum(int cur, int target)
        {
            return (target - cur + 4) % 4;
        }

        /// <summary>
        /// Turns the piece by times quarter turns at once, then shows the turn and calls onDone.
        /// </summary>
        public void ItemRotated(Action onDone, int times)
        {
            Road.Rotate = (Road.Rotate + times) % 4;
            setOutletPairs();
            transform.DOLocalRotate(Road.Rotation, 0.1f * times, RotateMode.Fast).OnComplete(() =>
            {
                transform.localRotation = Quaternion.Euler(Road.Rotation);
                onDone();
            });
        }

        public void ResetOutletColor()
        {
            foreach (var outlet in OutLetPairs)
            {
                outlet.Color = 0;
            }
        }

        /// <summary>
        /// Adds the car's waypoints through this piece: the opening it enters by, the centre and,
        /// unless it is an exit, the opening it leaves by.
        /// </summary>
        public void GetOutletPair(int inOutlet, List<Vector3> outletPath, int outOutlet)
        {
            outletPath.Add(OutletPosition(inOutlet));
            outletPath.Add(transform.position);
            if (outOutlet != inOutlet)
            {
                outletPath.Add(OutletPosition(outOutlet));
            }
        }

        private Vector3 OutletPosition(int outlet)
        {
            // Outlet 0 faces the next row, which the board draws above (see GetNextBlockByOutlet).
            Vector2 half = GetComponent<RectTransform>().sizeDelta / 2;
            Vector3[] sides = { new Vector3(0, half.y, 0), new Vector3(-half.x, 0, 0), new Vector3(0, -half.y, 0), new Vector3(half.x, 0, 0) };
            return transform.position + sides[outlet];
        }

        /// <summary>
        /// The opening of the neighbour that faces outlet.
        /// </summary>
        public static int GetJointOutlet(int outlet)
        {
            return (outlet + 2) % 4;
        }
    }
}
