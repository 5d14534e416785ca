/*
 * PlumberDataMap is a Unity asset carrying map data as one string. PlumberGameJsonConfig keeps
 * start and solved layouts as integer triples, and PlumbergameConfig keeps the same layouts as
 * ItemCongfig lists with grid width and height. Each ItemCongfig takes its road type, rotation
 * step and color from one triple.
 */
using System.Collections.Generic;
using UnityEngine;
using Piece;

[CreateAssetMenu]
public class PlumberDataMap : ScriptableObject
{
    public string PlumberMapData;
}

namespace PlumberGame
{
    public class PlumbergameConfig
    {
        public List<ItemCongfig> data;
        public List<ItemCongfig> successData;
        public int widthNum;
        public int heightNum;

    }

    public class PlumberGameJsonConfig
    {
        public  List<int[]> data;
        public  List<int[]> successData;
        public int widthNum;
        public int heightNum;
    }

    public class ItemCongfig
    {
        //default down,left,up,right 0,1,2,3
        public int RoadsId;  //1 一字 2L， 3T
        public int Rotate;   //0即为0度，1即为90度，2即为180度，3即为270度 
        public int color;    //红绿蓝 

        /// <summary>
        /// Reads indices 0, 1 and 2 in that order; a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public ItemCongfig(int[] data){
            RoadsId = data[0];
            Rotate = data[1];
            color = data[2];
        }

        public ItemCongfig(ItemCongfig item){
            RoadsId = item.RoadsId;
            Rotate = item.Rotate;
            color = item.color;
        }

        /// <summary>
        /// Each step is a quarter turn about Z: 1 gives 90, 2 gives -180 (same as 180), 3 gives -90
        /// (same as 270); 0 or any other value gives no rotation.
        /// </summary>
        public Vector3 Rotation{
            get {
                if (Rotate == 1) 
                    return new Vector3(0,0,90);
                else if (Rotate == 2) 
                    return new Vector3(0,0,-180);
                else if (Rotate ==3) 
                    return new Vector3(0,0,-90);
                else 
                    return new Vector3(0,0,0);
            }
        }

        public ItemCongfig clone()
        {
            return new ItemCongfig(this);
        }
    }
}
