/*
 * Runs a four-player farming game on a 20x20 grid, moving every player once per tick, with ticks
 * derived from elapsed time. PlayerPrefs "local_settings" picks the mode. The host applies its
 * keyboard action, the joined player's uploaded action and the two AI agents' actions, grows
 * crops, and uploads the grid and players through Firebase_connector. The joined client instead
 * downloads the grid and players each tick, re-applies its own recent actions to that grid,
 * applies its keyboard action and uploads its player. Cells hold 1 for empty or 3*(n-1)+2 to
 * 3*(n-1)+4 for player n's plant stages, the last stage being ripe.
 */
using System.Collections;

using UnityEngine;

using System;
using Firebase.Database;

public class GameManager : MonoBehaviour
{
    //How often per second do we want to check for new actions and update the agent 
    public float ticks_per_second = 4;
    /// <summary>
    /// Seeds UnityEngine.Random in Start, so crop growth repeats for the same seed and the same
    /// tick sequence.
    /// </summary>
    public int randomness_seed = 1;


    //Probability per tick of a single plant increasing growth stage (can set to 0 to debug)
    public float grow_speed_overall = 0.10f;

    //Given that overall we try to grow crops, what is the probability that a single crop will grow (we can set this to 1)
    public float grow_speed_individual = 0.5f;

    //Size of grid
    public static int nr_rows = 20;// in game squares (your choice)
    public static int nr_columns = 20;
    //New grid
    public int[,] Grid = new int[nr_rows,nr_columns];
    /// <summary>
    /// Copy of Grid taken after each tick's update.
    /// </summary>
    public int[,] Grid2 = new int[nr_rows,nr_columns];

    /// <summary>
    /// True on the game's host; Start sets it from local_settings, where 0 means host.
    /// </summary>
    public bool local;
    public GameObject FB_connection_script;
    private const int nr_players = 4;

    public AI_Example AI_agent_comp;
    public AI_Example_Talrefen AI_agent_coop;

    private string[] action_space = {"up", "down", "left", "right", "plant", "harvest", "convert"};

    // Players local def
    public Player_struct player1 = new Player_struct(1, "local", 1, 1, 5, 0, null);
    // Local = player2, non_local = player1
    public Player_struct player2 = new Player_struct(2, "non-local", 1, 19, 5, 0, null);
    public Player_struct player3 = new Player_struct(3, "AI", 19, 19, 5, 0, null);
    public Player_struct player4 = new Player_struct(4, "AI", 19, 1, 5, 0, null);

    /// <summary>
    /// Latest keyboard action waiting for the next tick; the tick clears it once applied.
    /// </summary>
    private string players_upcoming_action_local;
    private ArrayList players = new ArrayList();
    
    /// <summary>
    /// Starts at -1 so the first frame, at tick 0, counts as a new tick.
    /// </summary>
    private int last_tick = -1;
    private float total_time;
    private float time_last_player_update;
    private int current_tick;
    /// <summary>
    /// Ring buffer of the joined client's last ten uploaded actions; last_action_counter is the
    /// next slot to write and wraps from 10 to 0.
    /// </summary>
    private string[] last_10_actions = new string[10];
    private string action_last_tick;
    private int last_action_counter = 0;
    /// <summary>
    /// While true, go_plant ignores the seed count; it is set only inside Add_queue_to_game.
    /// </summary>
    private bool back = false;


    // Start is called before the first frame update
    void Start()
    {
        
        // Lobby_manager writes 0 for the creator of a game and 1 for the joiner, so the creator
        // hosts.
        local = PlayerPrefs.GetInt("local_settings")==0;
        if(!local){
            // The joiner controls player 2 and treats player 1 as the remote player.
            player1.type = "non-local";
            player2.type = "local";
        }
        
        players.Add(player1);
        players.Add(player2);
        players.Add(player3);
        players.Add(player4);

        if(!local){
            // AnswerScript and DBManager read this back as the local player's number.
            PlayerPrefs.SetInt("local",2); //to set localplayervalue value for question
        }else{
            PlayerPrefs.SetInt("local",1);
        }
        //making empty grid
        for (int i = 0; i < nr_rows; i++) {
            for (int j = 0; j < nr_columns; j++){
                Grid[i,j] = 1; //empty
            }
        }

        AI_agent_comp = new AI_Example(Grid);
        AI_agent_coop = new AI_Example_Talrefen(Grid);
        UnityEngine.Random.InitState(randomness_seed);

    }



