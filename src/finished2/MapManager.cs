/*
 * Builds a lookup from each 2D grid cell to one clickable overlay tile laid over the isometric
 * tilemaps under this object. Tilemaps are scanned from highest to lowest sorting order and each
 * cell from highest z down. The first tile found at an (x, y) claims that key, so the topmost tile
 * wins. Example: if tilemaps at orders 2 and 1 both have a tile at (3, 4), only the order-2 tile
 * gets an overlay. Other scripts reach the map through the static Instance, which Awake sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace finished2
{
    public class MapManager : MonoBehaviour
    {
        // use of singleton pattern
        private static MapManager _instance;
        public static MapManager Instance { get { return _instance; } }

        public GameObject overlayPrefab;
        public GameObject overlayContainer;

        //this is dict in which evry tile will store as a node with info
        public Dictionary<Vector2Int, OverlayTile> map;

        public bool ignoreBottomTiles;


        /// <summary>
        /// Keeps the first instance; any later MapManager destroys its own GameObject, so Instance
        /// always refers to one map.
        /// </summary>
        private void Awake()
        {
            //checking if instance is null then set instance to this
            if (_instance != null && _instance != this)
            {
                Destroy(this.gameObject);
            }
            else
            {
                _instance = this;
            }
        }
        //called on 0th frame
        private void Start()
        {
            // taking all the tilemaps in a list  ..Gettinng and sorting through tile renderer order
            var tilemaps = gameObject.transform.GetComponentsInChildren<Tilemap>().OrderByDescending(x => x.GetComponent<TilemapRenderer>().sortingOrder);


            // Rebuilt from scratch each time Start runs, so it holds only overlays created in this
            // pass.
            map = new Dictionary<Vector2Int, OverlayTile>();
            //itterating through each tilemap
            foreach (var tm in tilemaps)
            {
                //framing all boundaries.  note in this boundry we store our tilemap info with coordinates
                BoundsInt bounds = tm.cellBounds;

                //here we are transver through tile map bounds ..i.e. itterate through each cell in tilemap

                for (int z = bounds.max.z; z >= bounds.min.z; z--)
                {
                    //ditterr theough the renderer order of tiles  nxt to bottum most renderer order, there an option to ignor bottum most tiles given int the editor
                    for (int y = bounds.min.y; y < bounds.max.y; y++)
                    {
                        for (int x = bounds.min.x; x < bounds.max.x; x++)
                        {

                            //not adding isto map dictionnary
                            if (z == 0 && ignoreBottomTiles == true)
                            {
                                continue;
                            }

                            var tileLocation = new Vector3Int(x, y, z);
                            // The key drops z, so tiles stacked at different heights in one column
                            // share a single entry; because the z loop runs downward, the highest
                            // tile claims it and the ContainsKey check skips the rest.
                            var tileKey = new Vector2Int(x, y);
                            //if tile is present at this location, tthen add the tileinfo that is the tile object and its location to dictionary "map"
                            if (tm.HasTile(tileLocation) && !map.ContainsKey(tileKey))
                            {
                                //taking 3d coordinates of tile and instantiating arguments gotin. in arg we gave overlayobj AND ITS PARENT
                                var cellCenter = tm.GetCellCenterWorld(tileLocation);
                                // Each overlay sits at the cell centre raised one unit in z, and
                                // its sorting order is one above its source tilemap's, so it draws
                                // over that tile; a tile from an order-2 tilemap gets an overlay
                                // at order 3.
                                var overlayTile = Instantiate(overlayPrefab, overlayContainer.transform);

                                //shifting overlayTile's Z coordinatesby +1
                                overlayTile.transform.position = new Vector3(cellCenter.x, cellCenter.y, cellCenter.z + 1);
                                //updating the transform position of each tile by itself + 1

                                //this line of code ensure that overlay tile top grid renderer is below the oer tiletop gr renderer
                                //effectively placing overlay directly on the original tile  => overlay on tile 
                                overlayTile.GetComponent<SpriteRenderer>().sortingOrder = tm.GetComponent<TilemapRenderer>().sortingOrder + 1;
                                // Keeps the full 3D cell, including z, while the map key keeps
                                // only x and y.
                                overlayTile.GetComponent<OverlayTile>().gridLocation = tileLocation;

                                //overlaytile base informaatioo in dictioanary

                                map.Add(tileKey, overlayTile.GetComponent<OverlayTile>());
                            }
                        }
                    }
                }
            }
        }
    }
}
