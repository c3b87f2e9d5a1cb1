/*
 * Coroutines that drive a Unity poker table: sending the local player's move, sit-out or table
 * jump to the server, polling for table state, and animating turns, winners, points and jackpot
 * purchases. Requests go out either as socket emits carrying the usr object or as HTTP calls
 * through poker.api. On the HTTP path the reply is read from poker.data after the api coroutine is
 * awaited, so those reads must stay after the yield. The shared bet fields tablebet, playerbet and
 * callamount are set elsewhere, read by doAction and animateStack, and zeroed after every action.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;

public partial class scenePoker : MonoBehaviour {


 
	/// <summary>
	/// Builds one request from action3, sends it, then applies leave, jump and stand-up follow-ups.
	/// On the socket path nothing here awaits or refreshes poker.data, so the final log shows
	/// whatever the last HTTP call left there.
	/// </summary>
	IEnumerator doAction(string action3, float amount) {
	
		string queryString = "";
		
		hideControls();
		resetWaitControls();
		
		stopTimer(GameObject.Find("pnlPlayer4"));
		
		waitTime = 0;
		
		if(action3 == "bet") {
			
			// c is the amount still owed to match the table. For example, tablebet 200 and
			// playerbet 50 send c=150.
			queryString = "action=bet&betamount=" + amount +"&type=" + betAction + "&c=" + (tablebet - playerbet);
	    }else {
	    	queryString = "action=" + action3;
	    }
	    
	    string requestUrl = "player_move.php?" + queryString;
		
		
		// Leaving keeps the "action=leave" query but posts it to sitout.php along with the
		// leaveGame flag.
		if(action3  == "leave") {
	    	requestUrl = "sitout.php?" + queryString +"&leaveGame=" + leaveGame;
		} 
		
		if(action3  == "jump") {
					
			StartCoroutine(poker.GetLang("Jumping...", "pnlNotify/StaticText"));
			TweenAlpha.Begin(GameObject.Find("pnlNotify"),0.3f,1);
			
			// A jump discards the move query. A seats setting of 0 asks for 9 players and any
			// other value for 5. A speed setting of 0 sends speed=10 and any other value sends 5.
			queryString = "action=process&type=s&budget=" + PlayerPrefs.GetString("JumpBudget");
			
			if(PlayerPrefs.GetInt("CashGameSeats")==0) {
				queryString += "&players=9";
			}
			else {
				queryString += "&players=5";
			}
			
			if(PlayerPrefs.GetInt("CashGameSpeed")==0) {
				queryString += "&speed=10";
			}
			else {
				queryString += "&speed=5";
			}	
			
			// Each jump appends the current gameID with a trailing comma, so two jumps leave
			// something like "12,15,". The whole list goes in the jump parameter.
			string jumpedTables = PlayerPrefs.GetString("JumpedTables");
			jumpedTables += gameID + ",";
			PlayerPrefs.SetString("JumpedTables", jumpedTables);		
			
			queryString += "&jump=" + jumpedTables;
			
			requestUrl = "play.php?" + queryString;
			Debug.Log(requestUrl);
		}
		
		
	    //send mycall action
	    Debug.Log("TEST " + requestUrl);
	    
	    // Only ordinary moves use the socket. The query is stored on usr with a leading "&", and
	    // the method continues at once without waiting for a reply.
	    if(useSockets == true && action3 != "leave" && action3 != "jump") {
	    

	    	usr.SetField("playerMove", "&" + queryString);
			socket.Emit("get_playermove",usr);
		}else {
		    yield return StartCoroutine(poker.api(requestUrl));
		}
		

	    if(action3 == "jump") {
	    	
	    	// An empty gameID clears the jumped list and calls jumpNow again. A different ID tears
	    	// down the socket and reloads the Poker scene. The same ID just fades the notice out.
	    	JsonData jsonData = JsonMapper.ToObject(poker.data.ToString());
		    jumpTable = false;
	    	if(jsonData["response"]["gameID"].ToString() == string.Empty) {
	    		PlayerPrefs.SetString("JumpedTables", string.Empty);
	    		jumpNow();
	    	}
	    	else {
		    	if(int.Parse(jsonData["response"]["gameID"].ToString()) != gameID) {
		    		unbindSocket();
		    		socket.Close();
		    		
		    		Application.LoadLevel("Poker");
		    	}
		    	else {
					TweenAlpha.Begin(GameObject.Find("pnlNotify"),0.3f,0);		    	
		    	}
		    	
	    	}
		}

	    // A pending stand-up is handled after whatever action was just sent, and the flag is
	    // cleared so it runs once.
	    if(standUp == true) {	
	    	
	    	standUp = false;
	    	leaveNow();    	
			StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
			
	    }
	    
		if(action3 == "leave") {
			if(jumpTable) {
				jumpNow();
			}
			else {
				((UILabel)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = string.Empty;
				TweenAlpha.Begin(GameObject.Find("pnlNotify"),0.3f,0);			
			}						
		}
		    
	    // The previous scene is loaded only when leaving the whole game without a pending jump.
	    if(leaveGame == true && action3 == "leave" && jumpTable == false) {
		    
		    	unbindSocket();
		    	Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));    	
	    }
	    
	    // Zeroing these makes the next turn in animateStack compute callamount from fresh values.
	    callamount = 0;
	    tablebet = 0;
	    playerbet = 0;
	    resetWaitControls();
	    Debug.Log("ACTION Response: " + poker.data);
	    
	}
	
 	
 /// <summary>
 /// Records the start time once, then loops forever. With sockets it emits a sync request every
 /// speed seconds and replies are handled elsewhere. Over HTTP there is no extra wait, so the pace
 /// is set by request round trips.
 /// </summary>
 IEnumerator Sync()
    {
    	checkLatency();
		timeNow = DateTime.Now.Ticks;
    	
        while (true)
        {                   
        	if(useSockets == true) {
        		yield return new WaitForSeconds(speed);
        		socket.Emit("get_sync", usr);
        	}
        	else {
        		yield return StartCoroutine(poker.api("synchronize.php?")); 
        		syncServerResponse(poker.data);
        	}
		}

    }   
    
    
 /// <summary>
 /// Same loop shape as Sync, polling get_poker and passing each HTTP reply to pollServerResponse.
 /// </summary>
 IEnumerator getPoker()
    {

        while (true)
        {                   
        	if(useSockets == true) {
        		yield return new WaitForSeconds(speed);
        		socket.Emit("get_poker", usr);
        	}
        	else {
        		yield return StartCoroutine(poker.api("get_poker.php?f=1")); 
        		pollServerResponse(poker.data);
        	}      	
	
		}

    }   
    
    
/// <summary>
/// Shows the points gained at the local seat. For example, points 120 and lastPoints 100 show "+20
/// points". After 1.6 s the burn effect plays and the panel slides away, with FinishPoints called
/// when that tween ends.
/// </summary>
IEnumerator pointAnimation() {
        
        PlaySoundFile("thunder");
		
        TweenAlpha.Begin(GameObject.Find("pnlPoints"),1,1);
        ((UIPanel)GameObject.Find("pnlPoints").GetComponent(typeof(UIPanel))).transform.position = ((UIPanel)GameObject.Find("pnlPlayer4").GetComponent(typeof(UIPanel))).transform.position;
        ((UILabel)GameObject.Find("pnlPoints/lblPoints").GetComponent(typeof(UILabel))).text = "+" + (points - lastPoints) + " points";
		
            GameObject.Find("pnlPoints/EffectStreaks").GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(1.6f); 
		GameObject.Find("pnlPoints/EffectBurn").GetComponent<ParticleSystem>().Play();
		TweenPosition pointsTween = TweenPosition.Begin(GameObject.Find("pnlPoints"), 2f, new Vector3(-350f,200, 0));
		EventDelegate.Add(pointsTween.onFinished, this.FinishPoints);
   
}
 
 
 
 
   
 /// <summary>
 /// The target's text becomes the join action, sent together with the current buyInAmount.
 /// </summary>
 IEnumerator btnSitPlay(object target) {
    	

    	btnSitPlayEffect(target);
    	    	
        if(useSockets == true) {
			usr.SetField("joinGame", "&action=" + target.ToString() +"&buyin="+buyInAmount);
			socket.Emit("get_joingame",usr);
		    
		}else {
		    
		    yield return StartCoroutine(poker.api("join.php?action=" + target +"&buyin="+buyInAmount));
		}	    
    	
   	
   }
   
   
   IEnumerator StartNow() {

	    yield return StartCoroutine(poker.api("player_move.php?action=start"));   
   
   }       
   
/// <summary>
/// Runs the turn change only when activePlayer is not -1 and differs from the last handled value in
/// playerActive, so repeated polls for the same turn do nothing. Controls are hidden first whenever
/// the turn is not ours.
/// </summary>
IEnumerator animateStack() {

	TweenColor timerColorTween=null;
	CircularProgress timerProgress;

	if(activePlayerName != myUsername) hideControls();

	if(activePlayer == -1) yield break;
	if(activePlayer != playerActive) {
		playerActive = activePlayer;
	}
	else yield break;


	if(activePlayerPanel != string.Empty) {
		// The local panel rests at scale 1.5 and the others at 1, so each pulse overshoots its own
		// rest size by about 0.1.
		if(activePlayerPanel == "pnlPlayer4") {
			TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1.6f,1.6f,1.6f));
	   	 	yield return new WaitForSeconds(0.05f);
			TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1.5f,1.5f,1.5f));

		}else {
			TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1.1f,1.1f,1.1f));
			yield return new WaitForSeconds(0.05f);
			TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1f,1f,1f));			
		}
	}
	else yield break;
	
	yield return stopAllNotActivePlayers();   
	
		timerColorTween = null;
		timerColorTween = (TweenColor)GameObject.Find(activePlayerPanel+"/timer").GetComponent("TweenColor");
	    
	    // The timer is restarted only if its colour tween is not already running.
	    if(timerColorTween.enabled == false) {
			
			timerColorTween.ResetToBeginning();
			timerColorTween.enabled = true;
			
			timerProgress = null;	
			timerProgress = (CircularProgress)GameObject.Find(activePlayerPanel+"/timer").GetComponent("CircularProgress");
	    	timerProgress.Run();
			TweenAlpha.Begin(GameObject.Find(activePlayerPanel+"/timer"),0.5f,1);	    
	    	
	    	if(activePlayerName == myUsername) {
	    		
	    		// Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds. A gap of 1.9 s
	    		// gives 1, which is under 2, so the controls are not shown again.
	    		if((DateTime.Now.Ticks - timeLastAction) / 10000000L < 2L) yield break;
	    		
	    		Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + ((DateTime.Now.Ticks - timeLastAction) / 10000000L));
	    		Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + DateTime.Now.Ticks);
	    		Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + timeLastAction);
	    		Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + (DateTime.Now.Ticks - timeLastAction));
	    		
	    		timeLastAction = DateTime.Now.Ticks;
	    		
	    		if(((UIToggle)GameObject.Find("wdgMenu/pnlMenu/chkVibrate").GetComponent(typeof(UIToggle))).value) {
	    			Handheld.Vibrate();
	    		}
	    		
	    		PlaySoundFile("notify");
	    		
	    		// If mypot is 100 and callamount is 150, only all-in is offered. Otherwise a call
	    		// is offered when behind and mraise is nonzero, and a check when bets are level.
	    		callamount = tablebet - playerbet;
	    		
	    		if(mypot <= 0) {
	    			hideControls();
	    		}
	    		else if(mypot <= callamount) {
	    			showControls("pnlAllinAction");
	    		}
	    		else if(tablebet > playerbet && mraise != 0) {
	    			showControls("pnlCallAction");
	    		}
	    		else if(winpot >= tablebet - playerbet) {
	    			if(mraise != 0) {
	    				if(tablebet == playerbet && hand != 5) {
	    					showControls("pnlCheckAction");
	    				}
	    				else {
	    					showControls("pnlCallAction");
	    				}
	    			}
	    			else {
	    				showControls("pnlCheckAction");
	    			}
	    		}
	    		else {
	    			showControls("pnlCallAction");
	    		}
		}
		}
		
	

	}  
	
			
 /// <summary>
 /// Finds every seat of the nine whose name label equals winner. With more than one winner, it
 /// waits a second before each match.
 /// </summary>
 IEnumerator animateWinners(string winner) {
	if(displayedWinners == true) yield break;
	
	if( winner == string.Empty) yield break;

	int panelIndex=0;

	while(panelIndex<9) {	
		if(winner.ToString() == ((UILabel)playerPanel[panelIndex].transform.Find("lblName").GetComponent(typeof(UILabel))).text) {	
			
			if(winnerCount > 1) {
		    	yield return new WaitForSeconds(1);
	    	}
			
	    	if(winPots[panelIndex]!="0") {
	    		PayoutAction(panelIndex);
	    	}
		    foreach(string cardList in (IEnumerable)winCards) {
			    
			    
			    // Splits on the comma character. Empty names left by a trailing comma are skipped
			    // by the checks below.
			    string[] cardArray = cardList.Split(","[0]);
			    
			    foreach(string cardName in cardArray) {			    

				    if(((UISprite)playerPanel[panelIndex].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite))).spriteName == cardName && cardName != string.Empty) {
					    TweenAlpha.Begin(GameObject.Find(playerPanel[panelIndex].name+"/pnlCards/cardA"), 0.3f,1);
					    TweenAlpha.Begin(GameObject.Find(playerPanel[panelIndex].name+"/pnlCards/cardA/win"), 0.3f,1);
				    }
				    
				    if(((UISprite)playerPanel[panelIndex].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite))).spriteName == cardName && cardName != string.Empty) {
					    TweenAlpha.Begin(GameObject.Find(playerPanel[panelIndex].name+"/pnlCards/cardB"), 0.3f,1);
					    TweenAlpha.Begin(GameObject.Find(playerPanel[panelIndex].name+"/pnlCards/cardB/win"), 0.3f,1);
				    }
				}
			}
			
			// winTypes is indexed by winnerCount, which rises once per call after the scan, so
			// successive calls use successive entries.
			Debug.Log("WIN TYPE: " + winTypes[winnerCount].ToString());
			((UISprite)GameObject.Find(playerPanel[panelIndex].name+"/imgWinner").GetComponent(typeof(UISprite))).spriteName =
				"winner-" + winTypes[winnerCount].ToString();
			
		    TweenAlpha winTween = null;
			
		    winTween = TweenAlpha.Begin(playerPanel[panelIndex],0.3f,1);
		    winTween.delay = 0.3f;  
		    winTween.duration = 0.3f;
		    winTween.Play(true);
		    
		    EventDelegate.Add(winTween.onFinished, this.AnimateWin);
		    
		}
		panelIndex++;
	}
    
    winnerCount++;
    
}
	
	
/// <summary>
/// Awaits the jackpot purchase request and passes the reply to jackpotResponse.
/// </summary>
IEnumerator syncJackpot(object amount) {
    	
			
		yield return StartCoroutine(poker.api("buy_jackpot.php?amount="+amount)); 	
		jackpotResponse(poker.data);

}	

}

public partial class scenePoker : MonoBehaviour {

	internal sealed partial class PlayerActionGenerator {

		internal sealed partial class PlayerActionEnumerator {

			/// <summary>
			/// State 0 starts doAction and hands Yield the state value 2 with the started
			/// coroutine. State 2 calls YieldDefault(1) and returns false, ending the enumeration.
			/// </summary>
			public override bool MoveNext() {
				switch ( _state )
				{
					case 0:{
						// doAction holds the action's logic; the enumerator runs it and waits.
						return Yield(2, owner.StartCoroutine_Auto( owner.doAction( action3 , amount ) ) );
					}

					case 2:{
						YieldDefault(1);
						return false;
					}

					default:{
						return false;
					}
				}
			}
		}
	}
}
