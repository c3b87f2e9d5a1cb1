/*
 * Drives the visual side of a nine-seat poker table: dealing and folding card animations, action
 * pop-ups, the post-hand point countdown, winner highlighting, seat clicks and the per-seat turn
 * timer. Most effects are NGUI tweens on objects found by name or path. OpenAction, FadeAction,
 * AnimateWin and FinishPoints read UITweener.current, so they only make sense when run from a
 * tween's onFinished. ShowAction and AnimateAction chain into them that way. Shared fields carry
 * state between calls: activePlayer, playerActive, mypot, tablebet, playerbet, winpot and
 * timeLastAction link startTimer, the timer helpers and the countdown. Joining a seat goes over
 * the socket or through the HTTP api, depending on useSockets.
 */
using System;
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;
using SocketIO;
using Facebook.Unity.EP;

public partial class scenePoker : MonoBehaviour {

    /// <summary>
    /// Detaches every handler this scene registered on the socket, so socket events stop reaching
    /// this scene's methods; btnProfile calls it before switching scenes.
    /// </summary>
    public virtual void unbindSocket()
    {
        socket.Off("open", TestOpen);
        socket.Off("gotPoker", gotPoker);
        socket.Off("gotSync", gotSync);
        socket.Off("gotChat", gotChat);
        socket.Off("gotRank", gotRank);
        socket.Off("gotJoinGame", gotJoinGame);
        socket.Off("error", TestError);
        socket.Off("close", TestClose);
    }



    /// <summary>
    /// Turns a server card string into the short rank-plus-lowercase-suit form, e.g. "10-S" becomes
    /// "T-S", then "T-s", then "Ts". The "10" swap must come first, because it is the only
    /// two-character rank. Every uppercase S, H, D or C in the string is lowered, not just the last
    /// character.
    /// </summary>
    public virtual string cleanCard(string card)
    {
        card = card.Replace("10", "T");
        card = card.Replace("na", string.Empty);
        card = card.Replace("facedown", string.Empty);
        card = card.Replace("S", "s");
        card = card.Replace("H", "h");
        card = card.Replace("D", "d");
        card = card.Replace("C", "c");
        card = card.Replace("-", string.Empty);
        return card;
    }

    /// <summary>
    /// Resets one seat's visuals for a new hand. It stops the turn timer and all five halo and fire
    /// effects, then hides the action panel, both dealt cards, the fold marker and the timer sprite
    /// by setting alpha to 0 rather than disabling objects.
    /// </summary>
    public virtual void ClearPlayer(int i)
    {
        stopTimer(playerPanel[i]);
        playerPanel[i].transform.Find("WinnerEffectHalo").GetComponent<ParticleSystem>().Stop();
        playerPanel[i].transform.Find("SideEffectHalo").GetComponent<ParticleSystem>().Stop();
        playerPanel[i].transform.Find("SplitEffectHalo").GetComponent<ParticleSystem>().Stop();
        playerPanel[i].transform.Find("AllInEffectHalo").GetComponent<ParticleSystem>().Stop();
        playerPanel[i].transform.Find("fire").GetComponent<ParticleSystem>().Stop();

        // Reset action panel
        UIPanel panelPlayerAction = (UIPanel)GameObject.Find(playerAction[i].name).GetComponent(typeof(UIPanel));
        // GameObject.Find above looks the panel up by the stored object's name, so it returns the
        // first active object with that name in the scene.
        panelPlayerAction.alpha = 0.0f;

        // Reset dealt cards
        UIPanel panelPlayerCardDeal1 = (UIPanel)GameObject.Find(playerDealCard1[i].name).GetComponent(typeof(UIPanel));
        panelPlayerCardDeal1.alpha = 0.0f;
        UIPanel panelPlayerCardDeal2 = (UIPanel)GameObject.Find(playerDealCard2[i].name).GetComponent(typeof(UIPanel));
        panelPlayerCardDeal2.alpha = 0.0f;

        // Hide Fold
        UISprite imgFold = (UISprite)playerPanel[i].transform.Find("imgFold").GetComponent(typeof(UISprite));
        imgFold.alpha = 0.0f;

        // Hide Other
        UISprite timer = (UISprite)playerPanel[i].transform.Find("timer").GetComponent(typeof(UISprite));
        timer.alpha = 0.0f;
    }


