/*
 * Matches two players through the new_game node of the Realtime Database. After start, the client
 * reads the open games for one second. If none is fresh and not full, it creates one under a
 * random key, refreshes its timestamp every 3 s, and loads the game scene as host once the entry
 * reads full. If it found one, it marks it full and keeps polling: it loads as joiner once the
 * host writes a newer timestamp, or resets and searches again after 10 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;
using System;
using System.Globalization;
using UnityEngine.SceneManagement;

public class Lobby_manager : MonoBehaviour
{
    /// <summary>
    /// Set by Lobby_button; cleared after joining and set again by the 10 s reset.
    /// </summary>
    public bool start;
    private bool made_game;
    DatabaseReference DataBase_ref;
    private string ID;
    private float total_time;
    private float total_time_wait;
    private bool found_game;
    private bool done;
    private bool someone_in_game;
    private bool looking_to_join_game;
    /// <summary>
    /// Timestamp seen when the game was found; a different value read later shows the host is still
    /// refreshing.
    /// </summary>
    private string last_copy;
    private bool JOIN;
    private float Time_since_joined;


    

    upload_struct_full struct_full;
    upload_struct_time struct_time;

    /// <summary>
    /// JsonUtility writes this as {"full":...}, so the stored full node holds a child also named
    /// full, which the reads unwrap.
    /// </summary>
    public class upload_struct_full {
        public bool full;
        public upload_struct_full (bool full){
            this.full = full;
        }
    }

    public class upload_struct_time {
        public string time;
        public upload_struct_time (string time){
            this.time = time;
        }
    }






    // Start is called before the first frame update
    void Start()
    {
        DataBase_ref = FirebaseDatabase.DefaultInstance.RootReference;
        
    }


    void open_game_exists(){
        StartCoroutine(ReadWait());
    }

    /// <summary>
    /// Scans every open game; it is started each frame while a search or join is pending, so
    /// several reads can be in flight at once.
    /// </summary>
    public IEnumerator ReadWait(){
        var user_data_json = DataBase_ref.Child("new_game").GetValueAsync();
        yield return new WaitUntil(predicate: () => user_data_json.IsCompleted);
        if(user_data_json != null){
            var snapshot = user_data_json.Result;
            foreach (var child in snapshot.Children){
                // When the node is missing, the ?. chain yields null, so full reads as false and
                // time as null.
                bool full = ((IDictionary<string, object>)child.Child("full").Value)?["full"].ToString() == "True";
                string time = ((IDictionary<string, object>)child.Child("time").Value)?["time"].ToString();
                // JOIN needs the game to be chosen already and a timestamp that differs from the
                // one seen then, meaning the host has refreshed since.
                if(ID == child.Key && found_game && time != last_copy){
                    JOIN = true;
                }

                // Convert.ToDateTime returns DateTime.MinValue for a null string, so an entry with
                // no time looks old and is skipped.
                DateTime time_parsed = Convert.ToDateTime(time, CultureInfo.InvariantCulture);
                if(!found_game){
                    // Both sides write UTC, so a game not refreshed for 10 s is ignored; the first
                    // match ends the scan.
                    double seconds = (DateTime.UtcNow - time_parsed).TotalSeconds;
                        if(!full && seconds < 10){
                            ID = child.Key;
                            print("ID");
                            print(ID);
                            found_game = true;
                            last_copy = time;
                            break;
                        }
                
                }

                


            }   

        }
        done = true;
    
    }



    void Make_game(){
        try
        {
            // The int overload excludes the upper bound, so keys run from ID0 to ID999999999.
            ID = "ID" + UnityEngine.Random.Range(0, 1000000000).ToString(); 

           

            // Time and full are separate children, so Update_time and join_game each overwrite one
            // without touching the other.
            struct_time = new upload_struct_time(DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            string json_time = JsonUtility.ToJson(struct_time);

            DataBase_ref.Child("new_game").Child(ID).Child("time").SetRawJsonValueAsync(json_time);

            struct_full = new upload_struct_full(false);
            string json = JsonUtility.ToJson(struct_full);
            DataBase_ref.Child("new_game").Child(ID).Child("full").SetRawJsonValueAsync(json);



        }
        catch
        {
            print("Error in database upload() in Firebase.cs");
            
        }

        
    }

    void Update_time(){
        try
        {
            struct_time = new upload_struct_time(DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            string json_time = JsonUtility.ToJson(struct_time);

            DataBase_ref.Child("new_game").Child(ID).Child("time").SetRawJsonValueAsync(json_time);


        }
        catch
        {
            print("Error in database upload() in Firebase.cs");
            
        }

        


    }




    void join_game(){
        try
        {
            struct_full = new upload_struct_full(true);
            string json = JsonUtility.ToJson(struct_full);
            DataBase_ref.Child("new_game").Child(ID).Child("full").SetRawJsonValueAsync(json);
        }
        catch
        {
            print("Error in database upload() in Firebase.cs");
            
        }
    }


    void player_joined_game(){
        StartCoroutine(Readjoined());
    }
    
    /// <summary>
    /// Sets someone_in_game once this client's own entry reads full; for the host, that means a
    /// joiner has arrived.
    /// </summary>
    public IEnumerator Readjoined(){
        var user_data_json = DataBase_ref.Child("new_game").GetValueAsync();
        yield return new WaitUntil(predicate: () => user_data_json.IsCompleted);
        if(user_data_json != null){
            var snapshot = user_data_json.Result;
            foreach (var child in snapshot.Children){
                if(ID == child.Key){
                    bool full = ((IDictionary<string, object>)child.Child("full").Value)["full"].ToString() == "True";
                    if(full){
                        print("found someone");
                        someone_in_game = true;

                    }

                }
                


            }   

        }
        done = true;
    
    }

    // Update is called once per frame
    void Update()
    {   

        // Joiner's waiting state: it polls every frame until JOIN, then loads with local_settings
        // 1 so GameManager runs as the joiner.
        if(!start && found_game){
            Time_since_joined += Time.deltaTime;
            open_game_exists();
            if (JOIN){
                print("JOIN");
                PlayerPrefs.SetString("ID",ID);
                PlayerPrefs.SetInt("local_settings",1);
                SceneManager.LoadScene("AI_Playground");
            }
            // After 10 s without JOIN, every field is reset and start is set, so the next frame
            // searches again from scratch.
            if(Time_since_joined > 10){
                start = true;
                made_game = false;
                ID = null;
                total_time = 0;
                total_time_wait = 0;
                found_game = false;
                done = false;
                someone_in_game = false;
                looking_to_join_game = false;
                last_copy = null;
                JOIN = false;
                Time_since_joined = 0;

            }
        }


        if(start){
            if(!made_game){
                    open_game_exists();
            }

            total_time_wait += Time.deltaTime;
            total_time += Time.deltaTime;
            // The first second is spent only reading, which gives ReadWait time to find an open
            // game before a new one is created.
            if(total_time_wait > 1){
                if(!made_game){
                    if(!found_game){
                    
                            Make_game();
                            
                            made_game = true;
                    }else{
                        join_game();
                        // Clearing start hands control to the waiting branch above.
                        start = false;
                    }
                }

                player_joined_game();

                // Host heartbeat every 3 s; the check for a joiner runs on the same interval.
                if(made_game && total_time > 3){
                    Update_time();
                    total_time = 0;
                    if (someone_in_game){
                        PlayerPrefs.SetString("ID",ID);
                        PlayerPrefs.SetInt("local_settings",0);
                        SceneManager.LoadScene("AI_Playground");
                    }
                }
            }
            
            
        }


    }
}
