/*
 * Mirrors game state held by the GameManager component onto the tile map and four characters, and
 * runs the round timer. Start reads the grid and the four player records, then spawns each
 * character on the map tile whose key equals that player's position. Every frame, Update counts
 * down, re-reads the grid and players, refreshes the seed labels, recolours every overlay tile
 * from its grid value and moves each character to its player's tile. When the timer runs out, it
 * loads the Questionair scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TMPro;
using UnityEngine.SceneManagement;

namespace finished2
{
    public class VisualConnect : MonoBehaviour
    {



        public float speed;

        /// <summary>
        /// Seed counters for players 1–4, refreshed on every Update.
        /// </summary>
        public TextMeshProUGUI seed1;
        public TextMeshProUGUI seed2;
        public TextMeshProUGUI seed3;
        public TextMeshProUGUI seed4;

        GameObject overlayPrefab;
        public GameObject GameManager;

        public GameObject GridObject;
        /// <summary>
        /// Grid values indexed [x, y] by tile key; each value is cast to OverlayTile.OverlayType to
        /// pick that tile's sprite.
        /// </summary>
        private int[,] Grid;
        

        public GameObject characterPrefab1;
        public GameObject characterPrefab2;
        public GameObject characterPrefab3;
        public GameObject characterPrefab4;

        CharacterInfo character1;
        CharacterInfo character2;
        CharacterInfo character3;
        CharacterInfo character4;

        Player_struct player1;
        Player_struct player2;
        Player_struct player3;
        Player_struct player4;
        /// <summary>
        /// Needs MapManager.Instance.map to be built already, since it walks every entry. Map keys
        /// are unique, so each character is created at most once, and a player whose position
        /// matches no key gets no character.
        /// </summary>
        private void Start()
        {
            Grid = GameManager.GetComponent<GameManager>().Grid2;
            player1 = GameManager.GetComponent<GameManager>().player1;
            player2 = GameManager.GetComponent<GameManager>().player2;
            player3 = GameManager.GetComponent<GameManager>().player3;
            player4 = GameManager.GetComponent<GameManager>().player4;

            foreach (KeyValuePair<Vector2Int, OverlayTile> tile in MapManager.Instance.map)
            {
                if (tile.Key[0] == player1.posx)
                {
                    if (tile.Key[1] == player1.posy)
                    {
                        character1 = Instantiate(characterPrefab1).GetComponent<CharacterInfo>();
                        PositionCharacter1OnLine(tile.Value);
                        character1.standingOnTile = tile.Value;
                    }
                }
                if (tile.Key[0] == player2.posx)
                {
                    if (tile.Key[1] == player2.posy)
                    {
                        character2 = Instantiate(characterPrefab2).GetComponent<CharacterInfo>();
                        PositionCharacter2OnLine(tile.Value);
                        character2.standingOnTile = tile.Value;
                    }
                }
                if (tile.Key[0] == player3.posx)
                {
                    if (tile.Key[1] == player3.posy)
                    {
                        character3 = Instantiate(characterPrefab3).GetComponent<CharacterInfo>();
                        PositionCharacter3OnLine(tile.Value);
                        character3.standingOnTile = tile.Value;
                    }
                }
                if (tile.Key[0] == player4.posx)
                {
                    if (tile.Key[1] == player4.posy)
                    {
                        character4 = Instantiate(characterPrefab4).GetComponent<CharacterInfo>();
                        PositionCharacter4OnLine(tile.Value);
                        character4.standingOnTile = tile.Value;
                    }
                }



                
                    

                
            }

        }
        /// <summary>
        /// Round length in seconds, counted down by Update.
        /// </summary>
        public float timeremaining = 300f;
        public TextMeshProUGUI timeremaining_Text;

        private void Update()
        {
           
            if (timeremaining > 0)
            {
                timeremaining -= Time.deltaTime;
                float minutes = Mathf.FloorToInt(timeremaining / 60);
                float seconds = Mathf.FloorToInt(timeremaining % 60);

                // Example: with 125.4 s left, minutes is 2 and seconds is floor(5.4) = 5, which
                // this branch pads to "2:05".
                if (seconds<10)
                {
                    timeremaining_Text.text = "Time Remaining = "+minutes.ToString() + ":0" + seconds.ToString();
                }
                else
                {
                    timeremaining_Text.text = "Time Remaining = " + minutes.ToString() + ":" + seconds.ToString();
                }



            }
            else
            {
                // Runs on every frame once time is up, until the scene change takes effect;
                // LoadSceneMode.Single replaces the current scene.
                SceneManager.LoadScene("Questionair", LoadSceneMode.Single);

            }

            // Fetched again every frame so that these fields track GameManager's latest grid,
            // positions and seed counts.
            Grid = GameManager.GetComponent<GameManager>().Grid2;
            player1 = GameManager.GetComponent<GameManager>().player1;
            player2 = GameManager.GetComponent<GameManager>().player2;
            player3 = GameManager.GetComponent<GameManager>().player3;
            player4 = GameManager.GetComponent<GameManager>().player4;
            // Each label shows the count from the player record read just above, for example
            // "Seeds:3".
            seed1.text = "Seeds:" + player1.nr_seeds.ToString();
            seed2.text = "Seeds:" + player2.nr_seeds.ToString();
            seed3.text = "Seeds:" + player3.nr_seeds.ToString();
            seed4.text = "Seeds:" + player4.nr_seeds.ToString();

            foreach (KeyValuePair<Vector2Int, OverlayTile> tile in MapManager.Instance.map)
            {
                // A tile key outside Grid's bounds, such as a negative coordinate, throws here;
                // the empty catch then skips the rest of that tile for this frame, including any
                // character placement on it.
                try
                {
                    // Example: a grid value of 2 at [3, 4] selects the OverlayType whose
                    // underlying value is 2 for the tile keyed (3, 4).
                    OverlayTile.OverlayType overlayType = (OverlayTile.OverlayType)Grid[tile.Key[0], tile.Key[1]];
                    tile.Value.SetSprite(overlayType);
                    tile.Value.ShowTile();
                    if (tile.Key[0] == player1.posx)
                    {
                        if (tile.Key[1] == player1.posy)
                        {
                            PositionCharacter1OnLine(tile.Value);
                            character1.standingOnTile = tile.Value;
                        }
                    }
                    
                if (tile.Key[0] == player2.posx)
                {
                    if (tile.Key[1] == player2.posy)
                    {
                        PositionCharacter2OnLine(tile.Value);
                        character2.standingOnTile = tile.Value;
                    }
                }
                if (tile.Key[0] == player3.posx)
                {
                    if (tile.Key[1] == player3.posy)
                    {
                        PositionCharacter3OnLine(tile.Value);
                        character3.standingOnTile = tile.Value;
                    }
                }
                if (tile.Key[0] == player4.posx)
                {
                    if (tile.Key[1] == player4.posy)
                    {
                        PositionCharacter4OnLine(tile.Value);
                        character4.standingOnTile = tile.Value;
                    }
                }
                }
                catch
                {

                }

            }
        }


        
        /// <summary>
        /// Places the character at its tile's x and z, with y raised by 0.0001, and sorts it three
        /// above the tile, one above characters 2–4, so character 1 draws on top when characters
        /// share a tile.
        /// </summary>
        private void PositionCharacter1OnLine(OverlayTile tile)
        {
            character1.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y + 0.0001f, tile.transform.position.z);
            character1.GetComponent<SpriteRenderer>().sortingOrder = tile.GetComponent<SpriteRenderer>().sortingOrder + 3;
            character1.standingOnTile = tile;
        }
        /// <summary>
        /// Same placement as character 1, but sorted two above the tile.
        /// </summary>
        private void PositionCharacter2OnLine(OverlayTile tile)
        {
            character2.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y + 0.0001f, tile.transform.position.z);
            character2.GetComponent<SpriteRenderer>().sortingOrder = tile.GetComponent<SpriteRenderer>().sortingOrder + 2;
            character2.standingOnTile = tile;
        }
        private void PositionCharacter3OnLine(OverlayTile tile)
        {
            character3.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y + 0.0001f, tile.transform.position.z);
            character3.GetComponent<SpriteRenderer>().sortingOrder = tile.GetComponent<SpriteRenderer>().sortingOrder + 2;
            character3.standingOnTile = tile;
        }
        private void PositionCharacter4OnLine(OverlayTile tile)
        {
            character4.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y + 0.0001f, tile.transform.position.z);
            character4.GetComponent<SpriteRenderer>().sortingOrder = tile.GetComponent<SpriteRenderer>().sortingOrder + 2;
            character4.standingOnTile = tile;
        }
    }
}
