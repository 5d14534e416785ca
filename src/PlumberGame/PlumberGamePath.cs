using System.Collections.Generic;
using UnityEngine;

namespace PlumberGame
{
    /// <summary>
    /// One stretch of water from the source with index pathID: the pieces it runs through and the
    /// waypoints a car drives along.
    /// </summary>
    public class PlumberGamePath
    {
        public int pathID;
        public List<GameObject> path = new List<GameObject>();
        public List<Vector3> Outletpath = new List<Vector3>();

        public PlumberGamePath(int pathID)
        {
            this.pathID = pathID;
        }
    }
}