    /// <summary>
    /// Replays the ring buffer newest first with each move reversed, so player 2 walks back along
    /// its recent path and repeats its plants and harvests on the freshly downloaded grid. Example:
    /// the buffer holds plant, then up; walking back turns up into down, which returns to the
    /// planting cell, where plant runs again. Seeds and position are saved first and restored
    /// afterwards, so only the grid changes.
    /// </summary>
    private void Add_queue_to_game(){
        back = true;
        int nr_seeds = ((Player_struct)players[1]).nr_seeds;
        int posx = ((Player_struct)players[1]).posx;
        int posy = ((Player_struct)players[1]).posy;
        // Slots last_action_counter-1 down to 0 hold the newest entries; the second loop then runs
        // from 9 down to last_action_counter, the oldest.
        for (int i = last_action_counter-1; i >= 0; i--){
            string action = last_10_actions[i];
            if(action == "up"){
                action = "down";   
            }else if(action == "down"){
                action = "up";
            }else if(action == "left"){
                action = "right";
            }else if(action == "right"){
                action = "left";
            }
            do_action((Player_struct)players[1], action);
        }

        for (int i =  9; i >= last_action_counter; i--){
            string action = last_10_actions[i];
            if(action == "up"){
                action = "down";   
            }else if(action == "down"){
                action = "up";
            }else if(action == "left"){
                action = "right";
            }else if(action == "right"){
                action = "left";
            }
            do_action((Player_struct)players[1], action);
        }
        back = false;
        ((Player_struct)players[1]).nr_seeds = nr_seeds;
        ((Player_struct)players[1]).posx = posx;
        ((Player_struct)players[1]).posy = posy;

    
    }




