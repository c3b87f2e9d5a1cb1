/*
 * Sends chips from the logged-in player to another player. Start wires the buttons, waits for the
 * language pass and fills in the recipient when a different player's profile was open. Send checks
 * the inputs and asks the server for the transfer. Unless the reply carries an error, it then
 * returns to the previous scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using LoL = LitJson.JsonMapper;

[Serializable]
public class sceneTransferChips : MonoBehaviour
{
    public Poker poker;
    public IEnumerator Start()
    {
        UIEventListener.Get(GameObject.Find("btnSend")).onClick = go => btnSend();
        UIEventListener.Get(GameObject.Find("btnCancel")).onClick = go => btnCancel();
        poker = new Poker();
        poker.Init();
        StartCoroutine_Auto(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
        yield return StartCoroutine_Auto(poker.ApplyLang());
        // When arriving from another player's profile, that player's name becomes the default
        // recipient; from one's own profile the field keeps the scene's value.
        if (PlayerPrefs.GetString("playerProfile") != PlayerPrefs.GetString("playerName"))
        {
            ((UIInput) GameObject.Find("txtUsername").GetComponent(typeof(UIInput))).value = PlayerPrefs.GetString("playerProfile");
        }
    }
    public void Update()
    {
    }
    public void btnSend()
    {
        StartCoroutine_Auto(SendChips());
    }
    public IEnumerator SendChips()
    {
        String transfer = ((UIInput) GameObject.Find("txtUsername").GetComponent(typeof(UIInput))).value;
        String amount = ((UIInput) GameObject.Find("txtAmount").GetComponent(typeof(UIInput))).value;
        // An empty amount becomes "0", which the minimum check below then rejects.
        if (amount == String.Empty)
        {
            amount = "0";
        }
        if (transfer == String.Empty)
        {
            StartCoroutine_Auto(poker.GetLang("Please enter the players username you want to transfer chips to.", "lblNotify"));
            // Ends the coroutine without sending any request.
            yield break;
        }
        // The minimum is 100000: "50000" only shows a message, while "250000" sends the request.
        if ((UnityScript.Lang.UnityBuiltins.parseInt(amount) < 100000))
        {
            StartCoroutine_Auto(poker.GetLang("You cannot transfer less than $100,000 chips.", "lblNotify"));
        }
        else
        {
            // The sender is the logged-in "playerName", and the recipient and amount come from the
            // fields, all URL-escaped; the reply is read only after the request ends.
            yield return StartCoroutine_Auto(poker.api(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("profile.php?username=", WWW.EscapeURL(PlayerPrefs.GetString("playerName"))), "&transfer="), WWW.EscapeURL(transfer)), "&amount="), WWW.EscapeURL(amount))));
            OnRequestFinished(poker.data);
        }
    }
    public void btnCancel()
    {
        Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
    }
    public void OnRequestFinished(object response)
    {
        Debug.Log(RuntimeServices.op_Addition("Response: ", response.ToString()));
        if (RuntimeServices.ToBool(response))
        {
            LitJson.JsonData jsonObject = LitJson.JsonMapper.ToObject(response.ToString());
            try
            {
                // A refused transfer (an unknown player, too many chips) shows the server's error.
                String error = jsonObject["response"]["error"].ToString();
                // An empty error means success and returns to the scene stored in "lastlevel";
                // otherwise the error text goes to GetLang for lblNotify.
                if (error != String.Empty)
                {
                    StartCoroutine_Auto(poker.GetLang(error, "lblNotify"));
                }
                else
                {
                    Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
