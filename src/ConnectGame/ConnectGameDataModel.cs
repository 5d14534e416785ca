/*
 * Holds one puzzle level as read from a JSON line: grid size and dimensions plus lists of edges
 * and solution paths.
 */
using System.Collections.Generic;  
namespace ConnectGame
{
	public class ConnectGameDataModel {  
		public int size;
		public int widthNum;
		public int heightNum;
		public List<List<int> > edgeList;
		public List<List<int> > successPathList;

		//构造方法  
		public ConnectGameDataModel(){
			this.edgeList = new List<List<int> >();
			this.successPathList = new List<List<int> >();
		}
	}  
}
