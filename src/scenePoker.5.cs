/*
 * Runs the poker table's action controls and side panels from scene state shared across the
 * partial class. hideControls recomputes callamount from tablebet and playerbet and arms the
 * pre-action "waiting" toggles. The toggle handlers record their on/off state only in sprite
 * names, and when the player's turn arrives showControls reads those same sprite names to either
 * send an automatic fold, check or call through sendAction or reveal the action panel with buttons
 * enabled against mypot, bigBlind and mraise. Other methods reveal community cards, turn slider
 * positions into bet and buy-in amounts, load masked avatars, play sounds, queue speech and enter
 * jackpot tiers through poker.api, so sprite-name strings must match exactly between handlers and
 * readers.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class scenePoker : MonoBehaviour {
    
	/// <summary>
	/// Tests the armed wait toggles in a fixed order, and the first match sends its action and
	/// skips the panel entirely, so an armed auto-fold wins over every other toggle. Only when none
	/// applies is the action panel prepared and shown, with its buttons enabled according to the
	/// stack.
	/// </summary>
	public virtual void showControls (string panel) {
	    if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName == "btnAutoFold") {
	   		StartCoroutine ( sendAction("fold",0) ); 
		} else if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName == "btnAutoCall" && autoCall == callamount) {
	   		// Fires only while autoCall, the call amount remembered when the toggle was armed,
	   		// still equals the current callamount; if someone raised since, e.g. armed at 200 and
	   		// now 400, this branch is skipped.
	   		StartCoroutine ( sendAction("call",0) ); 
		} else if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName == "btnAutoCheck" && callamount == 0) {
	   		StartCoroutine ( sendAction("check",0) ); 
		} else if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName == "btnAutoCallAny") {
			// Call-any follows whatever is owed: it checks when nothing is owed and calls any
			// amount otherwise.
			if(callamount==0) {
				StartCoroutine ( sendAction("check",0) ); 
			} else {
				StartCoroutine ( sendAction("call",0) ); 
			}
		} else if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName == "btnAutoCheckFold" && callamount == 0) {
	   		StartCoroutine ( sendAction("check",0) ); 
		} else if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName == "btnAutoCheckFold") {
			if(callamount==0) {
				StartCoroutine ( sendAction("check",0) ); 
			} else {
				// Reaches here only when check/fold is armed and something is owed, because the
				// branch above already took the callamount of 0 case.
				StartCoroutine ( sendAction("fold",0) ); 
			}
		} else {
			((UIPanel)GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha = 0f;
			// With less than one big blind left, betting and raising are disabled and only the
			// all-in button under the check panel is offered.
			if(mypot<bigBlind) {
				((UIButton)GameObject.Find("btnBet").GetComponent(typeof(UIButton))).isEnabled=false;
				((UIButton)GameObject.Find("btnRaise").GetComponent(typeof(UIButton))).isEnabled=false;
				((UIButton)GameObject.Find("btnCheckAllin").GetComponent(typeof(UIButton))).isEnabled=true;
			} else {
				((UIButton)GameObject.Find("btnBet").GetComponent(typeof(UIButton))).isEnabled=true;
				((UIButton)GameObject.Find("btnRaise").GetComponent(typeof(UIButton))).isEnabled=true;
				((UIButton)GameObject.Find("btnCheckAllin").GetComponent(typeof(UIButton))).isEnabled=false;
			
				// If the stack cannot cover mraise, the raise button is replaced by the call
				// panel's all-in button.
				if(mypot<mraise) {
					((UIButton)GameObject.Find("btnRaise").GetComponent(typeof(UIButton))).isEnabled=false;
					((UIButton)GameObject.Find("btnCallAllin").GetComponent(typeof(UIButton))).isEnabled=true;
				} else {
					((UIButton)GameObject.Find("btnRaise").GetComponent(typeof(UIButton))).isEnabled=true;
					((UIButton)GameObject.Find("btnCallAllin").GetComponent(typeof(UIButton))).isEnabled=false;
				}
			}
		
			Debug.Log("I want to show => " + panel);
        	// If the bet panel is already fully visible the method stops here, leaving the open
        	// panels as they are; the button enable states above have still been refreshed.
        	if((((UIPanel)GameObject.Find("pnlBetAction").GetComponent(typeof(UIPanel)))).alpha == 1) {
        		return;
        	}
			((UIPanel)GameObject.Find("pnlCheckAction").GetComponent(typeof(UIPanel))).alpha = 0;
			((UIPanel)GameObject.Find("pnlCallAction").GetComponent(typeof(UIPanel))).alpha = 0;
			((UIPanel)GameObject.Find("pnlBetAction").GetComponent(typeof(UIPanel))).alpha = 0;
			// Labels are only rewritten when something is owed; with callamount 0 they keep their
			// previous text.
			if(callamount>0) {
				Debug.Log("Setting call amount => " + callamount);
				((UILabel)GameObject.Find("pnlCallAction/btnCall/Label").GetComponent(typeof(UILabel))).text = CurrencyFormat(callamount);
				((UILabel)GameObject.Find("pnlAllinAction/btnAllin/Label").GetComponent(typeof(UILabel))).text = CurrencyFormat(mypot);
				((UILabel)GameObject.Find("pnlCallAction/btnCallAllin/Label").GetComponent(typeof(UILabel))).text = CurrencyFormat(mypot);
                ((UILabel)GameObject.Find("pnlCheckAction/btnCheckAllin/Label").GetComponent(typeof(UILabel))).text = CurrencyFormat(mypot);
			}
        	Debug.Log("Showing => " + panel);
			// The bet panel is set straight to alpha 1 instead of tweened, so the alpha test above
			// sees it as open on the very next call; other panels fade in over 0.3 seconds.
			if(panel=="pnlBetAction") {
				(((UIPanel)GameObject.Find(panel).GetComponent(typeof(UIPanel)))).alpha = 1;
			} else {
        		TweenAlpha.Begin(GameObject.Find(panel), 0.3f, 1); 
			}
	    }
	}

	/// <summary>
	/// callamount is recomputed first because the waiting-toggle labels below and the later
	/// showControls call both read it. All four action panels fade out, then the waiting panel is
	/// hidden for an empty stack or a folded player. It is shown only for a seated player (myPos
	/// not -1) with hand between 5 and 10 inclusive. An unseated player inside that range matches
	/// no branch, so the panel's alpha is left unchanged.
	/// </summary>
	public virtual void hideControls() {
		callamount = tablebet - playerbet;
       	TweenAlpha.Begin(GameObject.Find("pnlCheckAction"), 0.3f, 0); 
        TweenAlpha.Begin(GameObject.Find("pnlCallAction"), 0.3f, 0); 
        TweenAlpha.Begin(GameObject.Find("pnlBetAction"), 0.3f, 0);
        TweenAlpha.Begin(GameObject.Find("pnlAllinAction"), 0.3f, 0);
       	if(mypot<=0) {
            ((UIPanel)GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha = 0f;
        } else if(myAction == "fold") {
            ((UIPanel)GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha = 0f;
        } else if(myPos!=-1 && (hand>=5 && hand<=10)) {
            // Nothing owed, so the call toggle reads CHECK with an empty amount label.
            if(callamount==0) {
                ((UILabel)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall/Label").GetComponent(typeof(UILabel))).text = string.Empty;
                ((UILabel)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall/StaticText").GetComponent(typeof(UILabel))).text = "CHECK";
            } else {   
                ((UILabel)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall/Label").GetComponent(typeof(UILabel))).text = CurrencyFormat(callamount);
                // When the call would take the whole stack, e.g. 500 owed with 300 left, the
                // toggle reads ALL-IN and the call-any toggle is hidden. The sprite becomes the
                // all-in off sprite unless it already shows an all-in sprite, so an armed all-in
                // survives.
                if(callamount >= mypot) {
                    ((UILabel)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall/StaticText").GetComponent(typeof(UILabel))).text = "ALL-IN";
                    if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName!="btnAutoAllInOff" && ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName!="btnAutoAllIn") {
                        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoAllInOff";
                    }
                    ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).alpha = 0;
                } else {                    
                    ((UILabel)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall/StaticText").GetComponent(typeof(UILabel))).text = "CALL";
                    // A check sprite left over from an earlier street would mean "check" while a
                    // bet is now pending, so it is switched to the call-off sprite.
                    if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName=="btnAutoCheckOff" || ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName=="btnAutoCheck") {
                        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallOff";
                    }
                    // An armed call is disarmed when the owed amount changed since arming, so the
                    // player is not auto-called into a larger bet.
                    if(autoCall!=callamount) {
                        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallOff";
                    }
                }
            }
            ((UIPanel)GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha = 1;
        } else if(hand<5 || hand>10) {
            ((UIPanel)GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha = 0f;
        }
	}
    
    
    /// <summary>
    /// Coroutine that must be started with StartCoroutine. dealtFlop is set before any wait so
    /// other code sees it at once, and the three cards fade in 0.1 seconds apart.
    /// </summary>
    public virtual IEnumerator showFlop () {
        dealtFlop = true;
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard1"), 0.3f, 1); 
        yield return new WaitForSeconds(.1f);
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard2"), 0.3f, 1); 
        yield return new WaitForSeconds(.1f);     
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard3"), 0.3f, 1);
    }
    
    /// <summary>
    /// Marks the turn as dealt and fades in the fourth card.
    /// </summary>
    public virtual void showTurn () {
        dealtTurn = true;
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard4"), 0.3f, 1);
    }

    /// <summary>
    /// Marks the river as dealt and fades in the fifth card.
    /// </summary>
    public virtual void showRiver () {
        dealtRiver = true;
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard5"), 0.3f, 1); 
    }

	/// <summary>
	/// Slider callback: UIProgressBar.current is only set while the slider is reporting a change,
	/// so this must be wired as that slider's handler.
	/// </summary>
	public virtual void setBetAmount() { 
        float currentValue = 0;
       	currentValue = UIProgressBar.current.value;
       	showBetAmount(currentValue);
    }

   	/// <summary>
   	/// Squares the slider value so the low end gives finer steps, then adds the minimum bet. When
   	/// mraise exceeds the stack the bet is the whole stack. Example with mypot 1000 and mraise 200:
   	/// slider 0.5 gives round(0.25*800)=200, bet 400, and slider 1.0 gives 1000. With mraise 0 or
   	/// less, bigBlind is the floor: bigBlind 20 and slider 0.5 give round(0.25*980)=245, bet 265.
   	/// </summary>
   	public virtual void showBetAmount (float currentValue) {
        int totalAmount = 0;
        if(mraise > mypot) {
            totalAmount = (int)mypot;
            myBetAmount = mypot;
        } else if(mraise > 0) {
            totalAmount = (int)Mathf.Round((currentValue*currentValue)*(mypot-mraise));
            myBetAmount = totalAmount+mraise;
        } else {
            totalAmount = (int)Mathf.Round((currentValue*currentValue)*(mypot-bigBlind));
            myBetAmount = totalAmount+bigBlind;
        }
        Debug.Log("Set bet amount " + CurrencyFormat(myBetAmount));
        ((UILabel)GameObject.Find("sldBetAmount/Label").GetComponent(typeof(UILabel))).text = CurrencyFormat(myBetAmount);
    }

    /// <summary>
    /// An empty string yields 0 before any parse is attempted; other input goes to the UnityScript
    /// parser.
    /// </summary>
    public virtual float strToFloat (string val) {
        if(val==string.Empty) {
            return 0f;
        } else {
            return UnityScript.Lang.UnityBuiltins.parseFloat(val);
        }
    }

    /// <summary>
    /// Same rule as strToFloat: empty yields 0, anything else goes to the UnityScript integer
    /// parser.
    /// </summary>
    public virtual int strToInt (string val) {
        if(val==string.Empty) {
            return 0;
        } else {
            return UnityScript.Lang.UnityBuiltins.parseInt(val);
        }
    }

    /// <summary>
    /// The "n0" format rounds to whole units and inserts the current culture's group separators,
    /// e.g. 1234.6 becomes "$1,235" under an en-US culture.
    /// </summary>
    public virtual string CurrencyFormat (float number) {
    	return "$" + number.ToString("n0");
    }

	/// <summary>
	/// Shows the fail_pic placeholder first so the slot is not blank during the download. Names
	/// containing ".jpg" after the first character load from the server stored in PlayerPrefs
	/// "server", and anything else is treated as a profile id for the Facebook picture endpoint.
	/// Coroutine; must be started with StartCoroutine.
	/// </summary>
	public virtual IEnumerator  loadAvatar (GameObject pnlPlayer, string avatar) {
        Texture2D tex = default(Texture2D);
        ((UITexture)GameObject.Find(pnlPlayer.name + "/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D)Resources.Load("fail_pic", typeof(Texture2D));
        string url = string.Empty;

        if(avatar.IndexOf(".jpg") > 0) {
            url = PlayerPrefs.GetString("server") + "avatars/" + avatar;
        } else {
            url = "https://graph.facebook.com/" + avatar + "/picture?type=large";
        }
		WWW www = new WWW(url);
        // Suspends until the request finishes, successful or not.
        yield return www;
        // After a failed download, or when reading the texture fails, tex stays null; a read
        // error is only logged.
        try {
            if (www.error == null) tex = www.texture;
        } catch (Exception) {
            Debug.Log ("Failed to load image");
        }
        
        ((UITexture)GameObject.Find(pnlPlayer.name + "/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;

        // The mask is applied only if the MaskedTexture shader is found. Without it, the
        // downloaded texture, or null after a failure, stays on the avatar unmasked.
        Texture2D mask = Resources.Load<Texture2D>("avatar_mask");
        Shader shader = Shader.Find( "MaskedTexture" );
        if( shader != null ) { 
            Material material = new Material( shader );
            // A failed load puts the placeholder back instead of leaving a null texture.
            if(tex != null) {
                material.mainTexture = tex;
            } else {
                ((UITexture)GameObject.Find(pnlPlayer.name + "/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D)Resources.Load("fail_pic", typeof(Texture2D));
            }
            // An empty avatar name also falls back to the placeholder.
            if(avatar==string.Empty) {
                ((UITexture)GameObject.Find(pnlPlayer.name + "/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D)Resources.Load("fail_pic", typeof(Texture2D));
            }
            material.SetTexture("_Mask", mask);
            ((UITexture)GameObject.Find(pnlPlayer.name + "/imgAvatar").GetComponent(typeof(UITexture))).material = material;
        }
 	}
 
   	/// <summary>
   	/// Returns silently whenever lastSerialNumber equals serialNumber, or for an empty name. Some
   	/// sounds chain a follow-up through a recursive call, and each follow-up passes the same
   	/// guards. A fold only adds the groan from hand 7 on. Load or playback exceptions are logged
   	/// and swallowed.
   	/// </summary>
   	public virtual void PlaySoundFile (string file) {
   		if(lastSerialNumber == serialNumber) { 
   			return;     
		}
       	if(file==string.Empty) {
           	return;
        }
        try {
           	Debug.Log("Playing Sound " + file);
         	AudioClip sound = (AudioClip)Resources.Load("Sounds/" + file, typeof(AudioClip));
           	NGUITools.PlaySound(sound,1.0f,1.0f);
           	if(file=="fold" && hand>=7) PlaySoundFile ("crowd-groan");
           	if(file=="allin") PlaySoundFile ("shock1");
           	if(file=="raise") PlaySoundFile ("shock2");
           	if(file=="collectchips") PlaySoundFile ("applause1");
		} catch (Exception e) {
        	Debug.Log("Playing Sound Error: " + e);                
        }            
    }
    
	/// <summary>
	/// Stores the reverse of the toggle: checked saves 0 and unchecked saves 1, so readers of
	/// "Vibrate" must use that mapping.
	/// </summary>
	public virtual void setVibrate () {
		bool on = true;
  		if (((UIToggle)GameObject.Find("chkVibrate").GetComponent(typeof(UIToggle))).value == on ) { 
        	PlayerPrefs.SetInt("Vibrate",0);
  		} else {
        	PlayerPrefs.SetInt("Vibrate",1);
  		}
  	}

	/// <summary>
	/// Same inverted mapping as setVibrate: checked saves 0 under "Voice".
	/// </summary>
	public virtual void setVoice () {
		bool on = true;
  		if (((UIToggle)GameObject.Find("chkVoice").GetComponent(typeof(UIToggle))).value == on ) { 
        	PlayerPrefs.SetInt("Voice",0);
  		} else {
        	PlayerPrefs.SetInt("Voice",1);
  		}
  	}
  	
  	/// <summary>
  	/// Drops the sentence if the voice toggle is off, the sentence is empty, or it equals the last
  	/// one. It is also dropped within 3 whole seconds of the last spoken one: ticks are 100 ns, so
  	/// dividing by 10,000,000 gives seconds, and integer division turns 2.9 s into 2. lastStatus is
  	/// updated before the time test, so a sentence dropped by the rate limit still counts as the
  	/// last one.
  	/// </summary>
  	public virtual void TextToSpeech (object sentence) {
  		bool on = true;
  		if(((UIToggle)GameObject.Find("chkVoice").GetComponent(typeof(UIToggle))).value != on || object.Equals(sentence, string.Empty)) {
    		return;
   		}
        if(object.Equals(lastStatus, sentence)) {
	      	return;
    	}
        lastStatus = (string)sentence;
    	if((DateTime.Now.Ticks - timeLastStatus)/(long)10000000 < 3) {
    		return;
        }
        timeLastStatus = DateTime.Now.Ticks;
       	Debug.Log("SAY: " + sentence);
       	EasyTTSUtil.SpeechAdd((string)sentence);
    }
    
    /// <summary>
    /// The ceiling is the lesser of maxBuyIn and the bank balance, and the slider scales it before
    /// minBuyIn clamps from below. Example: maxBuyIn 2000, bank 1500, minBuyIn 200, slider 0.1
    /// gives 150, raised to 200; the minimum can therefore exceed the bank.
    /// </summary>
    public virtual void setBuyInAmount() {
       	Debug.Log("setBuyInAmount");
       	float setMax = maxBuyIn;
       	if(strToFloat(PlayerPrefs.GetString("playerBankAmount"))<maxBuyIn) setMax = strToFloat(PlayerPrefs.GetString("playerBankAmount"));
       	Debug.Log("Max Buy In => " + setMax);
       	buyInAmount = Mathf.Round(UIProgressBar.current.value*setMax);
        if(buyInAmount<minBuyIn) buyInAmount = minBuyIn;
        ((UILabel)GameObject.Find("sldBuyInAmount/Static").GetComponent(typeof(UILabel))).text = CurrencyFormat(buyInAmount);
    }

    /// <summary>
    /// Waits for the API coroutine to finish before reading poker.data.
    /// </summary>
    public virtual IEnumerator buyIntoJackpot (object amount) {
        yield return StartCoroutine ( poker.api("buy_jackpot.php?amount=" + amount ) );
        jackpotResponse(poker.data);
    }

    /// <summary>
    /// "0" means the bank is too low and an empty reply means not seated. Either failure turns all
    /// three tier toggles off, and any other reply leaves the panel unchanged.
    /// </summary>
    public virtual void jackpotResponse(object response) {
        if(object.Equals(response, "0") || object.Equals(response, string.Empty)) {
            if(object.Equals(response, "0")) {
                ((UILabel)GameObject.Find("pnlJackpot/lblJackpot").GetComponent(typeof(UILabel))).text = "You don't have enough in your bank.";
            } else {
                ((UILabel)GameObject.Find("pnlJackpot/lblJackpot").GetComponent(typeof(UILabel))).text = "You must be seated to enter Jackpot.";
            }
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotHi").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotMed").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotLow").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";     
        }
    }

    /// <summary>
    /// The three tier buttons act as a radio group that can be cleared: the other two turn off,
    /// this one flips, and the server gets the tier name when turning on or "none" when turning
    /// off.
    /// </summary>
    public virtual void btnJackpotLow () {
        ((UISprite)GameObject.Find("pnlJackpot/btnJackpotHi").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
        ((UISprite)GameObject.Find("pnlJackpot/btnJackpotMed").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
        if(((UISprite)GameObject.Find("pnlJackpot/btnJackpotLow").GetComponent(typeof(UISprite))).spriteName == "buttonCheckSmallOff") {
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotLow").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOn";
            StartCoroutine(buyIntoJackpot("low"));
        } else {
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotLow").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
            StartCoroutine(buyIntoJackpot("none"));
        } 
    }

    public virtual void btnJackpotMed () {
        ((UISprite)GameObject.Find("pnlJackpot/btnJackpotHi").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
        ((UISprite)GameObject.Find("pnlJackpot/btnJackpotLow").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
        if(((UISprite)GameObject.Find("pnlJackpot/btnJackpotMed").GetComponent(typeof(UISprite))).spriteName == "buttonCheckSmallOff") {
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotMed").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOn";
            StartCoroutine(buyIntoJackpot("med"));
        } else {
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotMed").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
            StartCoroutine(buyIntoJackpot("none"));
        }
    }

    public virtual void btnJackpotHi () {
        ((UISprite)GameObject.Find("pnlJackpot/btnJackpotMed").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
        ((UISprite)GameObject.Find("pnlJackpot/btnJackpotLow").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
        if(((UISprite)GameObject.Find("pnlJackpot/btnJackpotHi").GetComponent(typeof(UISprite))).spriteName == "buttonCheckSmallOff") {
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotHi").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOn";
            StartCoroutine(buyIntoJackpot("hi"));    
        } else {
            ((UISprite)GameObject.Find("pnlJackpot/btnJackpotHi").GetComponent(typeof(UISprite))).spriteName = "buttonCheckSmallOff";
            StartCoroutine(buyIntoJackpot("none"));
        }
    }
    
    /// <summary>
    /// Fades out the win panel and stops its four particle effects.
    /// </summary>
    public virtual void btnJackpotOK() {
        TweenAlpha.Begin(GameObject.Find("pnlJackpotWin"), 0.3f, 0); 
        GameObject.Find("pnlJackpotWin/LevelUpEffect1").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("pnlJackpotWin/LevelUpEffect2").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("pnlJackpotWin/LevelUpEffect3").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("pnlJackpotWin/LevelUpEffect4").GetComponent<ParticleSystem>().Stop();
    }

    /// <summary>
    /// callamount is zeroed first, so the test below always selects the check-off sprite. Call-any
    /// is made visible again because hideControls hides it in the all-in case.
    /// </summary>
    public virtual void resetWaitControls () {
        callamount = 0;
        ((UIPanel)GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha=0;
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName="btnAutoFoldOff";
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckFoldOff";
        if(callamount == 0) {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckOff";               
        } else {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCallOff";               
        }
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName="btnAutoCallAnyOff";       
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).alpha = 1;       
    }
    
    /// <summary>
    /// The wait toggles are mutually exclusive: the others are switched off, then this one flips.
    /// </summary>
    public virtual void btnWaitCheckFold () {
       	PlaySoundFile("button2");
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName="btnAutoFoldOff";
        if(callamount == 0) {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckOff";               
        } else {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCallOff";               
        }
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName="btnAutoCallAnyOff";               

        if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName=="btnAutoCheckFoldOff") {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckFold";
        } else {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckFoldOff";               
        }
    }

    /// <summary>
    /// Same exclusion as btnWaitCheckFold, flipping the auto-fold toggle.
    /// </summary>
    public virtual void btnWaitFold (object @event) {
        PlaySoundFile("button2");
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckFoldOff";
        if(callamount == 0) {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckOff";               
        } else {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCallOff";               
        }
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName="btnAutoCallAnyOff";               
		
        if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName=="btnAutoFoldOff") {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName="btnAutoFold";
        } else {
            ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName="btnAutoFoldOff";               
        }
    }
    
    /// <summary>
    /// Arming call stores the current callamount in autoCall. showControls fires only while the two
    /// still match, and hideControls disarms the toggle when they differ.
    /// </summary>
    public virtual void btnWaitCall (object @event) {
        PlaySoundFile("button2");
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName="btnAutoFoldOff";
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckFoldOff";
        ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName="btnAutoCallAnyOff";               
        if(callamount == 0) {
            if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName=="btnAutoCheckOff") {
                ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCheck";
            } else {
                ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCheckOff";               
            } 
        } else {
            if(((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName=="btnAutoCallOff") {
                ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCall";
                autoCall = callamount;
            } else {
                ((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName="btnAutoCallOff";               
                autoCall = 0;
            }
        }
    }
}
