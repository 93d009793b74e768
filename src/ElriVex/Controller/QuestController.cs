/*
 * Draws quest guidance on the map from the last quest update: lines that join a chain of buildings
 * and a light over one building. The update is kept, so when the location manager sets a new
 * origin the markers are torn down and rebuilt. Nothing is drawn while the player is in a dungeon.
 */
using System.Collections.Generic;
using ElriVex.Command;
using GoShared;
using UnityEngine;
using Util;

namespace ElriVex.Controller
{
    public class QuestController : MonoBehaviour
    {
        public GameObject ConnectRay;
        public GameObject BuildingLighting;
        private GameObject _highlight;
        private FQuestUpdate _update;
        /// <summary>
        /// Line objects created by DrawLine; Clear destroys all of them before each redraw.
        /// </summary>
        private readonly List<GameObject> _path = new List<GameObject>();

        private void Start()
        {
            GameContext.i.locationManager.onOriginSet.AddListener(OnOriginSet);
        }

        private void OnOriginSet(Coordinates currentLocation)
        {
            UpdateQuest();
        }

        public void UpdateQuest()
        {
            if (_update != null)
            {
                OnQuestUpdate(_update);
            }
        }

        public void OnQuestUpdate(FQuestUpdate update)
        {
            // The update is stored before the dungeon check, so a later UpdateQuest can draw it
            // once the player is out of the dungeon.
            _update = update;

            Clear();

            if (UserProfile.avaUpdate.InDungeon)
            {
                return;
            }

            if (update.path != null)
            {
                ShowChainOfBuildings(update.path);
            }
            if (update.highlightBuilding != null)
            {
                HighlightBuilding(update.highlightBuilding);
            }
        }

        private void Clear()
        {
            if (_highlight != null)
            {
                Destroy(_highlight);
            }

            foreach (GameObject line in _path)
            {
                Destroy(line);
            }
            _path.Clear();
        }

        public void ShowChainOfBuildings(List<IdAndCoords> path)
        {
            if (path == null)
            {
                return;
            }
            // A path of n buildings gives n - 1 segments between neighbours, so zero or one
            // building draws nothing.
            for(int i = 0; i < path.Count - 1; i++)
            {
                Vector3 from = path[i].coords.toGroundLevel().convertCoordinateToVector();
                Vector3 to = path[i + 1].coords.toGroundLevel().convertCoordinateToVector();
                DrawLine(from, to);
            }
        }

        private void DrawLine(Vector3 start, Vector3 end)
        {
            // The prefab is turned from its forward axis to the segment direction, stretched on z
            // to the segment length and raised to height 3; for points 10 apart the z scale is 10.
            Quaternion quaternion = Quaternion.FromToRotation(Vector3.forward, end - start);
            Vector3 position = start;
            position.y = 3f;
            
            GameObject line = Instantiate(ConnectRay); 
            line.name = "connect-line";
            line.transform.localScale = new Vector3(5, 5, Vector3.Distance(start, end));
            line.transform.localRotation *= quaternion;
            line.transform.localPosition = position;
            // Parenting comes after positioning, and assigning transform.parent this way keeps the
            // world pose.
            line.transform.parent = transform;
            
            _path.Add(line);
        }

        public void HighlightBuilding(IdAndCoords idAndCoords)
        {
            Coordinates coordinates = new Coordinates(idAndCoords.coords.latitude, idAndCoords.coords.longitude, 0);
            DrawHighlight(coordinates.convertCoordinateToVector(5f));
        }

        private void DrawHighlight(Vector3 pos)
        {
            _highlight = Instantiate(BuildingLighting);
            _highlight.name = "highlight-" + pos;
            _highlight.transform.localPosition = pos;
            _highlight.transform.parent = transform;
        }
    }
}
