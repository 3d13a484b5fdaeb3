using UnityEngine;

public class Player_struct //structure for unity data to firebase, has to be in this format (string, ints, bool) otherwise not all data is added to the database!!
{
	public int _player_nr;
	public string type;
	public int posx;
	public int posy;
	public int nr_seeds;
	public int nr_crops;
	public string action;

	public Player_struct(int _player_nr, string type, int posx, int posy, int nr_seeds,int nr_crops, string action){
		this._player_nr = _player_nr;
		this.type = type;
		this.posx = posx;
		this.posy = posy;
		this.nr_seeds = nr_seeds;
		this.nr_crops = nr_crops;
		this.action = action;

	}
}
