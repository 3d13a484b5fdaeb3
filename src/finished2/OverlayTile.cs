/*
 * One clickable tile that MapManager lays over a map cell. SetSprite shows the sprite of a grid
 * value, taken from the prefab's list at that value's index. ShowTile and HideTile make the tile
 * fully opaque or fully transparent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace finished2
{
    public class OverlayTile : MonoBehaviour
    {
        //the cell of the tilemap this overlay sits on
        public Vector3Int gridLocation;

        //one sprite for each grid value, indexed by that value
        public List<Sprite> sprites;

        /// <summary>
        /// The grid values GameManager writes: grass, then for each player n its crop planted
        /// (3n - 1), growing (3n) and ripe (3n + 1).
        /// </summary>
        public enum OverlayType
        {
            Grass = 1,
            PlantedPlayer1 = 2,
            GrowingPlayer1 = 3,
            RipePlayer1 = 4,
            PlantedPlayer2 = 5,
            GrowingPlayer2 = 6,
            RipePlayer2 = 7,
            PlantedPlayer3 = 8,
            GrowingPlayer3 = 9,
            RipePlayer3 = 10,
            PlantedPlayer4 = 11,
            GrowingPlayer4 = 12,
            RipePlayer4 = 13
        }

        public void SetSprite(OverlayType type)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = sprites[(int)type];
        }

        public void ShowTile()
        {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        }

        public void HideTile()
        {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        }
    }
}
