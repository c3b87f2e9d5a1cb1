/*
 * Turns each server status reply into the visible state of a nine-seat poker table and keeps the
 * polling loop going by starting syncServer at the end of every call. pollServerResponse parses
 * the JSON, copies table-wide values into fields, updates labels, chat bubbles and each seat in
 * turn, then drives the board, the winner display and the hand-stage effects from the hand value.
 * Fields such as lastGameID, lastPoints, chats, dealtCards, displayedWinners and lasthand persist
 * between calls. Comparing against them decides what animates once rather than on every snapshot.
 * Seat 4 is the local player's seat: its cards, action and hand-rank panel feed the local fields
 * and the get_rank request.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using LitJson;

public partial class scenePoker : MonoBehaviour {
	/// <summary>
	/// Applies one server status snapshot to the table screen, then always schedules the next sync.
	/// The snapshot is ignored when it is null, its game ID is "0" or its time is older than the
	/// last one applied.
	/// </summary>
	public virtual void pollServerResponse (object response) {
		// Stays null only when response is null; the code after the try block uses that to tell
		// whether any snapshot was parsed.
		JsonData rx = null;

		// A null response skips all updates and the hand-rank code below, and only schedules the
		// next sync.
		if (response != null){
			// Every key read below is looked up under the "response" object of this parsed reply.
			rx = JsonMapper.ToObject (response.ToString ());

			// A failure anywhere in the table update is caught below, so the hand-rank step and
			// the next sync still run after it.
			try {
				// While gameID is still 0, each snapshot fades the notify panel out before
				// anything else is applied.
				if (gameID==0) TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 0);

				// A snapshot whose gameID is "0" skips the whole table update, but the hand-rank
				// step after the try block still reads it.
				if (rx ["response"] ["gameID"].ToString() != "0") {
					// Drops any snapshot whose time is earlier than the newest one applied, so
					// out-of-order replies cannot roll the screen back; the next sync is still
					// scheduled. An equal time is still applied.
					if ( serverTime > strToInt(rx["response"]["time"].ToString()) ) { StartCoroutine (syncServer ()); return; }
					// Stored before any other field, so the next snapshot is compared against this
					// one's time.
					serverTime = strToInt(rx["response"]["time"].ToString());
					( GameObject.Find ("lblTableName").GetComponent("UILabel") as UILabel ).text = 	rx["response"]["tablename"].ToString();
					// Seat, turn, dealer and hand values are written here, before the seat loop,
					// because that loop and the stage checks further down read them.
					shift = strToInt(rx ["response"] ["shift"].ToString());
					myPos = strToInt(rx ["response"] ["iam"].ToString());
					activePlayer = strToInt(rx ["response"] ["tomove"].ToString());
					gameID = strToInt(rx ["response"] ["gameID"].ToString());
					hand = strToInt(rx ["response"] ["hand"].ToString());
					dealer = strToInt(rx ["response"] ["dealer"].ToString());
					points = strToInt(rx ["response"] ["points"].ToString());
					tableType = "table" + rx ["response"] ["tableColour"].ToString();
					minBuyIn = UnityBuiltins.parseFloat(rx ["response"] ["tablelow"].ToString());
					maxBuyIn = UnityBuiltins.parseFloat(rx ["response"] ["tablelimit"].ToString());

					// Runs once per new game ID, because lastGameID is updated just after it. It
					// records the new ID on usr, resets the wait controls and refreshes the three
					// jackpot tier labels.
					if (gameID != lastGameID) { 
						usr.SetField("gameID",gameID);
						resetWaitControls ();
						(GameObject.Find("pnlJackpot/btnJackpotLow/Label").GetComponent("UILabel") as UILabel).text = CurrencyFormat(UnityBuiltins.parseFloat(rx["response"]["jackpotLow"].ToString()));
						(GameObject.Find("pnlJackpot/btnJackpotMed/Label").GetComponent("UILabel") as UILabel).text = CurrencyFormat(UnityBuiltins.parseFloat(rx["response"]["jackpotMed"].ToString()));
						(GameObject.Find("pnlJackpot/btnJackpotHi/Label").GetComponent("UILabel") as UILabel).text = CurrencyFormat(UnityBuiltins.parseFloat(rx["response"]["jackpotHi"].ToString()));
						// A myPos of -1 opens the buy-in flow when a new game starts; the same
						// value disables chat on every snapshot.
						if (myPos == -1) btnBuyIn();
					}
					if (myPos == -1) (GameObject.Find ("btnChat").GetComponent ("UIButton") as UIButton).isEnabled = false; else (GameObject.Find ("btnChat").GetComponent ("UIButton") as UIButton).isEnabled = true;	
					lastGameID = gameID;
					if (tableType != (GameObject.Find("pnlTable/imgTable").GetComponent("UISprite") as UISprite).spriteName) (GameObject.Find("pnlTable/imgTable").GetComponent("UISprite") as UISprite).spriteName = tableType;
					if (points != lastPoints && lastPoints != 0) {
						if ( (GameObject.Find("pnlInfo/lblLevel").GetComponent("UILabel") as UILabel).text != rx["response"]["level"].ToString() &&  (GameObject.Find("pnlInfo/lblLevel").GetComponent("UILabel") as UILabel).text != string.Empty) levelUp = true; 
						StartCoroutine( AnimatePoints() );
						StartCoroutine( pointAnimation() );
					}
					// Updated after the comparison above so the next snapshot compares against
					// these points.
					lastPoints = points;

					// Below hand 3, dealtCards goes back to 0 so the dealing in the seat loop can
					// start again.
					if (hand < 3) {
						dealtCards = 0;
						(GameObject.Find("pnlJackpot/lblJackpot").GetComponent("UILabel") as UILabel).text = "Buy into Jackpot for this round?"; 
					}
					else (GameObject.Find("pnlJackpot/lblJackpot").GetComponent("UILabel") as UILabel).text = "Buy into Jackpot for next round?";	
					(GameObject.Find("pnlJackpot/lblJackpotAmount").GetComponent("UILabel") as UILabel).text = CurrencyFormat(UnityBuiltins.parseInt(rx["response"]["payoutBank"].ToString()));
					// The win-pot panel is visible only for hand values 3 through 13 and fades out
					// for all others.
					if (hand <= 2 || hand >= 14) TweenAlpha.Begin(GameObject.Find("pnlWinPot"), 0.5f, 0); else TweenAlpha.Begin(GameObject.Find("pnlWinPot"), 0.5f, 1);
					// On each snapshot with hand 3, the first jackpot tier whose checkbox sprite
					// is "buttonCheckSmallOn" is bought, checked in the order low, med, hi. At
					// most one tier is bought per snapshot.
					if (hand == 3) {
						if ((GameObject.Find("pnlJackpot/btnJackpotLow").GetComponent("UISprite") as UISprite).spriteName == "buttonCheckSmallOn") StartCoroutine(buyIntoJackpot("low")); 
						else if ((GameObject.Find("pnlJackpot/btnJackpotMed").GetComponent("UISprite") as UISprite).spriteName == "buttonCheckSmallOn") StartCoroutine(buyIntoJackpot("med")); 
						else if ((GameObject.Find("pnlJackpot/btnJackpotHi").GetComponent("UISprite") as UISprite).spriteName == "buttonCheckSmallOn") StartCoroutine(buyIntoJackpot("hi"));
					}
					// Keeps the previous dealer text before the new one replaces it.
					lastSerialNumber = serialNumber;
					serialNumber = rx ["response"] ["dealertxt"].ToString();
					
					if ( rx ["response"] ["shifttomove"].ToString() == string.Empty && activePlayerPanel != string.Empty) stopTimer(GameObject.Find(activePlayerPanel));
					activePlayerName =  rx ["response"] ["shifttomove"].ToString();

					(GameObject.Find ("lblDebug").GetComponent ("UILabel") as UILabel).text = rx ["response"] ["debug"].ToString(); 

					(GameObject.Find("pnlInfo/lblLevel").GetComponent("UILabel") as UILabel).text = rx ["response"] ["level"].ToString();
					(GameObject.Find("pnlInfo/prgLevel").GetComponent("UISlider") as UISlider).value = strToFloat(rx ["response"] ["levelPrg"].ToString());

					// These bet, pot, blind and card values are only stored here; this method does
					// not read them again.
					tablebet = strToFloat (rx ["response"] ["tablebet"].ToString ());
					playerbet = strToFloat (rx ["response"] ["playerbet"].ToString ());
					mypot = strToFloat (rx ["response"] ["mypot"].ToString ());
					myAction = rx["response"]["p4action"].ToString();
					winpot = strToFloat(rx ["response"] ["winpot"].ToString ());
					mraise = strToFloat(rx ["response"] ["mraise"].ToString ());
					smallBlind = UnityBuiltins.parseFloat(rx["response"]["sb"].ToString());
					bigBlind = UnityBuiltins.parseFloat(rx["response"]["bb"].ToString());
					myCard1 = rx ["response"] ["cards4a"].ToString ();
					myCard2 = rx ["response"] ["cards4b"].ToString ();

					// When the server speed differs from gameSpeed, all nine seat timers are set
					// to 5 seconds and every tracker orbit speed to 72. gameSpeed is not changed
					// here, so this repeats on every snapshot while the two differ.
					if (gameSpeed != UnityBuiltins.parseInt(rx ["response"] ["speed"].ToString ())) {
						(playerPanel [0].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [1].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [2].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [3].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [4].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [5].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [6].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [7].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [8].transform.Find ("timer").GetComponent ("CircularProgress") as CircularProgress).timeToComplete = 5;
						(playerPanel [0].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [1].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [2].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [3].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [4].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [5].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [6].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [7].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [8].transform.Find ("timer").GetComponent ("TweenColor") as TweenColor).duration = 5;
						(playerPanel [0].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [1].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [2].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [3].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [4].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [5].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [6].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [7].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
						(playerPanel [8].transform.Find ("tracker").GetComponent ("Orbit") as Orbit).speed = 72;
					}

					// A chat bubble is updated only when the seat's text differs from the previous
					// snapshot's text in chats. Non-empty text fades the bubble in and schedules
					// CloseChatWindow0 after 4 seconds; empty text fades it out. The same message
					// arriving again is not shown again.
					if (chats[0] != rx["response"]["p0chat"].ToString()) { 
						(playerPanel[0].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p0chat"].ToString();
						if (rx["response"]["p0chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[0].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[0].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow0", 4);
						}
					}
					// Same handling as seat 0, for seat 1 and CloseChatWindow1.
					if (chats[1] != rx["response"]["p1chat"].ToString()) { 
						(playerPanel[1].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p1chat"].ToString();
						if (rx["response"]["p1chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[1].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[1].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow1", 4);
						}
					}
					// Same handling for seat 2.
					if (chats[2] != rx["response"]["p2chat"].ToString()) { 
						(playerPanel[2].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p2chat"].ToString();
						if (rx["response"]["p2chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[2].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[2].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow2", 4);
						}
					}
					// Same handling for seat 3.
					if (chats[3] != rx["response"]["p3chat"].ToString()) { 
						(playerPanel[3].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p3chat"].ToString();
						if (rx["response"]["p3chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[3].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[3].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow3", 4);
						}
					}
					// Same handling for seat 4.
					if (chats[4] != rx["response"]["p4chat"].ToString()) { 
						(playerPanel[4].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p4chat"].ToString();
						if (rx["response"]["p4chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[4].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[4].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow4", 4);
						}
					}
					// Same handling for seat 5.
					if (chats[5] != rx["response"]["p5chat"].ToString()) { 
						(playerPanel[5].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p5chat"].ToString();
						if (rx["response"]["p5chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[5].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[5].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow5", 4);
						}
					}
					// Same handling for seat 6.
					if (chats[6] != rx["response"]["p6chat"].ToString()) { 
						(playerPanel[6].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p6chat"].ToString();
						if (rx["response"]["p6chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[6].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[6].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow6", 4);
						}
					}
					// Same handling for seat 7.
					if (chats[7] != rx["response"]["p7chat"].ToString()) { 
						(playerPanel[7].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p7chat"].ToString();
						if (rx["response"]["p7chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[7].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[7].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow7", 4);
						}
					}
					// Same handling for seat 8.
					if (chats[8] != rx["response"]["p8chat"].ToString()) { 
						(playerPanel[8].transform.Find("pnlBlerb/lblStatic").GetComponent("UILabel") as UILabel).text = rx["response"]["p8chat"].ToString();
						if (rx["response"]["p8chat"].ToString() == string.Empty) TweenAlpha.Begin (GameObject.Find (playerPanel[8].name+"/pnlBlerb"), 0.3f, 0); else {
							TweenAlpha.Begin (GameObject.Find (playerPanel[8].name+"/pnlBlerb"), 0.3f, 1);
							Invoke ("CloseChatWindow8", 4);
						}
					}
					// Rebuilt only after all nine comparisons above, so each comparison sees the
					// previous snapshot's chat text.
					chats = new string[9] {rx["response"]["p0chat"].ToString(),rx["response"]["p1chat"].ToString(),rx["response"]["p2chat"].ToString(),rx["response"]["p3chat"].ToString(),rx["response"]["p4chat"].ToString(),rx["response"]["p5chat"].ToString(),rx["response"]["p6chat"].ToString(),rx["response"]["p7chat"].ToString(),rx["response"]["p8chat"].ToString()} ;
					if (hand == 14) {
						winners = new UnityScript.Lang.Array (new object[] {rx["response"]["winner1"].ToString(),rx["response"]["winner2"].ToString(),rx["response"]["winner3"].ToString(),rx["response"]["winner4"].ToString(),rx["response"]["winner5"].ToString() });
						winCards = new UnityScript.Lang.Array (new object[] {rx["response"]["win1"].ToString(),rx["response"]["win2"].ToString(),rx["response"]["win3"].ToString(),rx["response"]["win4"].ToString(),rx["response"]["win5"].ToString() });
						winTypes = new UnityScript.Lang.Array (new object[] {rx["response"]["winType1"].ToString(),rx["response"]["winType2"].ToString(),rx["response"]["winType3"].ToString(),rx["response"]["winType4"].ToString(),rx["response"]["winType5"].ToString() });
						winPots = new UnityScript.Lang.Array (new object[] {rx["response"]["p0potwin"].ToString(),rx["response"]["p1potwin"].ToString(),rx["response"]["p2potwin"].ToString(),rx["response"]["p3potwin"].ToString(),rx["response"]["p4potwin"].ToString(),rx["response"]["p5potwin"].ToString(),rx["response"]["p6potwin"].ToString(),rx["response"]["p7potwin"].ToString(),rx["response"]["p8potwin"].ToString(),rx["response"]["p9potwin"].ToString() });

					}
					(GameObject.Find("lblNotify").GetComponent("UILabel") as UILabel).text =  rx ["response"] ["notify"].ToString();
					(GameObject.Find("lblStatus").GetComponent("UILabel") as UILabel).text =  rx ["response"] ["dealertxt"].ToString();
					// Runs on every applied snapshot, so the dealer text is spoken again even when
					// it has not changed.
					TextToSpeech(rx ["response"] ["dealertxt"].ToString());
					// An empty hand string starts the game coroutine.
					if ( rx ["response"] ["hand"].ToString()==string.Empty ) StartCoroutine (btnStartGame());
				
					// A board card value of "na" leaves that card's sprite as it was.
					if (rx ["response"] ["tablecards0"].ToString () != "na") (GameObject.Find("imgCard1").GetComponent("UISprite") as UISprite).spriteName = rx ["response"] ["tablecards0"].ToString ();
					if (rx ["response"] ["tablecards1"].ToString () != "na") (GameObject.Find("imgCard2").GetComponent("UISprite") as UISprite).spriteName = rx ["response"] ["tablecards1"].ToString ();
					if (rx ["response"] ["tablecards2"].ToString () != "na") (GameObject.Find("imgCard3").GetComponent("UISprite") as UISprite).spriteName = rx ["response"] ["tablecards2"].ToString ();
					if (rx ["response"] ["tablecards3"].ToString () != "na") (GameObject.Find("imgCard4").GetComponent("UISprite") as UISprite).spriteName = rx ["response"] ["tablecards3"].ToString ();
					if (rx ["response"] ["tablecards4"].ToString () != "na") (GameObject.Find("imgCard5").GetComponent("UISprite") as UISprite).spriteName = rx ["response"] ["tablecards4"].ToString ();

					// The sound named by the sfx field plays on every applied snapshot.
					PlaySoundFile(rx["response"]["sfx"].ToString());
					
					// Players
					for (int i=0; i<9; i++) {

						// Below hand 4, each seat's fold marker component is cleared so a fold in
						// the new hand can be shown again.
						if (hand < 4) (GameObject.Find(playerAction[i].name).GetComponent("Folded") as Folded).hasFolded = false;

						// Keys are built from the seat index; for seat 3 they are "names3",
						// "cards3a" and "cards3b".
						string n = "names"+i;
						string c1 = rx["response"]["cards"+i+"a"].ToString();
						// The card sprites below are always set, even to empty strings.
						string c2 = rx["response"]["cards"+i+"b"].ToString();

						(playerPanel[i].transform.Find ("pnlCards/cardA").GetComponent ("UISprite") as UISprite).spriteName = c1;
						(playerPanel[i].transform.Find ("pnlCards/cardB").GetComponent ("UISprite") as UISprite).spriteName = c2;

						// An empty first card hides the win highlight on both of the seat's cards.
						if (c1 == string.Empty) {
							(playerPanel[i].transform.Find("pnlCards/cardA/win").GetComponent("UISprite") as UISprite).alpha = 0;
							(playerPanel[i].transform.Find("pnlCards/cardB/win").GetComponent("UISprite") as UISprite).alpha = 0;
						}

						// An empty name empties the seat: it shows "Loading", hides the panel and
						// clears the player. A name that differs from the label (or a label still
						// reading "Loading") is treated as a new occupant and gets full setup.
						// Otherwise, the seat's per-snapshot updates run.
						if ( string.IsNullOrEmpty(rx["response"][n].ToString()) ) {
							(playerPanel[i].transform.Find("lblName").GetComponent("UILabel") as UILabel).text = "Loading";
							(playerPanel[i].GetComponent("UIPanel") as UIPanel).alpha = 0; ClearPlayer(i);
						} else if ( (playerPanel[i].transform.Find("lblName").GetComponent("UILabel") as UILabel).text == "Loading" || (playerPanel[i].transform.Find("lblName").GetComponent("UILabel") as UILabel).text != rx["response"][n].ToString() ) {
							// A new occupant resets dealtCards to 0, so dealing runs again for the
							// whole table.
							dealtCards = 0;
							ClearPlayer(i);
							(playerPanel[i].GetComponent("UIPanel") as UIPanel).alpha = 1;
							(playerPanel[i].transform.Find("lblName").GetComponent("UILabel") as UILabel).text = rx["response"][n].ToString();
							// The seat key is reused for the bank, avatar and flag lookups, e.g.
							// "pots3", "avat3", "p3country" for seat 3.
							n = "pots"+i;  (playerPanel[i].transform.Find("lblBank").GetComponent("UILabel") as UILabel).text = CurrencyFormat( strToFloat( rx["response"][n].ToString() ) );

							// The avatar loads in a coroutine, so the picture may appear after
							// this method returns.
							n = "avat"+i;  StartCoroutine( loadAvatar(playerPanel[i], rx["response"][n].ToString()) );
							// The country field is used directly as the flag sprite name.
							n = "p"+i+"country";  (playerPanel[i].transform.Find("imgFlag").GetComponent("UISprite") as UISprite).spriteName = rx["response"][n].ToString();
							(playerPanel[i].transform.Find("imgFold").GetComponent("UISprite") as UISprite).alpha = 0;
						} else {
							if ( activePlayerName == (playerPanel[i].transform.Find("lblName").GetComponent("UILabel") as UILabel).text ) activePlayerPanel = playerPanel[i].name;

							if (dealtCards <= 1 && hand >= 3 && hand <= 13) { n = "p"+i+"bet"; if (rx["response"][n].ToString().IndexOf("F") == -1) DealCards(i); }

							// The bank and level labels are refreshed on every snapshot for an
							// occupied seat.
							n = "pots"+i;  (playerPanel[i].transform.Find("lblBank").GetComponent("UILabel") as UILabel).text = CurrencyFormat( strToFloat( rx["response"][n].ToString() ) );
							n = "level"+i; (playerPanel[i].transform.Find("lblLevel").GetComponent("UILabel") as UILabel).text = rx["response"][n].ToString();

							if (!displayedWinners && hand >= 3) {
								// Read into the shared action field, which is compared against the
								// seat's amount label below.
								n = "p"+i+"action"; action = rx["response"][n].ToString();
								if (action == "fold") (playerPanel[i].transform.Find("imgFold").GetComponent("UISprite") as UISprite).alpha = 1;
								// A non-empty action sets the action icon to "act" plus the
								// action, e.g. "call" gives "actcall".
								if (action != string.Empty && (GameObject.Find(playerAction[i].name+"/widget/lblAmount").GetComponent("UILabel") as UILabel).text != rx["response"][n].ToString() ) {
									(GameObject.Find(playerAction[i].name+"/imgAction").GetComponent("UISprite") as UISprite).spriteName = "act"+action;
									n = "p"+i+"lbet";
									// For call, bet and raise, the amount label shows the p{i}lbet
									// value, and ShowAction fires only when that value changed.
									if (action == "call" || action == "bet" || action == "raise") {
										if ((GameObject.Find(playerAction[i].name+"/widget/lblAmount").GetComponent("UILabel") as UILabel).text != rx["response"][n].ToString()) {
											(GameObject.Find(playerAction[i].name+"/widget/lblAmount").GetComponent("UILabel") as UILabel).text = rx["response"][n].ToString();
											ShowAction(i);
										}
									} else if (action == "check") {
									} else {
										// For any other action except check, the action word
										// itself goes in the amount label. The Folded flag keeps a
										// fold from being shown twice.
										if ((GameObject.Find(playerAction[i].name+"/widget/lblAmount").GetComponent("UILabel") as UILabel).text != action && !(GameObject.Find(playerAction[i].name).GetComponent("Folded") as Folded).hasFolded) {
											(GameObject.Find(playerAction[i].name+"/widget/lblAmount").GetComponent("UILabel") as UILabel).text = action;
											ShowAction(i);
											// A fold also marks the seat as folded and animates
											// both of its dealt cards away.
											if (action == "fold") {
												(GameObject.Find(playerAction[i].name).GetComponent("Folded") as Folded).hasFolded = true;
												AnimateFoldCards(playerDealCard1[i].name);												AnimateFoldCards(playerDealCard2[i].name);
											}
											if (action == "allin") (playerPanel[i].transform.Find("AllInEffectHalo").GetComponent<ParticleSystem>() as ParticleSystem).Play(true);
										}
									}
								} else { 
									// With no action, a non-zero last bet is shown as a blind. At
									// hand 3 it becomes the small blind. At hand 4 it becomes the
									// big blind, unless the icon already reads smallblind.
									n = "p"+i+"lbet";
									if (rx["response"][n].ToString() != "$0") {
										if (hand == 3) (GameObject.Find(playerAction[i].name+"/imgAction").GetComponent("UISprite") as UISprite).spriteName = "smallblind";
										else if (hand == 4 && (GameObject.Find(playerAction[i].name+"/imgAction").GetComponent("UISprite") as UISprite).spriteName != "smallblind") (GameObject.Find(playerAction[i].name+"/imgAction").GetComponent("UISprite") as UISprite).spriteName = "bigblind";
										// ShowAction runs only when the amount changed, so
										// repeated snapshots do not replay it.
										if ((GameObject.Find(playerAction[i].name+"/widget/lblAmount").GetComponent("UILabel") as UILabel).text != rx["response"][n].ToString()) {
											(GameObject.Find(playerAction[i].name+"/widget/lblAmount").GetComponent("UILabel") as UILabel).text = rx["response"][n].ToString();
											ShowAction(i);
										}
									}
								}
								// When the seat's last bet equals blankBet, the action widget is
								// passed to AnimateAction with 0.5 and (100,74,0).
								n = "p"+i+"lbet"; if (rx["response"][n].ToString() == rx["response"]["blankBet"].ToString() || hand < 2) AnimateAction(GameObject.Find(playerAction[i].name),0.5f,new Vector3(100,74,0));
							}

							// A streak of 3 or more plays the fire effect; anything lower stops
							// it.
							n = "p"+i+"streak"; if (strToInt(rx["response"][n].ToString()) >= 3) (playerPanel[i].transform.Find("fire").GetComponent<ParticleSystem>() as ParticleSystem).Play();else (playerPanel[i].transform.Find("fire").GetComponent<ParticleSystem>() as ParticleSystem).Stop();
							if (hand < 5 ) (playerPanel[i].transform.Find("imgFold").GetComponent("UISprite") as UISprite).alpha = 0;
							// At hand 14 or below 3, the all-in halo stops and both dealt-card
							// panels of the seat are hidden.
							if (hand == 14 || hand < 3) {
								(playerPanel[i].transform.Find("AllInEffectHalo").GetComponent<ParticleSystem>() as ParticleSystem).Stop();
								(GameObject.Find(playerDealCard1[i].name).GetComponent("UIPanel") as UIPanel).alpha = 0;
								(GameObject.Find(playerDealCard2[i].name).GetComponent("UIPanel") as UIPanel).alpha = 0;
							}

							// An "F" anywhere in the seat's bet text shows the fold marker.
							n = "p"+i+"bet"; if (rx["response"][n].ToString().IndexOf("F") != -1) (playerPanel[i].transform.Find("imgFold").GetComponent("UISprite") as UISprite).alpha = 1;
						} 
							// This and the rest of the loop body run for every seat, occupied or
							// not.
							if (dealer == i) (playerPanel[i].transform.Find("imgDealer").GetComponent("UISprite") as UISprite).alpha = 1;
							else (playerPanel[i].transform.Find("imgDealer").GetComponent("UISprite") as UISprite).alpha = 0;

							// Below hand 5 or from hand 13 on, each seat's timer is stopped and
							// the wait controls are reset, once per seat.
							if (hand < 5 || hand >= 13) { stopTimer(playerPanel[i]); resetWaitControls();}

							// At hand 14 every seat's cards panel fades in. Below hand 5, the
							// previous winners are unmarked and the board cards and their win
							// highlights are hidden. These table-wide steps repeat for each of the
							// nine seats.
							if (hand == 14) TweenAlpha.Begin (GameObject.Find( playerPanel [i].name + "/pnlCards"), 0.3f, 1);
							else if (hand < 5) {
								// Iterates whatever winners held from the last hand-14 snapshot.
								foreach(string w in (System.Collections.IEnumerable)winners) {
									unmarkWinner(w);
								}
								// Reset together with the unmarking, so winner counting starts
								// again from 0.
								winnerCount = 0; 
								(GameObject.Find("pnlTable/imgCard1").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard2").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard3").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard4").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard5").GetComponent("UISprite") as UISprite).alpha = 0;	

								(GameObject.Find("pnlTable/imgCard1/win").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard2/win").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard3/win").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard4/win").GetComponent("UISprite") as UISprite).alpha = 0;
								(GameObject.Find("pnlTable/imgCard5/win").GetComponent("UISprite") as UISprite).alpha = 0;

								// Each seat's cards panel fades out while the hand is below 5.
								TweenAlpha.Begin (GameObject.Find( playerPanel [i].name + "/pnlCards"), 0.3f, 0);
						}					
					}
					if (hand >= 3 && dealtCards != 2) dealtCards ++;
					// end Players
					if (hand < 5) {
						// Below hand 5 the three street flags are cleared, so the board reveals
						// below can run again in the next hand.
						dealtFlop = false; 
						dealtTurn = false; 
						dealtRiver = false;
						(GameObject.Find("pnlTable/lblRake").GetComponent("UILabel") as UILabel).text = string.Empty;
						(GameObject.Find("pnlTable/lblRake").GetComponent("UILabel") as UILabel).transform.position = new Vector3(24,162,0);
						(GameObject.Find("pnlTable/lblRake").GetComponent("UILabel") as UILabel).alpha = 1;
					}
					// From hand 5, seat 4's two dealt-card panels are hidden and its cards panel
					// fades in instead.
					if (hand >= 5 ) {
						(GameObject.Find(playerDealCard1[4].name).GetComponent("UIPanel") as UIPanel).alpha = 0;
						(GameObject.Find(playerDealCard2[4].name).GetComponent("UIPanel") as UIPanel).alpha = 0;
						TweenAlpha.Begin (GameObject.Find("pnlPlayer4/pnlCards"), 0.3f, 1);
					}
					// The flop, turn and river reveals start at hand 6, 8 and 10, each only while
					// its flag is still false.
					if (hand >= 6 && !dealtFlop ) StartCoroutine(showFlop());
					if (hand >= 8 && !dealtTurn) showTurn();
					if (hand >= 10 && !dealtRiver) showRiver();
					// Controls are hidden at hand 1 or below and from hand 13 on.
					if (hand <= 1 || hand >= 13 )  hideControls();
					// start player timer
					if (hand >= 5 && hand <= 12)  StartCoroutine(startTimer());
					// end player timer

					if (rx["response"]["winner1"].ToString() != string.Empty && hand >= 14) {
						(GameObject.Find("pnlTable/pnlWinner/Label").GetComponent("UILabel") as UILabel).text = rx ["response"] ["dealertxt"].ToString();
						if ((GameObject.Find("pnlTable/lblRake").GetComponent("UILabel") as UILabel).text != rx["response"]["rake"].ToString()) {
							TweenPosition tp = TweenPosition.Begin(GameObject.Find("pnlTable/lblRake"),0.5f,new Vector3(0,0,0));
							tp.delay = 0; tp.duration = 2;
							tp.from = new Vector3(24,162,0);
							tp.to = new Vector3(24,220,0);
							tp.Play(true);
							(GameObject.Find("pnlTable/lblRake").GetComponent("UILabel") as UILabel).text = rx["response"]["rake"].ToString();
							TweenAlpha rt = TweenAlpha.Begin(GameObject.Find("pnlTable/lblRake"), 0.3f,0);
							rt.delay = 1.7f;
							rt.duration = 0.3f;
							rt.Play(true);
						}
						// One winner animation coroutine is started per entry in winners, on every
						// snapshot that meets the condition above.
						foreach(string n in (System.Collections.IEnumerable)winners) {
						    StartCoroutine(animateWinners(n));
						}
						displayedWinners = true;
						// A non-empty jackpot win shows the amount and key, plays two sounds and
						// starts the four effects on the jackpot panel.
						if (rx["response"]["jackpotWin"].ToString() != string.Empty) {
							(GameObject.Find("pnlJackpotWin/lblTitle").GetComponent("UILabel") as UILabel).text = CurrencyFormat(UnityBuiltins.parseInt(rx["response"]["jackpotWin"].ToString()));
							(GameObject.Find("pnlJackpotWin/lblDetails").GetComponent("UILabel") as UILabel).text = rx["response"]["jackpotKey"].ToString();
							serialNumber = "buychips"; PlaySoundFile(serialNumber);
							serialNumber = "applause2"; PlaySoundFile(serialNumber);
							TweenAlpha.Begin(GameObject.Find("pnlJackpotWin"), 0.3f,1);
							(GameObject.Find("pnlJackpotWin/LevelUpEffect1").GetComponent<ParticleSystem>() as ParticleSystem).Play(true);
							(GameObject.Find("pnlJackpotWin/LevelUpEffect2").GetComponent<ParticleSystem>() as ParticleSystem).Play(true);
							(GameObject.Find("pnlJackpotWin/LevelUpEffect3").GetComponent<ParticleSystem>() as ParticleSystem).Play(true);
							(GameObject.Find("pnlJackpotWin/LevelUpEffect4").GetComponent<ParticleSystem>() as ParticleSystem).Play(true);
						}
					}
					// At hand 15 the five board cards and the winner panel fade to 0 over 1
					// second.
					if (hand == 15) {
						TweenAlpha.Begin (GameObject.Find("pnlTable/imgCard1"), 1,0);
						TweenAlpha.Begin (GameObject.Find("pnlTable/imgCard2"), 1,0);
						TweenAlpha.Begin (GameObject.Find("pnlTable/imgCard3"), 1,0);
						TweenAlpha.Begin (GameObject.Find("pnlTable/imgCard4"), 1,0);
						TweenAlpha.Begin (GameObject.Find("pnlTable/imgCard5"), 1,0);
						TweenAlpha.Begin (GameObject.Find("pnlTable/pnlWinner"), 1,0);
					
						// For all nine seats, the winner, side and split halos and the chips
						// effect stop, and the winner image fades out.
						for (int i=0; i<9; i++) {
								(GameObject.Find(playerPanel [i].name+"/WinnerEffectHalo").GetComponent<ParticleSystem>() as ParticleSystem).Stop();
								(GameObject.Find(playerPanel [i].name+"/SideEffectHalo").GetComponent<ParticleSystem>() as ParticleSystem).Stop();
								(GameObject.Find(playerPanel [i].name+"/SplitEffectHalo").GetComponent<ParticleSystem>() as ParticleSystem).Stop();
								(GameObject.Find(playerPanel [i].name+"/WinnerEffectChips").GetComponent<ParticleSystem>() as ParticleSystem).Stop();
							TweenAlpha.Begin(GameObject.Find(playerPanel[i].name+"/imgWinner"), 1,0);
						}					
					}
					(GameObject.Find("pnlWinPot/lblPot").GetComponent("UILabel") as UILabel).text = rx["response"]["tablepot"].ToString();

				}
			} catch (Exception e) {
				// The error is logged and the socket unbound; the method then continues to the
				// hand-rank step and the next sync.
				Debug.Log("ERROR: " + e);
				// Runs only when the table update threw an exception.
				unbindSocket();
			}      
		}
		// Reached only when response was null; the next sync is scheduled without any update.
		if (rx == null) { StartCoroutine (syncServer ()); return; }
		// Hides the hand-rank panel when seat 4 has no first card or the cleaned first board card
		// is empty. A seated player gets a fade; with myPos -1 the alpha is set straight to 0. An
		// unseated viewer never sees the panel.
		if (rx ["response"] ["cards4a"].ToString() == string.Empty || cleanCard (rx ["response"] ["tablecards0"].ToString()) == string.Empty) {
			if (myPos != -1) TweenAlpha.Begin (GameObject.Find ("pnlPlayer4/HandRank"), 0.3f, 0); else (GameObject.Find ("pnlPlayer4/HandRank").GetComponent ("UIPanel") as UIPanel).alpha = 0;
		} else if (myPos == -1) (GameObject.Find ("pnlPlayer4/HandRank").GetComponent ("UIPanel") as UIPanel).alpha = 0;
		// Runs once per change of hand, including changes made by snapshots the try block skipped,
		// since hand is then left unchanged.
		if (hand != lasthand) {
			// A rank is requested only after hand 3, when seat 4 has a card and the first board
			// card is present.
			if (hand > 3 && rx ["response"] ["cards4a"].ToString () != string.Empty && cleanCard (rx ["response"] ["tablecards0"].ToString ()) != string.Empty) {
				// Builds a quoted, comma-separated list of the seven cleaned cards. Cleaned values
				// A to G give 'A','B','C','D','E','F','G'.
				string json = "'" +
					cleanCard (rx ["response"] ["cards4a"].ToString ()) + "','" +
					cleanCard (rx ["response"] ["cards4b"].ToString ()) + "','" +
					cleanCard (rx ["response"] ["tablecards0"].ToString ()) + "','" +
					cleanCard (rx ["response"] ["tablecards1"].ToString ()) + "','" +
					cleanCard (rx ["response"] ["tablecards2"].ToString ()) + "','" +
					cleanCard (rx ["response"] ["tablecards3"].ToString ()) + "','" +
					cleanCard (rx ["response"] ["tablecards4"].ToString ()) + "'";
				usr.SetField ("data", json);
				socket.Emit ("get_rank", usr);
			}
			// Updated even when no rank was requested, so a stage without cards is not retried
			// until hand changes again.
			lasthand = hand;
			// Each hand change resets playerActive to -1 and timeLastAction to 0.
			playerActive = -1;
			timeLastAction = 0;
		}		
		// The next sync is always scheduled, including after an error.
		StartCoroutine (syncServer ());		
	}
}
