/*
 * Follows the mouse with a cursor sprite placed on the topmost overlay tile under it. The first
 * click on a tile spawns a character and records that tile. After that the character drifts a
 * small random step every frame. Later clicks hide the clicked tile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace finished2
{
    public class SimpleAI : MonoBehaviour
    {
        public GameObject cursor;
        public float speed;
        public GameObject characterPrefab;
        Vector3 move = new Vector3(0f, 0f, 0f);

        CharacterInfo character;
        List<OverlayTile> path;

        /// <summary>
        /// Set only after the character is spawned, so MoveAlongPath never runs with a null
        /// character.
        /// </summary>
        private bool AllowedToMove;

        private void LateUpdate()
        {
            var focusedTileHit = GetFocusedOnTile();

            
            if (focusedTileHit.HasValue)
            {
                OverlayTile overlayTile = focusedTileHit.Value.collider.gameObject.GetComponent<OverlayTile>();


                cursor.transform.position = overlayTile.transform.position;
                // One above the tile's sorting order, so the cursor draws over the tile.
                cursor.GetComponent<SpriteRenderer>().sortingOrder = overlayTile.transform.GetComponent<SpriteRenderer>().sortingOrder + 1;




                if (Input.GetMouseButtonDown(0))
                {
                    overlayTile.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);


                    //first selection of the character o that tile
                    if (character == null)
                    {
                        // The instance keeps the prefab's own position; only standingOnTile
                        // records the clicked tile.
                        character = Instantiate(characterPrefab).GetComponent<CharacterInfo>();

                        character.standingOnTile = overlayTile;
                        AllowedToMove = true;
                    }
                    //after initaial and second click..first unhighlitght the charecter tile
                    else
                    {
                        overlayTile.HideTile();
                    }
                    
                }
            }
            //checking allowd to move then call move along path
            if (AllowedToMove)
            {
                MoveAlongPath();
            }

        }
        private void MoveAlongPath()
        {
            // Each frame picks a target up to one unit away on x and y and moves at most one step
            // toward it; with speed 2 and a 0.02 s frame, the step is 0.04 units.
            var step = speed * Time.deltaTime;

            //moving verticl coordinates accordingly
            float zIndex = character.transform.position.z;

            move = character.transform.position + new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1f, 1f), 0);
            character.transform.position = Vector2.MoveTowards(character.transform.position, move, step);
            // Vector2.MoveTowards drops z, so the saved zIndex is written back to keep the
            // character's depth.
            character.transform.position = new Vector3(character.transform.position.x, character.transform.position.y, zIndex);
        }

        private static RaycastHit2D? GetFocusedOnTile()
        {
            //this function returns highlighted or overlayed tile
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A raycast with a zero direction returns every 2D collider at the mouse point; the
            // hit with the largest z is taken, and null means the mouse is over no collider.
            RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(mousePos.x, mousePos.y), Vector2.zero);

            if (hits.Length > 0)
            {
                return hits.OrderByDescending(i => i.collider.transform.position.z).First();
            }
            return null;
        }
    }

}