    /// <summary>
    /// Deals the next hole card to seat i. dealtCards picks which card (0 for the first, 1 for the
    /// second), and the method does nothing once it reaches 2. The target is the seat button's
    /// local position plus a per-seat offset. The second card sits 10 units further right than the
    /// first.
    /// </summary>
    public virtual void DealCards(int i)
    {
        if (dealtCards >= 2) return;
        float posX = GameObject.Find("btnSit" + i).GetComponent<UIButton>().transform.localPosition.x;
        float posY = GameObject.Find("btnSit" + i).GetComponent<UIButton>().transform.localPosition.y;
        // Offsets per seat 0..8; any other i gets no offset and lands on the seat button itself.
        // Example: seat 3, second card → x = button x - 50 + 10, y = button y + 80.
        if (i == 0)
        {
            posX += -60 + (dealtCards * 10);
            posY += -90;
        }
        else if (i == 1)
        {
            posX += -110 + (dealtCards * 10);
            posY += -30;
        }
        else if (i == 2)
        {
            posX += -95 + (dealtCards * 10);
            posY += 30;
        }
        else if (i == 3)
        {
            posX += -50 + (dealtCards * 10);
            posY += 80;
        }
        else if (i == 4)
        {
            posX += -70 + (dealtCards * 10);
            posY += 110;
        }
        else if (i == 5)
        {
            posX += 50 + (dealtCards * 10);
            posY += 60;

        }
        else if (i == 6)
        {
            posX += 90 + (dealtCards * 10);
            posY += 10;
        }
        else if (i == 7)
        {
            posX += 90 + (dealtCards * 10);
            posY += -50;
        }
        else if (i == 8)
        {
            posX += 50 + (dealtCards * 10);
            posY += -100;
        }
        // dealtCards 0 uses the first card object and 1 uses the second.
        string otherCard = playerDealCard1[i].name;
        if (dealtCards == 1) otherCard = playerDealCard2[i].name;

        TweenPosition tweenPosition = TweenPosition.Begin(GameObject.Find(otherCard), 0.5f, new Vector3(posX, posY, 0.0f));

        // From hand 5 on, the card snaps into place with no delay or animation, presumably for
        // redraws of an already-dealt hand. Before that, seats are staggered by 0.3 s each, so
        // seat 3 starts 0.9 s after seat 0.
        if (hand >= 5)
        {
            tweenPosition.delay = 0;
            tweenPosition.duration = 0;
        }
        else
        {

            tweenPosition.delay = i * 0.3f;
            tweenPosition.duration = 0.5f;
        }

        // Overrides the start point that Begin took from the card's current position, so every
        // deal flies from (12, 200). AnimateFoldCards sends folded cards back to that same point.
        tweenPosition.from = new Vector3(12f, 200f, 0f);
        tweenPosition.to = new Vector3(posX, posY, 0.0f);
        tweenPosition.Play(true);

        // Each seat's cards are tilted by i × 33 degrees around the back axis, e.g. seat 3 → 99
        // degrees. The tilt uses the same delay and duration rules as the position tween.
        TweenRotation tweenRotation = TweenRotation.Begin(GameObject.Find(otherCard), 0.5f, Quaternion.AngleAxis((float)i * 33, Vector3.back));
        if (hand >= 5)
        {
            tweenRotation.delay = 0;
            tweenRotation.duration = 0;
        }
        else
        {
            tweenRotation.delay = i * 0.3f;
            tweenRotation.duration = 0.5f;
        }
        tweenRotation.Play(true);

        // Fades the card in over 0.3 s with the same stagger, so it stays invisible until its
        // flight begins.
        TweenAlpha tweenAlpha = TweenAlpha.Begin(GameObject.Find(otherCard), 0.3f, 1.0f );
        if (hand >= 5)
        {
            tweenAlpha.delay = 0;
            tweenAlpha.duration = 0;
        }
        else
        {
            tweenAlpha.delay = i * 0.3f;
            tweenAlpha.duration = 0.3f;
        }
        tweenAlpha.Play(true);
    }

