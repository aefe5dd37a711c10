/*
 * Groups the spawned scene objects of one map segment (fixture props, map pieces and areas) with
 * that segment's index and offset, so MapView can shift the whole group at once when the segment
 * is reused further along the track. MapView fills it while building, then later reads it back and
 * rewrites offsetLenght after each move.
 */
using System.Collections.Generic;
using UnityEngine;

    public class MapViewItem
    {
        public long offsetLenght
        {
            get { return mOffsetLenght; }
            set { mOffsetLenght = value; }
        }
        /// <summary>
        /// Z offset at which the grouped objects currently sit. MapView.MoveMapView subtracts it
        /// from the new segment offset to get the shift distance, then stores the new offset here.
        /// </summary>
        private long mOffsetLenght;
        private int mIndex;
        private List<PropEditModel> mFixtruePropList = new List<PropEditModel>();
        private List<MapEditModel> mMapObjectList = new List<MapEditModel>();
        private List<AreaEditModel> mAreaObjectList = new List<AreaEditModel>();
        public MapViewItem(long offsetLenght,int index)
        {
            this.mOffsetLenght = offsetLenght;
            this.mIndex = index;
        }
        public int index
        {
            get { return this.mIndex; }
        }
        public void AddFixtrueProp(PropEditModel propEdit)
        {
            mFixtruePropList.Add(propEdit);
        }
        public void AddMapObject(MapEditModel mapEdit)
        {
            this.mMapObjectList.Add(mapEdit);
        }
        public void AddAreaObject(AreaEditModel areaEdit)
        {
            this.mAreaObjectList.Add(areaEdit);
        }
        /// <summary>
        /// Builds a new list on each call, in the order fixture props, map objects, areas.
        /// MoveMapView shifts every object it returns.
        /// </summary>
        public IEnumerable<GameObject> GetAllGameObject()
        {
            List<GameObject> goList = new List<GameObject>();
            foreach (PropEditModel model in mFixtruePropList)
            {
                goList.Add(model.gameObject);
            }
            foreach (MapEditModel model in mMapObjectList)
            {
                goList.Add(model.gameObject);
            }
            foreach (AreaEditModel model in mAreaObjectList)
            {
                goList.Add(model.gameObject);
            }
            return goList;
        }
        public IEnumerable<PropEditModel> GetFixtruePropList()
        {
            return mFixtruePropList;
        }
    }