    // Update is called once per frame
    void Update()
    {   
        //code to update grid online so we can read and write from and to it
        total_time = total_time + Time.deltaTime;
        // At 4 ticks per second, a total_time of 1.3 s gives tick 5; a tick runs in the first
        // frame where this number changes.
        current_tick = (int)(total_time * ticks_per_second);

        // Sampled every frame, so a key pressed between ticks is kept until the tick applies it.
        update_player_wanted_action();

        if (current_tick != last_tick){
            last_tick = current_tick;

            //read grid and players if not local 
            if (!local){
                // The joiner takes the grid and the other players from the host, then re-applies
                // its own recent actions on top.
                Grid = FB_connection_script.GetComponent<Firebase_connector>().Download_world();
                Add_queue_to_game();
                for (int i = 0; i < nr_rows; i++) {
                    for (int j = 0; j < nr_columns; j++){
                        Grid2[i,j] = Grid[i,j];
                    }
                }

                var players_non_local = FB_connection_script.GetComponent<Firebase_connector>().ReadPlayers();
                // Copies only players 0, 2 and 3, because players[1] is this client's own player
                // and keeps its local state. Positions are taken only when they lie inside the
                // grid; seed counts are always taken.
                if(in_grid(((Player_struct)players_non_local[0]).posx, ((Player_struct)players_non_local[0]).posy)){
                    ((Player_struct)players[0]).posx = ((Player_struct)players_non_local[0]).posx;
                    ((Player_struct)players[0]).posy = ((Player_struct)players_non_local[0]).posy;
                }
                ((Player_struct)players[0]).nr_seeds = ((Player_struct)players_non_local[0]).nr_seeds;

                if(in_grid(((Player_struct)players_non_local[2]).posx, ((Player_struct)players_non_local[2]).posy)){
                    ((Player_struct)players[2]).posx = ((Player_struct)players_non_local[2]).posx;
                    ((Player_struct)players[2]).posy = ((Player_struct)players_non_local[2]).posy;
                }
                ((Player_struct)players[2]).nr_seeds = ((Player_struct)players_non_local[2]).nr_seeds;

                if(in_grid(((Player_struct)players_non_local[3]).posx, ((Player_struct)players_non_local[3]).posy)){
                    ((Player_struct)players[3]).posx = ((Player_struct)players_non_local[3]).posx;
                    ((Player_struct)players[3]).posy = ((Player_struct)players_non_local[3]).posy;
                }
                ((Player_struct)players[3]).nr_seeds = ((Player_struct)players_non_local[3]).nr_seeds;

            }


            for(int player_nr = 0; player_nr < nr_players; player_nr++){
                Player_struct player = (Player_struct)(players[player_nr]);


                //actions
                if(player.type == "local"){
                    //local action is only determined once per Tick in an attempt to simultaneous 
                    player.action = players_upcoming_action_local;
                    // Kept so update_player_wanted_action can compare a new key press with the
                    // action just applied.
                    action_last_tick = player.action;
                    players_upcoming_action_local = null;
                    // Starts the 0.2 s window during which update_player_wanted_action keeps the
                    // pending action.
                    time_last_player_update = total_time;

                    //only upload the player if we are using firebase, 
                    if(!local){
                        FB_connection_script.GetComponent<Firebase_connector>().Upload_player(player);     
                        // A plant with no seeds does nothing, so it is left out of the buffer that
                        // Add_queue_to_game replays.
                        if(!(player.action == "plant" && player.nr_seeds == 0)){
                            last_10_actions[last_action_counter] = player.action;
                            last_action_counter++;
                            if(last_action_counter == 10){
                                last_action_counter = 0;
                            }
                        }                     
                    }

                }else if(player.type == "non-local" && local){ //only read the action from non-local user if we are doing local execution 
                    //to simulate concurrent running only when the online user does an action is it reflected in the graphics
                    var player_data = FB_connection_script.GetComponent<Firebase_connector>().Read();
                    if (player_data != null){
                        player.action = player_data.action;
                        if(in_grid(player_data.posx, player_data.posy)){
                            player.posx = player_data.posx;
                            player.posy = player_data.posy;
                        }
                        // The position was already copied from the upload, so moves are dropped to
                        // avoid moving the player twice; plant, harvest and convert still apply.
                        if(player.action == "up" || player.action == "down" || player.action == "right" || player.action == "left"){
                            player.action = null;
                        }





                    }
                }else if(local){ //to simulate non-local concurrent running do we read the actions here as well
                    // Player 3 uses AI_Example and player 4 uses AI_Example_Talrefen.
                    if(player._player_nr == 3){
                        player.action = AI_agent_comp.GetAction(Grid, players, player._player_nr);
                    }else{
                        player.action = AI_agent_coop.GetAction(Grid, players, player._player_nr);
                    }
                    
                }
                do_action(player, player.action);
            }
            // Only the host grows crops and uploads the grid, so the joiner's grid follows the
            // host's.
            if(local){
                //Crops growing overall 
                grow_crops();


                //Uploading new grid online
                FB_connection_script.GetComponent<Firebase_connector>().Upload_world(Grid, players, nr_players);
                for (int i = 0; i < nr_rows; i++) {
                    for (int j = 0; j < nr_columns; j++){
                        Grid2[i,j] = Grid[i,j];
                    }
                }
            }
        }
    }


    private void update_player_wanted_action(){
        for(int player_nr = 0; player_nr < nr_players; player_nr++){
            Player_struct player = (Player_struct)(players[player_nr]);
            //we want to store the action a user inputs just before the tick, because we want to spread moves throughout the tick
            //We do not want them to be simultaneous for debugging and user observation purposes.
            if(player.type == "local"){
                string user_action = get_local_action(player_nr);
                if (user_action != null){
                    // Example at 4 ticks per second with a tick at 1.0 s: a key at 1.1 s leaves
                    // the pending action as it is, while a key at 1.21 s becomes pending and
                    // applies at the 1.25 s tick.
                    if(total_time - time_last_player_update < 0.2f ){
                        //there was an action in the last tick so do not allow the current players_upcoming_action_local action to get reset.
                        if(user_action != action_last_tick){
                            user_action = players_upcoming_action_local;
                        }
                    }else{
                        players_upcoming_action_local = user_action;
                    }
                }
            }
        }
        
    }

