/*
 * Holds one lobby row's data in public fields (ids for game, league and venue, display text, fees,
 * award and imageUrl) with no behaviour of its own.
 */
using UnityEngine;

public class lobbyRow : MonoBehaviour {
	
	public int gameId;
	public int leagueId;
	public int venueId;
	public string title = string.Empty;
	public string info = string.Empty;
	public int myLeagueId;
	public string type = string.Empty;
	public string fees = string.Empty;
	public string popupType = string.Empty;
	public string award = string.Empty;
	public string imageUrl = string.Empty;
	
	// Use this for initialization
	public virtual void Start () {
	
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
}
