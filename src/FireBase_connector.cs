/*
 * Mirrors game state to the Firebase Realtime Database under the game key stored in PlayerPrefs
 * "ID". The flattened grid goes to ID/game/world, all players to ID/players/<index>, and the
 * joined client's own player to ID/player-non-local/1. Uploads start writes without awaiting them.
 * Each read method starts a coroutine that waits for its query and then fills a shared field
 * (Grid, players or player_data), while the method itself returns that field at once, holding what
 * the last completed read left there.
 */
using UnityEngine;
using Firebase.Database;
using System;
using System.Collections;
using System.Collections.Generic;

public class Firebase_connector : MonoBehaviour
{
    DatabaseReference DataBase_ref;
    /// <summary>
    /// Filled in place by ReadWaitWorld; Download_world hands out this same array.
    /// </summary>
    public int[,] Grid = new int[20,20];
    Player_struct player_data;
    world_struct world;
    private ArrayList players = new ArrayList();
    private string ID;

    // Start is called before the first frame update
    void Start()
    {
        // Stays null until the first ReadWait completes; GameManager checks for null before using
        // it.
        player_data =  null;
        DataBase_ref = FirebaseDatabase.DefaultInstance.RootReference;
        // Game key that Lobby_manager writes before loading the game scene; every path below is
        // rooted at it.
        ID = PlayerPrefs.GetString("ID");
    }

    /// <summary>
    /// Only exceptions thrown while serializing or starting a write reach the catch; the writes are
    /// not awaited, so true means they were issued.
    /// </summary>
    public bool Upload_world(int[,] Grid, ArrayList players, int nr_players){
        try
        {
            world = new world_struct(Grid);
            string json = JsonUtility.ToJson(world);
            DataBase_ref.Child(ID).Child("game")
                .SetRawJsonValueAsync(json);


            // One node per player index, 0 to nr_players-1, each holding that Player_struct's
            // public fields.
            for(int i = 0; i < nr_players; i++){
                string json_player = JsonUtility.ToJson(players[i]);
                DataBase_ref.Child(ID).Child("players").Child($"{i}")
                .SetRawJsonValueAsync(json_player);
            }
            
        }
        catch
        {
            print("Error in database upload() in Firebase.cs");
            return false;
        }

        return true;
    }

        public bool Upload_player(Player_struct player){
        try
        {
            string json = JsonUtility.ToJson(player);
            // The caller's own player always goes to slot 1 of this node, whatever its player
            // number; ReadWait reads it back on the host.
            DataBase_ref.Child(ID).Child("player-non-local").Child("1")
                .SetRawJsonValueAsync(json);
        }
        catch
        {
            print("Error in database upload() in Firebase.cs");
            return false;
        }

        return true;
    }

    public int[,] Download_world(){
        StartCoroutine(ReadWaitWorld());
        return Grid;
    }

    public IEnumerator ReadWaitWorld(){
        var user_data_json = DataBase_ref.Child(ID).Child("game").Child("world")
        .GetValueAsync();
        // WaitUntil re-checks the task once per frame, so the parsing below happens in a later
        // frame than Download_world's return.
        yield return new WaitUntil(predicate: () => user_data_json.IsCompleted);
        if(user_data_json != null){
            var snapshot = user_data_json.Result;
            for (int i = 0; i < 20; i++){
                for (int j = 0; j < 20; j++){
                    // Row-major keys match world_struct: row 2, column 3 is key 2*20+3 = "43".
                    Grid[i,j] = Int32.Parse(snapshot.Child($"{i*20+j}").Value.ToString());
                } 
            }       
        }
    }

    public ArrayList ReadPlayers(){
        StartCoroutine(ReadWaitPlayers());
        return players;
    }

    public IEnumerator ReadWaitPlayers(){
        var user_data_json = DataBase_ref.Child(ID).Child("players")
        .GetValueAsync();
        yield return new WaitUntil(predicate: () => user_data_json.IsCompleted);
        // Cleared only after the query finishes, then refilled with exactly four entries in index
        // order.
        players.Clear();
        if(user_data_json != null){
            var snapshot = user_data_json.Result;
            for(int i= 0; i < 4; i++){
                // Child names match the public field names JsonUtility wrote in Upload_world.
                int player_nr = Int32.Parse(snapshot.Child($"{i}").Child("_player_nr").Value.ToString());
                string type = snapshot.Child($"{i}").Child("type").Value.ToString();
                int posx = Int32.Parse(snapshot.Child($"{i}").Child("posx").Value.ToString());
                int posy = Int32.Parse(snapshot.Child($"{i}").Child("posy").Value.ToString());
                int nr_seeds = Int32.Parse(snapshot.Child($"{i}").Child("nr_seeds").Value.ToString());
                int nr_crops = Int32.Parse(snapshot.Child($"{i}").Child("nr_crops").Value.ToString());
                string action = snapshot.Child($"{i}").Child("action").Value.ToString();
                Player_struct dat = new Player_struct(player_nr, type, posx, posy, nr_seeds, nr_crops, action);
                players.Add(dat);
            }
        }
    }


    public Player_struct Read(){
        StartCoroutine(ReadWait());
        return player_data;
    }

    public IEnumerator ReadWait(){
        var user_data_json = DataBase_ref.Child(ID).Child("player-non-local")
        .Child("1").GetValueAsync();
        yield return new WaitUntil(predicate: () => user_data_json.IsCompleted);
        if(user_data_json != null){
            var snapshot = user_data_json.Result;
            int player_nr = Int32.Parse(snapshot.Child("_player_nr").Value.ToString());
            string type = snapshot.Child("type").Value.ToString();
            int posx = Int32.Parse(snapshot.Child("posx").Value.ToString());
            int posy = Int32.Parse(snapshot.Child("posy").Value.ToString());
            int nr_seeds = Int32.Parse(snapshot.Child("nr_seeds").Value.ToString());
            int nr_crops = Int32.Parse(snapshot.Child("nr_crops").Value.ToString());
            string action = snapshot.Child("action").Value.ToString();
            player_data = new Player_struct(player_nr, type, posx, posy, nr_seeds, nr_crops, action);

        }
    }


    /// <summary>
    /// Flattens the 20x20 grid row by row into 400 ints, because JsonUtility does not serialize
    /// multidimensional arrays; the result is written as {"world":[...]}.
    /// </summary>
    public class world_struct{
        public int[] world = new int[400];
        public world_struct(int[,] Grid){
            for(int i = 0; i < 20; i++){
                for(int j = 0; j < 20; j++){
                    world[i*20+j] = Grid[i,j];
                }
            }
        }
    }

}