    /// <summary>
    /// Sends a folded card back to the deck point (12, 200) and fades it out; both tweens wait 0.3
    /// s first.
    /// </summary>
    public virtual void AnimateFoldCards(string card)
    {
        TweenPosition tweenPosition = TweenPosition.Begin(GameObject.Find(card), 0.5f, new Vector3(12f, 200f, 0f));
        tweenPosition.delay = 0.3f;
        tweenPosition.duration = 0.5f;
        tweenPosition.to = new Vector3(12f, 200f, 0f);
        tweenPosition.Play(true);

        TweenAlpha tweenAlpha = TweenAlpha.Begin(GameObject.Find(card), 0.3f, 0f );
        tweenAlpha.delay = 0.3f;
        tweenAlpha.duration = 0.3f;
        tweenAlpha.Play(true);
    }

    /// <summary>
    /// Pops up seat i's action panel. The panel's widget is first collapsed to width 0, then the
    /// panel fades in, and when the fade finishes OpenAction widens it. i arrives as object and
    /// must hold a boxed int, or the cast throws.
    /// </summary>
    public virtual void ShowAction(object i)
    {
        TweenWidth tweenWidth = TweenWidth.Begin((UIWidget)GameObject.Find(playerAction[(int)i].name + "/widget").GetComponent<UIWidget>(), 0.3f, 0);
        
        TweenAlpha tweenAlpha = TweenAlpha.Begin(GameObject.Find(playerAction[(int)i].name), 0.5f,1.0f);
        EventDelegate.Add(tweenAlpha.onFinished, new EventDelegate.Callback(OpenAction));
    }

    public virtual void OpenAction()
    {
        // Runs as the fade's onFinished callback, so UITweener.current is the action panel whose
        // alpha just finished. Its "/widget" child is grown to width 80.
        TweenWidth tweenWidth = TweenWidth.Begin((UIWidget)GameObject.Find(UITweener.current.name + "/widget").GetComponent<UIWidget>(), 0.3f, 80);
    }

    /// <summary>
    /// Moves an action panel to pos over speed seconds. When it arrives, FadeAction fades it out
    /// and then hands off to ResetActionTween.
    /// </summary>
    public virtual void AnimateAction(GameObject pnlAction, float speed, Vector3 pos)
    {
        TweenPosition tweenPosition = TweenPosition.Begin(pnlAction, speed, pos);
        EventDelegate.Add(tweenPosition.onFinished, new EventDelegate.Callback(FadeAction));
    }

    public virtual void FadeAction()
    {
        // Runs as AnimateAction's onFinished, so UITweener.current is the moved panel; it is faded
        // to 0 before ResetActionTween is queued.
        TweenAlpha tweenAlpha = TweenAlpha.Begin(GameObject.Find(UITweener.current.name), 0.5f,0f);
        EventDelegate.Add(tweenAlpha.onFinished, new EventDelegate.Callback(ResetActionTween));
    }