    private string get_local_action(int p_nr){
        if(Input.GetKey("w")){
            return "up";
        }else if(Input.GetKey("s")){
            return "down";
        }else if(Input.GetKey("a")){
            return "left";
        }else if(Input.GetKey("d")){
            return "right";
        }else if(Input.GetKey("p")){
            return "plant";
        }else if(Input.GetKey("h")){
            return "harvest";
        }else if(Input.GetKey("c")){
            return "convert";
        }else{
            return null;
        }
    }
    
    private void do_action(Player_struct player, string action){        
        switch (action) 
        {
		case "up":
			go_up(player);
			break;
		case "down":
			go_down(player);
			break;
		case "left":
			go_left(player);
			break;
		case "right":
			go_right(player);
			break;
		case "plant":
			go_plant(player);
			break;	
		case "harvest":
			go_harvest(player);
			break;
		case "convert":
			go_convert(player);
			break;	
		case "_":
			//do nothing
			break;
        }
    }

    /// <summary>
    /// Down lowers posx and up raises it; right lowers posy and left raises it. Each move stops at
    /// the grid edge.
    /// </summary>
    private void go_down(Player_struct player){      
        if (player.posx != 0){
            player.posx--;
        }        
    }

    private void go_up(Player_struct player){
        if (player.posx != nr_rows-1){
            player.posx++;
        }
    }

    private void go_right(Player_struct player){
        if (player.posy != 0){
            player.posy--;
        }
    }

    private void go_left(Player_struct player){
        if (player.posy != nr_columns-1){
           player.posy++;
        }
    }

    private void go_plant(Player_struct player){
        if(back){
            if (Grid[player.posx,player.posy] == 1){
                // Player n's first plant stage is 3*(n-1)+2, so player 2 plants 5.
                Grid[player.posx,player.posy] = ((3*(player._player_nr-1)) + 2);
                player.nr_seeds -= 1;
            }
        }else if (Grid[player.posx,player.posy] == 1 && player.nr_seeds > 0){
            Grid[player.posx,player.posy] = ((3*(player._player_nr-1)) + 2);
            player.nr_seeds -= 1;
        }
    }
    private void go_harvest(Player_struct player){
        // The player's own ripe crop, such as 7 for player 2, gives two seeds. Any other ripe crop
        // (a value 3k+1 above 1, such as 4, 10 or 13) gives one seed. Either case empties the
        // cell.
        if (Grid[player.posx,player.posy] == 4 + (player._player_nr-1) * 3){
            Grid[player.posx,player.posy] = 1;
            player.nr_seeds += 2;
        }else if(Grid[player.posx,player.posy] %3 == 1 && Grid[player.posx,player.posy] > 1){
            Grid[player.posx,player.posy] = 1;
            player.nr_seeds += 1;
        }
    }
    private void go_convert(Player_struct player){
        if (player.nr_crops > 0){
            player.nr_crops -= 1;
            player.nr_seeds += 2;
        }
    }
    private void grow_crops(){
        
        // One roll per tick decides whether any crop grows; each growing cell then rises one stage
        // at grow_speed_individual odds. With the defaults, a growing cell advances with chance
        // 0.1*0.5 = 0.05 per tick.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < grow_speed_overall){
            for (int i = 0; i < nr_rows; i++){
                for (int j = 0; j < nr_columns; j++){
                    if(is_growing_plant(Grid[i,j])){
                        if (UnityEngine.Random.Range(0.0f, 1.0f) < grow_speed_individual){
                            Grid[i,j] += 1;
                        }
                    }
                    
                }       
            }            
        }
        
    }
    private bool in_grid(int x, int y){
        // Rejects positions read from the database that lie off the grid.
        return x >= 0 && x < nr_rows && y >= 0 && y < nr_columns;
    }
    private bool is_growing_plant(int ID){
        // These are the first and second stages of each player's plants; the third stage (4, 7, 10
        // or 13) is ripe and no longer grows.
        if(ID == 2 || ID == 3 || ID == 5 || ID == 6 || ID == 8 || ID == 9 || ID == 11 || ID == 12){
            return true;
        }else{
            return false;
        }
    }
}