    /// <summary>
    /// Animates the player's chip count draining to zero at the end of a hand, with a whoosh sound
    /// per step. If mypot is 0 or less, the loop never runs and the pot chips are left in place.
    /// </summary>
    public virtual IEnumerator AnimatePoints()
    {
        yield return new WaitForSeconds(2.6f);
        // Runs only after a 2.6 s pause, then counts a copy of mypot down one step per loop with
        // about 10 ms between steps, redrawing both pot labels each time. mypot itself stays the
        // stack that the table bets with.
        float countdown = mypot;
        while (countdown > 0) {
            ((UILabel)GameObject.Find("pnlInfo/lblMyPot").GetComponent(typeof(UILabel))).text = "";
            serialNumber = "whoosh";
            PlaySoundFile(serialNumber);
            // Steps get smaller as the count falls: 1000 at a time above 1000, then a tenth of what is
            // left, then 1 at a time at 10 or below. Example: 2500 goes to 1500, then 500, then
            // 450 (500 - 50), then 405 (450 - 45), and so on down to 10, then 9, 8, ... 0.
            if (countdown > 1000) {
                countdown -= 1000;
            } else {
                if (countdown > 10) {
                    countdown = Mathf.RoundToInt(countdown - (countdown / 10.0f));
                } else {
                    countdown -= 1;
                }
            }
            ((UILabel)GameObject.Find("pnlInfo/lblPot").GetComponent(typeof(UILabel))).text = string.Empty + winpot;
            ((UILabel)GameObject.Find("pnlInfo/lblMyPot").GetComponent(typeof(UILabel))).text = string.Empty + countdown;
            // Once the count reaches zero, every chip object under the table's PotChips is
            // destroyed.
            if (countdown <= 0) {
                foreach (Transform t in GameObject.Find("pnlTable/PotChips").gameObject.transform) {
                    GameObject.Destroy(t.gameObject);
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
        // FinishPoints runs when pointAnimation's points panel has finished its flight.
    }

    /// <summary>
    /// Fades out the object whose tween just finished. If levelUp is set, it then shows the
    /// level-up panel with two sounds, the current level label text and four particle effects.
    /// </summary>
    public virtual void FinishPoints()
    {
        TweenAlpha tweenAlpha = TweenAlpha.Begin(GameObject.Find(UITweener.current.name), 0.3f, 0.0f);
        if (levelUp) {
            TweenAlpha tweenAlpha2 = TweenAlpha.Begin(GameObject.Find("pnlLevelUp"), 0.3f, 1.0f);
            serialNumber = "buychips";
            PlaySoundFile(serialNumber);
            serialNumber = "applause2";
            PlaySoundFile(serialNumber);
            ((UILabel)GameObject.Find("pnlLevelUp/lblDetails").GetComponent(typeof(UILabel))).text = ((UILabel)GameObject.Find("pnlInfo/lblLevel").GetComponent(typeof(UILabel))).text;
            GameObject.Find("pnlLevelUp/LevelUpEffect1").GetComponent<ParticleSystem>().Play(true);
            GameObject.Find("pnlLevelUp/LevelUpEffect2").GetComponent<ParticleSystem>().Play(true);
            GameObject.Find("pnlLevelUp/LevelUpEffect3").GetComponent<ParticleSystem>().Play(true);
            GameObject.Find("pnlLevelUp/LevelUpEffect4").GetComponent<ParticleSystem>().Play(true);
        }
        // Cleared unconditionally so the level-up panel shows at most once per levelUp being set.
        levelUp = false;
    }


    /// <summary>
    /// Closes the level-up panel opened by FinishPoints and stops its four effects.
    /// </summary>
    public virtual void btnLevelUp()
    {
        TweenAlpha tweenAlpha = TweenAlpha.Begin(GameObject.Find("pnlLevelUp"), 0.3f, 0.0f );
        GameObject.Find("pnlLevelUp/LevelUpEffect1").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("pnlLevelUp/LevelUpEffect2").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("pnlLevelUp/LevelUpEffect3").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("pnlLevelUp/LevelUpEffect4").GetComponent<ParticleSystem>().Stop();
    }


    /// <summary>
    /// One parameterless handler per seat button, 0 through 8, each boxing its seat index for
    /// btnSit.
    /// </summary>
    public virtual void btnSit0() { btnSit(0); }
    public virtual void btnSit1() { btnSit(1); }
    public virtual void btnSit2() { btnSit(2); }
    public virtual void btnSit3() { btnSit(3); }
    public virtual void btnSit4() { btnSit(4); }
    public virtual void btnSit5() { btnSit(5); }
    public virtual void btnSit6() { btnSit(6); }
    public virtual void btnSit7() { btnSit(7); }
    public virtual void btnSit8() { btnSit(8); }




    /// <summary>
    /// Handles a click on a seat. When the seat's name label reads "Loading", the action depends on
    /// myPos and login. If myPos is -1, the buy-in view opens. Otherwise a Facebook friend request
    /// opens if logged in, or a Facebook login starts. Any other seat toggles between avatar and
    /// profile button.
    /// </summary>
    public virtual void btnSit(object pos)
    {
        UILabel lblPlayerName = (UILabel)GameObject.Find(playerPanel[(int)pos].name + "/lblName").GetComponent(typeof(UILabel));

        if (lblPlayerName.text == "Loading")
        {
            if (myPos == -1)
            {
                NGUITools.SetActive(vBuyIn, true);
            }
            else if (csEngineFB.IsLoggedIn)
            {
                csEngineFB.CallAppRequestAsFriendSelector();
            }
            else {
                csEngineFB.login ();
            }
           
        }
        else {
            UITexture imgAvatar = (UITexture)GameObject.Find(playerPanel[(int)pos].name + "/imgAvatar").GetComponent(typeof(UITexture));

            // Stores the clicked player's name under "playerProfile" before toggling, whichever
            // way the toggle goes.
            PlayerPrefs.SetString("playerProfile", lblPlayerName.text);
            // With the avatar visible, a click hides it and enables the profile button. A second
            // click shows the avatar again and disables the button.
            if (imgAvatar.alpha == 1)
            {
                imgAvatar.alpha = 0;
                UIButton btnProfile = (UIButton)GameObject.Find(playerPanel[(int)pos].name + "/btnProfile").GetComponent(typeof(UIButton));
                btnProfile.isEnabled = true;
                return;
            }
            else {
                imgAvatar.alpha = 1;
                UIButton btnProfile = (UIButton)GameObject.Find(playerPanel[(int)pos].name + "/btnProfile").GetComponent(typeof(UIButton));
                btnProfile.isEnabled = false;
            }
        }
    }



    /// <summary>
    /// Plays the seat's press effect, then requests to join at seat pos with buyInAmount. With
    /// sockets the request is emitted and the coroutine ends at once. Otherwise it waits for the
    /// HTTP call to finish.
    /// </summary>
    public virtual IEnumerator joinTable(object pos)
    {
        btnSitPlayEffect(pos);
        if (useSockets)
        {
            // Example: seat 3 with buyInAmount 500 sends "&action=3&buyin=500" in the joinGame
            // field.
            usr.SetField("joinGame", "&action=" + pos.ToString() + "&buyin=" + buyInAmount);
            socket.Emit("get_joingame", usr);
        }
        else {
            yield return StartCoroutine(poker.api("join.php?action=" + pos + "&buyin=" + buyInAmount));
        }
    }



    public virtual void btnProfile()
    {
        // Records "Poker" as the scene to come back to. Socket handlers are then detached before
        // the Profile scene loads.
        PlayerPrefs.SetString("lastlevel", "Poker");
        unbindSocket();
        Application.LoadLevel("Profile");
    }

    /// <summary>
    /// Plays the ButtonPress particle effect under the seat button named "btnSit" plus the seat
    /// index.
    /// </summary>
    public virtual void btnSitPlayEffect(object pos)
    {
        string name = "btnSit" + pos;
        GameObject.Find(name + "/ButtonPress").GetComponent<ParticleSystem>().Play(true);
    }

    public virtual IEnumerator btnStartGame()
    {
        yield return StartCoroutine(poker.api("player_move.php?action=start"));
    }

    /// <summary>
    /// Stops the timers of all nine seats. The int return lets it be yielded from a coroutine.
    /// </summary>
    public virtual int stopAllPlayers()
    {
        for (int i = 0; i < 9; i++) stopTimer(playerPanel[i]);
        return 0;
    }

    /// <summary>
    /// Stops every seat's timer except the panel named in activePlayerPanel. Returns 0 so
    /// startTimer can yield on it, which waits one frame.
    /// </summary>
    public virtual int stopAllNotActivePlayers()
    {
        for (int i = 0; i < 9; i++) if (activePlayerPanel != playerPanel[i].name) stopTimer(playerPanel[i]);
        return 0;
    }

    /// <summary>
    /// Starts the turn timer for activePlayer and, when it is this user's turn, picks which action
    /// controls to show. It bails out when there is no active player. It also bails out when the
    /// same player is already recorded in playerActive, so repeated syncs for one turn don't
    /// restart the timer.
    /// </summary>
    public virtual IEnumerator startTimer()
    {
        if (activePlayerName != myUsername) hideControls();
        if (activePlayer == -1) yield break;
        if (activePlayer != playerActive) playerActive = activePlayer;
        else yield break;

        if (activePlayerPanel != string.Empty)
        {
            // pnlPlayer4 bounces from 1.6 back to 1.5 while every other panel bounces from 1.1
            // back to 1. Each step takes 0.05 s.
            if (activePlayerPanel == "pnlPlayer4")
            {
                TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1.6f, 1.6f, 1.6f));
                yield return new WaitForSeconds(0.05f);
                TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1.5f, 1.5f, 1.5f));
            }
            else {
                TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1.1f, 1.1f, 1.1f));
                yield return new WaitForSeconds(0.05f);
                TweenScale.Begin(GameObject.Find(activePlayerPanel), 0.05f, new Vector3(1f, 1f, 1f));
            }
        }
        else {
            yield break;
        }

        yield return stopAllNotActivePlayers();
        TweenColor tweenColor = null;
        tweenColor = (TweenColor)GameObject.Find(activePlayerPanel + "/timer").GetComponent("TweenColor");
        // An enabled color tween means this timer is already running. stopTimer disables it, which
        // is what allows the next start.
        if (tweenColor.enabled) yield break;
        tweenColor.ResetToBeginning();
        tweenColor.enabled =  true;
        CircularProgress timer = null;
        timer = (CircularProgress)GameObject.Find(activePlayerPanel + "/timer").GetComponent("CircularProgress");
        timer.Run();
        TweenAlpha.Begin(GameObject.Find(activePlayerPanel + "/timer"), 0.5f, 1.0f );

        if (activePlayerName == myUsername) {
            // Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds. Controls are not
            // re-shown within 2 s of the last time; 1.9 s truncates to 1 and returns early.
            if (((System.DateTime.Now.Ticks - timeLastAction) / 10000000) < 2) yield break;
            Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + ((System.DateTime.Now.Ticks - timeLastAction) / 10000000));
            Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + System.DateTime.Now.Ticks);
            Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + timeLastAction);
            Debug.Log("SHOW CONTROLS +++++++++++++++++++++++ " + (System.DateTime.Now.Ticks - timeLastAction));
            timeLastAction = System.DateTime.Now.Ticks;
            if (((UIToggle)GameObject.Find("wdgMenu/pnlMenu/chkVibrate").GetComponent(typeof(UIToggle))).value) Handheld.Vibrate();
            PlaySoundFile("notify");
            // Which control panel appears depends on these values. Example: tablebet 200,
            // playerbet 50, mypot 100 → callamount 150, and mypot is at most that, so the all-in
            // panel shows. With mypot 1000 and mraise non-zero, the call panel shows instead.
            callamount = tablebet - playerbet;
            if (mypot <= 0) {
                hideControls();
            }
            else if (mypot <= callamount || mypot <= 0) {
                showControls("pnlAllinAction");
            }else if (tablebet > playerbet && mraise!=0) {
                showControls("pnlCallAction");
            }
            else if (winpot >= (tablebet - playerbet)) {
                if (mraise != 0)
                {
                    if (tablebet == playerbet && hand != 5)
                        showControls("pnlCheckAction");
                    else
                        showControls("pnlCallAction");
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


    /// <summary>
    /// Stops one seat's progress ring and fades its timer out over 0.3 s. It disables and rewinds
    /// the color tween only if it was running, which re-arms startTimer's guard.
    /// </summary>
    public virtual void stopTimer(GameObject pnlPlayer)
    {
        CircularProgress timer = null;
        timer = (CircularProgress)GameObject.Find(pnlPlayer.name + "/timer").GetComponent("CircularProgress");
        timer.Stop();
        TweenAlpha.Begin(GameObject.Find(pnlPlayer.name + "/timer"), 0.3f, 0.0f);
        TweenColor tweenColor = null;
        tweenColor = (TweenColor)GameObject.Find(pnlPlayer.name + "/timer").GetComponent("TweenColor");
        if (tweenColor.enabled)
        {
            tweenColor.enabled = false;
            tweenColor.ResetToBeginning();
        }
    }

    /// <summary>
    /// After a 10 s wait, lights up board cards named in winner. The string is split into groups on
    /// ';' and each group into card names on ','. Example: "Ah,Kd;Qs" checks Ah, Kd and Qs. Empty
    /// groups and names, e.g. from a trailing ';', are skipped.
    /// </summary>
    public virtual IEnumerator markWinner(string winner)
    {
        yield return new WaitForSeconds(10);
        string[] aCards = winner.Split(';');
        foreach (string card in aCards)
        {
            string[] sCards = card.Split(new char[] { ',' });
            if (card != string.Empty)
            {
                foreach (string str in sCards)
                {
                    if (str != string.Empty)
                    {
                        // Each name is compared with all five board card sprites. A match fades
                        // that card to full and shows its "win" overlay; cards that don't match
                        // keep their current alpha.
                        if (((UISprite)GameObject.Find("pnlTable/imgCard1").GetComponent(typeof(UISprite))).spriteName == str)
                        {
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard1"), 0.3f, 1.0f);
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard1/win"), 0.3f, 1.0f);
                        }
                        if (((UISprite)GameObject.Find("pnlTable/imgCard2").GetComponent(typeof(UISprite))).spriteName == str)
                        {
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard2"), 0.3f, 1.0f);
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard2/win"), 0.3f, 1.0f);
                        }
                        if (((UISprite)GameObject.Find("pnlTable/imgCard3").GetComponent(typeof(UISprite))).spriteName == str)
                        {
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard3"), 0.3f, 1.0f);
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard3/win"), 0.3f, 1.0f);
                        }
                        if (((UISprite)GameObject.Find("pnlTable/imgCard4").GetComponent(typeof(UISprite))).spriteName == str)
                        {
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard4"), 0.3f, 1.0f);
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard4/win"), 0.3f, 1.0f);
                        }
                        if (((UISprite)GameObject.Find("pnlTable/imgCard5").GetComponent(typeof(UISprite))).spriteName == str)
                        {
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard5"), 0.3f, 1.0f);
                            TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard5/win"), 0.3f, 1.0f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs as a tween's onFinished, with UITweener.current as the winning player's panel. It shows
    /// the winner banner and sparks, and dims all five board cards to 0.8. It shows the panel's
    /// winner badge and plays the halo that matches the badge sprite, plus the chip burst. Then it
    /// brightens the winning cards.
    /// </summary>
    public virtual void AnimateWin()
    {
        string pPanel = UITweener.current.name;
        PlaySoundFile("collectchips");
        Debug.Log("Start marking Winners");
        UIPanel pnlWinner = (UIPanel)GameObject.Find("pnlTable/pnlWinner").GetComponent(typeof(UIPanel));
        pnlWinner.alpha = 1.0f;
        GameObject.Find("pnlTable/pnlWinner/EffectSparksLeft").GetComponent<ParticleSystem>().Play(true);
        GameObject.Find("pnlTable/pnlWinner/EffectSparksRight").GetComponent<ParticleSystem>().Play(true);

        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard1"), 0.3f, 0.8f);
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard2"), 0.3f, 0.8f);
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard3"), 0.3f, 0.8f);
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard4"), 0.3f, 0.8f);
        TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard5"), 0.3f, 0.8f);

        ((UISprite)GameObject.Find(UITweener.current.name + "/imgWinner").GetComponent(typeof(UISprite))).alpha = 1.0f;

        Debug.Log("SPRITE NAME " + ((UISprite)GameObject.Find(UITweener.current.name + "/imgWinner").GetComponent(typeof(UISprite))).spriteName);

        // Only the three sprite names win, side and split start a halo; any other badge gets no
        // halo, but the chip effect below still plays.
        if (((UISprite)GameObject.Find(UITweener.current.name + "/imgWinner").GetComponent(typeof(UISprite))).spriteName == "winner-win") 
			GameObject.Find(UITweener.current.name + "/WinnerEffectHalo").GetComponent<ParticleSystem>().Play(true);

        if (((UISprite)GameObject.Find(UITweener.current.name + "/imgWinner").GetComponent(typeof(UISprite))).spriteName == "winner-side") 
			GameObject.Find(UITweener.current.name + "/SideEffectHalo").GetComponent<ParticleSystem>().Play(true);

        if (((UISprite)GameObject.Find(UITweener.current.name + "/imgWinner").GetComponent(typeof(UISprite))).spriteName == "winner-split") 
			GameObject.Find(UITweener.current.name + "/SplitEffectHalo").GetComponent<ParticleSystem>().Play(true);

		GameObject.Find (UITweener.current.name + "/WinnerEffectChips").GetComponent<ParticleSystem> ().Play (true);

		//Card visuals
		string[] aCards;
		// Each element of winCards is cast to string, so any non-string entry throws. Each string
		// is split on ',' and matched against the board like markWinner does. The later Begin on a
		// matching card retargets its fade from 0.8 to 1.0, so winning cards stand out against the
		// dimmed rest.
		foreach (object winCard in (IEnumerable)winCards) {
			string card = (string)winCard;
			aCards = card.Split (new char[] { ',' });
			foreach (string str in aCards) {
				if (str != string.Empty) {
					if (((UISprite)GameObject.Find ("pnlTable/imgCard1").GetComponent (typeof(UISprite))).spriteName == str) {
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard1"), 0.3f, 1.0f);
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard1/win"), 0.3f, 1.0f);
					}
					if (((UISprite)GameObject.Find ("pnlTable/imgCard2").GetComponent (typeof(UISprite))).spriteName == str) {
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard2"), 0.3f, 1.0f);
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard2/win"), 0.3f, 1.0f);
					}
					if (((UISprite)GameObject.Find ("pnlTable/imgCard3").GetComponent (typeof(UISprite))).spriteName == str) {
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard3"), 0.3f, 1.0f);
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard3/win"), 0.3f, 1.0f);
					}
					if (((UISprite)GameObject.Find ("pnlTable/imgCard4").GetComponent (typeof(UISprite))).spriteName == str) {
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard4"), 0.3f, 1.0f);
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard4/win"), 0.3f, 1.0f);
					}
					if (((UISprite)GameObject.Find ("pnlTable/imgCard5").GetComponent (typeof(UISprite))).spriteName == str) {
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard5"), 0.3f, 1.0f);
						TweenAlpha.Begin (GameObject.Find ("pnlTable/imgCard5/win"), 0.3f, 1.0f);
					}
				}
			}
		}
        Debug.Log("Finished marking Winners");
    }

    /// <summary>
    /// Clears the end-of-hand display and sets displayedWinners back to false. It hides the winner
    /// banner, its sparks and the winnable pot panel. For each of the nine seats, it hides the
    /// winner badge and stops the three halos.
    /// </summary>
    public virtual void unmarkWinner(string winner)
    {
        displayedWinners = false;
        UIPanel pnlWinner = (UIPanel)GameObject.Find("pnlTable/pnlWinner").GetComponent(typeof(UIPanel));
        pnlWinner.alpha = 0.0f;
        GameObject.Find("pnlTable/pnlWinner/EffectSparksLeft").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("pnlTable/pnlWinner/EffectSparksRight").GetComponent<ParticleSystem>().Stop();
        UIPanel panelWin = (UIPanel)GameObject.Find("pnlTable/pnlWinablePot").GetComponent(typeof(UIPanel));
        panelWin.alpha = 0.0f;
        for (int i = 0; i <= 8; i++) {
            UISprite imgCard = (UISprite)playerPanel[i].transform.Find("imgWinner").GetComponent(typeof(UISprite));
            imgCard.alpha = 0.0f;
            playerPanel[i].transform.Find("WinnerEffectHalo").GetComponent<ParticleSystem>().Stop();
            playerPanel[i].transform.Find("SideEffectHalo").GetComponent<ParticleSystem>().Stop();
            playerPanel[i].transform.Find("SplitEffectHalo").GetComponent<ParticleSystem>().Stop();
        }
    }


}
