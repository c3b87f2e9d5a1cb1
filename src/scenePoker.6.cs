/*
 * Provides the waiting-panel "call any" toggle and a set of coroutine classes for the poker scene:
 * sending a canned chat line, sending an empty chat request, initialising the table, validating a
 * store purchase, and carrying a player action. Each outer generator class keeps its constructor
 * arguments plus the owning scenePoker, and GetEnumerator hands them to a new enumerator. Each
 * enumerator's MoveNext runs as a small state machine. State 0 does the setup and returns Yield(2,
 * coroutine), so Unity waits on that nested coroutine. State 2 then runs the continuation, calls
 * YieldDefault(1) and returns false. The continuations read results from a Poker object's data
 * after the awaited api coroutine has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class scenePoker : MonoBehaviour {
	
	/// <summary>
	/// Makes the four auto-action buttons behave like a radio group with a deselectable option. It
	/// plays the click sound and forces the fold, check/fold and call buttons to their "Off"
	/// sprites, then flips the call-any button. The sprite name is the only state kept here, so the
	/// on/off test depends on these exact sprite strings.
	/// </summary>
	public virtual void btnWaitCallAny( object @event ){
		PlaySoundFile( "button2" );
		((UISprite) GameObject.Find( "pnlControls/pnlWaiting/btnAutoFold" ).GetComponent( typeof( UISprite ) )).spriteName = "btnAutoFoldOff";
		((UISprite) GameObject.Find( "pnlControls/pnlWaiting/btnAutoCheckFold" ).GetComponent( typeof( UISprite ) )).spriteName = "btnAutoCheckFoldOff";
		// The auto-call button has two off looks. When callamount is 0 it gets the check variant;
		// any other value gets the call variant.
		if( callamount == 0 ){
			((UISprite) GameObject.Find( "pnlControls/pnlWaiting/btnAutoCall" ).GetComponent( typeof( UISprite ) )).spriteName = "btnAutoCheckOff";
		}
		else {
			((UISprite) GameObject.Find( "pnlControls/pnlWaiting/btnAutoCall" ).GetComponent( typeof( UISprite ) )).spriteName = "btnAutoCallOff";
		}
		// Toggles by comparing the current sprite name. "btnAutoCallAnyOff" becomes
		// "btnAutoCallAny", and any other name, including an unexpected one, becomes
		// "btnAutoCallAnyOff".
		if( ((UISprite) GameObject.Find( "pnlControls/pnlWaiting/btnAutoCallAny" ).GetComponent( typeof( UISprite ) )).spriteName == "btnAutoCallAnyOff" ){
			((UISprite) GameObject.Find( "pnlControls/pnlWaiting/btnAutoCallAny" ).GetComponent( typeof( UISprite ) )).spriteName = "btnAutoCallAny";
		}
		else {
			((UISprite) GameObject.Find( "pnlControls/pnlWaiting/btnAutoCallAny" ).GetComponent( typeof( UISprite ) )).spriteName = "btnAutoCallAnyOff";
		}
	}
	
	/// <summary>
	/// Coroutine source that posts the text of a tapped quick-chat button. The button object and
	/// the scene are captured so the enumerator can read the label later.
	/// </summary>
	[System.Serializable]
	internal sealed class ChatTextRoutine : Boo.Lang.GenericGenerator<Coroutine> {
		
		/// <summary>
		/// Quick-chat button whose child "Label" holds the text to send.
		/// </summary>
		internal GameObject textButton;
		
		internal scenePoker owner;
		
		/// <summary>
		/// Stores the button and owner; nothing is sent until the enumerator is driven.
		/// </summary>
		public ChatTextRoutine( GameObject go , scenePoker self_ ) {
			this.textButton = go;
			this.owner = self_;
		}
		
		/// <summary>
		/// Each call builds a new enumerator starting at state 0, so enumerating the same instance
		/// twice sends the chat request twice.
		/// </summary>
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator () {
			return new ChatTextRoutineEnumerator( textButton , owner );
		}
		
		[System.Serializable]
		internal sealed class ChatTextRoutineEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator {
			
			internal GameObject textButton;
			
			internal scenePoker owner;
			
			/// <summary>
			/// Copies the button and owner from the generator.
			/// </summary>
			public ChatTextRoutineEnumerator( GameObject go , scenePoker self_ ) {
				this.textButton = go;
				this.owner = self_;
			}
			
			/// <summary>
			/// Two live states: 0 sends the request, 2 handles the reply; any other state ends the
			/// sequence.
			/// </summary>
			public override  bool MoveNext() {
				
				switch ( _state )
				{					
					// Closes the chat panel before the request, so the panel is gone even while
					// the server call is pending.
					case 0:{
						Debug.Log( "btnText0" );
						owner.btnCloseChat();
						// The label text is URL-escaped and appended to "chat.php?txt=". For
						// example, a label "gg" becomes "chat.php?txt=gg". Yield(2, ...) records
						// state 2 and returns the api coroutine, so Unity resumes this enumerator
						// only after that request coroutine finishes.
						return Yield(2, owner.StartCoroutine_Auto( owner.poker.api( Boo.Lang.Runtime.RuntimeServices.op_Addition( "chat.php?txt=", UnityEngine.WWW.EscapeURL( ((UILabel) textButton.transform.Find( "Label" ).GetComponent( typeof( UILabel ) )).text ) ) ) ) );
					}
					
					case 2:{
						// Logs whatever owner.poker.data holds after the awaited request.
						Debug.Log( Boo.Lang.Runtime.RuntimeServices.op_Addition( "Chat: ", owner.poker.data ) );
						// Schedules ClearChat by name three seconds later. Renaming that method
						// would silently stop the call, because Invoke resolves the name at
						// runtime.
						owner.Invoke( "ClearChat", 3 );
						// Moves to state 1, which lands in default on any later MoveNext, so the
						// routine ends after one reply.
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
	
	/// <summary>
	/// Coroutine source that calls the chat endpoint with an empty txt value and ignores the reply.
	/// </summary>
	[System.Serializable]
	internal sealed class ChatFlushRoutine : Boo.Lang.GenericGenerator<Coroutine> {
		
		internal scenePoker owner;
		
		public ChatFlushRoutine( scenePoker self_ ) {
			this.owner = self_;
		}
		
		/// <summary>
		/// Returns a new enumerator at state 0 on every call.
		/// </summary>
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator () {
			return new ChatFlushRoutineEnumerator( owner );
		}
		
		[System.Serializable]
		internal sealed class ChatFlushRoutineEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator {
			
			internal scenePoker owner;
			
			public ChatFlushRoutineEnumerator( scenePoker self_ ) {
				this.owner = self_;
			}
			
			public override  bool MoveNext() {
				
				switch ( _state )
				{					
					case 0:{
						// The request is "chat.php?txt=" with nothing appended, and the routine
						// waits for it before finishing.
						return Yield(2, owner.StartCoroutine_Auto( owner.poker.api( "chat.php?txt=" ) ) );
					}
					
					case 2:{
						// Nothing reads the reply; the routine simply ends after the request
						// completes.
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
	
	/// <summary>
	/// Coroutine source for table start-up. It loads saved identity and game id, hides action
	/// panels, applies language, sets up the store, wires every scene control to its owner handler
	/// and finally starts server polling.
	/// </summary>
	[System.Serializable]
	internal sealed class InitGameRoutine : Boo.Lang.GenericGenerator<Coroutine> {
		
		internal scenePoker owner;
		
		public InitGameRoutine( scenePoker self_ ) {
			this.owner = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator () {
			return new InitGameRoutineEnumerator( owner );
		}
		
		[System.Serializable]
		internal sealed class InitGameRoutineEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator {
			
			/// <summary>
			/// Comma-separated word list read from PlayerPrefs "loadVocab".
			/// </summary>
			internal string vocabList;
			
			/// <summary>
			/// The pieces of vocabList; kept as a field so the value survives between MoveNext
			/// calls.
			/// </summary>
			internal string[] vocabWords;
			
			internal scenePoker owner;
			
			public InitGameRoutineEnumerator( scenePoker self_ ) {
				this.owner = self_;
			}
			
			public override  bool MoveNext() {
				
				switch ( _state )
				{					
					case 0:{
						// PlayerPrefs.GetFloat returns 0 when "socketSpeed" was never saved.
						owner.speed = PlayerPrefs.GetFloat( "socketSpeed" );
						// Builds the per-player JSON message: uid and key from PlayerPrefs, four
						// empty string fields, and gameID parsed by strToInt from the saved
						// string.
						owner.usr = new JSONObject( JSONObject.Type.OBJECT );
						owner.usr.AddField( "uid", PlayerPrefs.GetString( "uid" ).ToString() );
						owner.usr.AddField( "key", PlayerPrefs.GetString( "key" ).ToString() );
						owner.usr.AddField( "playerMove", string.Empty );
						owner.usr.AddField( "joinGame", string.Empty );
						owner.usr.AddField( "msg", string.Empty );
						owner.usr.AddField( "data", string.Empty );
						// gameID is kept both on the owner and inside usr, so later code can read
						// either.
						owner.gameID = owner.strToInt( PlayerPrefs.GetString( "gameID" ) );
						owner.usr.SetField( "gameID", owner.gameID );
						((UIPanel) GameObject.Find( "pnlWinPot" ).GetComponent( typeof( UIPanel ) )).alpha = 0;
						((UIPanel) GameObject.Find( "pnlPlayer" ).GetComponent( typeof( UIPanel ) )).alpha = 0;
						((UIPanel) GameObject.Find( "pnlCheckAction" ).GetComponent( typeof( UIPanel ) )).alpha = 0;
						((UIPanel) GameObject.Find( "pnlCallAction" ).GetComponent( typeof( UIPanel ) )).alpha = 0;
						((UIPanel) GameObject.Find( "pnlBetAction" ).GetComponent( typeof( UIPanel ) )).alpha = 0;
						((UIPanel) GameObject.Find( "pnlAllinAction" ).GetComponent( typeof( UIPanel ) )).alpha = 0;
						// Chooses one notification text at random from the saved list.
						vocabList = PlayerPrefs.GetString( "loadVocab" );
						// Splits on the single character ','. An empty or missing list yields one
						// empty element, so Length is at least 1 and the index below is always
						// valid.
						vocabWords = vocabList.Split( "," [ 0 ] );
						// Random.Range with ints excludes the upper bound. For "a,b,c" the index
						// is 0, 1 or 2. The GetLang coroutine is started but not awaited, while
						// ApplyLang is awaited.
						owner.StartCoroutine_Auto( owner.poker.GetLang( vocabWords [ UnityEngine.Random.Range( 0, vocabWords.Length ) ], "pnlNotify/StaticText" ) );
						return Yield(2, owner.StartCoroutine_Auto( owner.poker.ApplyLang() ) );
					}
					
					// Runs only after ApplyLang has finished.
					case 2:{
						// Resets latency to 0 and takes the current local time in ticks as the
						// timing reference, then marks the game as running.
						owner.latency = 0;
						owner.timeNow = System.DateTime.Now.Ticks;
						owner.gameRunning = true;
						// Store callbacks are static fields assigned with "=", so each run
						// replaces any previously registered purchase and cancel handlers instead
						// of adding to them.
						owner.csStoreEvents = new Soomla.Store.StoreEvents();
						Soomla.Store.StoreEvents.OnMarketPurchase = CompilerGenerated.PurchaseAdapter.Adapt( new CompilerGenerated.PurchaseHandler( ((scenePoker) owner).onMarketPurchase ) );
						Soomla.Store.StoreEvents.OnMarketPurchaseCancelled = new System.Action<Soomla.Store.PurchasableVirtualItem>( ((scenePoker) owner).onMarketPurchaseCancelled );
						owner.csInitStore = new Soomla.Store.Engine.InitStore();
						// InitStore is started before any price lookup. Prices fill the buttons in
						// reverse id order: btnBuyChips1 shows "eng6" down to btnBuyChips6 showing
						// "eng1".
						owner.csInitStore.Start();
						((UILabel) owner.vBuyChips.transform.FindChild( "Chips/btnBuyChips1/Label" ).GetComponent( typeof( UILabel ) )).text = owner.csInitStore.GetPrice( "eng6" );
						((UILabel) owner.vBuyChips.transform.FindChild( "Chips/btnBuyChips2/Label" ).GetComponent( typeof( UILabel ) )).text = owner.csInitStore.GetPrice( "eng5" );
						((UILabel) owner.vBuyChips.transform.FindChild( "Chips/btnBuyChips3/Label" ).GetComponent( typeof( UILabel ) )).text = owner.csInitStore.GetPrice( "eng4" );
						((UILabel) owner.vBuyChips.transform.FindChild( "Chips/btnBuyChips4/Label" ).GetComponent( typeof( UILabel ) )).text = owner.csInitStore.GetPrice( "eng3" );
						((UILabel) owner.vBuyChips.transform.FindChild( "Chips/btnBuyChips5/Label" ).GetComponent( typeof( UILabel ) )).text = owner.csInitStore.GetPrice( "eng2" );
						((UILabel) owner.vBuyChips.transform.FindChild( "Chips/btnBuyChips6/Label" ).GetComponent( typeof( UILabel ) )).text = owner.csInitStore.GetPrice( "eng1" );
						// On a device whose model contains "iPad", or in the web player, the table
						// panel gets a fixed rect. It is then scaled to 0.8 with a zero-length
						// tween, so the scale applies at once.
						if( UnityEngine.SystemInfo.deviceModel.ToString().IndexOf( "iPad" ) > -1 || UnityEngine.Application.isWebPlayer ){
							((UIPanel) GameObject.Find( "pnlTable" ).GetComponent( typeof( UIPanel ) )).SetRect( -612, -250, 1224, 650 );
							TweenScale.Begin( GameObject.Find( "pnlTable" ), 0, new Vector3( 0.8F, 0.8F, 0.8F ) );
						}
						// Press-driven buttons are bound through onPress and the rest through
						// onClick. Both fields are assigned with "=", so each listener keeps one
						// handler and rebinding replaces it. Both btnCancel and btnCancelBack
						// route to btnCancelBack.
						UIEventListener.Get( GameObject.Find( "btnCancel" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnCancelBack ) );
						UIEventListener.Get( GameObject.Find( "btnCancelBack" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnCancelBack ) );
						UIEventListener.Get( GameObject.Find( "btnBack" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnBack ) );
						UIEventListener.Get( GameObject.Find( "btnBackNow" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnBackNow ) );
						UIEventListener.Get( GameObject.Find( "btnStandUp" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnStandUp ) );
						UIEventListener.Get( GameObject.Find( "btnJump" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnJump ) );
						// All three fold variants share btnFold, and all three all-in variants
						// share btnAllin, so one handler serves several panels.
						UIEventListener.Get( GameObject.Find( "btnAllinFold" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnFold ) );
						UIEventListener.Get( GameObject.Find( "btnCheckFold" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnFold ) );
						UIEventListener.Get( GameObject.Find( "btnCallFold" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnFold ) );
						UIEventListener.Get( GameObject.Find( "btnCheck" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnCheck ) );
						UIEventListener.Get( GameObject.Find( "btnAllin" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnAllin ) );
						UIEventListener.Get( GameObject.Find( "btnCallAllin" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnAllin ) );
						UIEventListener.Get( GameObject.Find( "btnBet" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnBet ) );
						UIEventListener.Get( GameObject.Find( "btnCheckAllin" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnAllin ) );
						UIEventListener.Get( GameObject.Find( "btnCall" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnCall ) );
						UIEventListener.Get( GameObject.Find( "btnRaise" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnRaise ) );
						UIEventListener.Get( GameObject.Find( "btnBetCancel" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnBetCancel ) );
						UIEventListener.Get( GameObject.Find( "btnBetConfirm" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnBetConfirm ) );
						// Seat buttons 0 to 8 each get their own handler, one per seat.
						UIEventListener.Get( GameObject.Find( "btnSit0" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit0 ) );
						UIEventListener.Get( GameObject.Find( "btnSit1" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit1 ) );
						UIEventListener.Get( GameObject.Find( "btnSit2" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit2 ) );
						UIEventListener.Get( GameObject.Find( "btnSit3" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit3 ) );
						UIEventListener.Get( GameObject.Find( "btnSit4" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit4 ) );
						UIEventListener.Get( GameObject.Find( "btnSit5" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit5 ) );
						UIEventListener.Get( GameObject.Find( "btnSit6" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit6 ) );
						UIEventListener.Get( GameObject.Find( "btnSit7" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit7 ) );
						UIEventListener.Get( GameObject.Find( "btnSit8" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnSit8 ) );
						UIEventListener.Get( GameObject.Find( "btnStore" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnBuyChips ) );
						UIEventListener.Get( GameObject.Find( "btnLevelUp" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnLevelUp ) );
						// The toggles and bet slider use EventDelegate.Add on their onChange
						// lists, unlike the buttons above, which are bound by field assignment.
						EventDelegate.Add( ((UIToggle) GameObject.Find( "chkVibrate" ).GetComponent( typeof( UIToggle ) )).onChange, new EventDelegate.Callback( ((scenePoker) owner).setVibrate ) );
						EventDelegate.Add( ((UIToggle) GameObject.Find( "chkVoice" ).GetComponent( typeof( UIToggle ) )).onChange, new EventDelegate.Callback( ((scenePoker) owner).setVoice ) );
						EventDelegate.Add( ((UIProgressBar) (UISlider) GameObject.Find( "sldBetAmount" ).GetComponent( typeof( UISlider ) )).onChange, new EventDelegate.Callback( ((scenePoker) owner).setBetAmount ) );
						UIEventListener.Get( GameObject.Find( "btnCloseChat" ) ).onPress = CompilerGenerated.BoolClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnCloseChat ) );
						UIEventListener.Get( GameObject.Find( "btnChat" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnChat ) );
						// Quick-chat buttons use VoidDelegate directly, so btnChatText receives
						// the tapped GameObject and can tell which of the shared-handler buttons
						// was pressed.
						UIEventListener.Get( GameObject.Find( "btnText (0)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (1)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (2)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (3)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (4)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (5)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (6)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (7)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (8)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (9)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (10)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (11)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (12)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (13)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (14)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (15)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (16)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (17)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (18)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (19)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (20)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (21)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (22)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						UIEventListener.Get( GameObject.Find( "btnText (22)" ) ).onClick = new UIEventListener.VoidDelegate( ((scenePoker) owner).btnChatText );
						// The auto-check/fold button uses the plain click adapter, while the other
						// three waiting buttons pass the GameObject through.
						UIEventListener.Get( GameObject.Find( "pnlControls/pnlWaiting/btnAutoFold" ) ).onClick = CompilerGenerated.GameObjectClickAdapter.Adapt( new CompilerGenerated.GameObjectHandler( ((scenePoker) owner).btnWaitFold ) );
						UIEventListener.Get( GameObject.Find( "pnlControls/pnlWaiting/btnAutoCheckFold" ) ).onClick = CompilerGenerated.ClickAdapter.Adapt( new CompilerGenerated.ClickHandler( ((scenePoker) owner).btnWaitCheckFold ) );
						UIEventListener.Get( GameObject.Find( "pnlControls/pnlWaiting/btnAutoCall" ) ).onClick = CompilerGenerated.GameObjectClickAdapter.Adapt( new CompilerGenerated.GameObjectHandler( ((scenePoker) owner).btnWaitCall ) );
						UIEventListener.Get( GameObject.Find( "pnlControls/pnlWaiting/btnAutoCallAny" ) ).onClick = CompilerGenerated.GameObjectClickAdapter.Adapt( new CompilerGenerated.GameObjectHandler( ((scenePoker) owner).btnWaitCallAny ) );
						// Maps the saved language code to a text-to-speech locale. Each test is
						// independent and only one can match, and a code outside this list leaves
						// text-to-speech uninitialised here.
						if( PlayerPrefs.GetString( "playerLanguage" ) == "en" ){
							EasyTTSUtil.Initialize( "en-US", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "ar" ){
							EasyTTSUtil.Initialize( "ar-SA", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "cs" ){
							EasyTTSUtil.Initialize( "cs-CZ", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "fr" ){
							EasyTTSUtil.Initialize( "fr-FR", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "de" ){
							EasyTTSUtil.Initialize( "de-DE", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "id" ){
							EasyTTSUtil.Initialize( "id-ID", null );
						}
						// The code "ze" selects the "zh-CN" locale.
						if( PlayerPrefs.GetString( "playerLanguage" ) == "ze" ){
							EasyTTSUtil.Initialize( "zh-CN", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "tr" ){
							EasyTTSUtil.Initialize( "tr-TR", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "es" ){
							EasyTTSUtil.Initialize( "es-ES", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "ko" ){
							EasyTTSUtil.Initialize( "ko-KR", null );
						}
						if( PlayerPrefs.GetString( "playerLanguage" ) == "th" ){
							EasyTTSUtil.Initialize( "th-TH", null );
						}
						// Polling starts last, after handlers, the store and speech are set up. It
						// is not awaited, so this routine ends while polling keeps running.
						owner.StartCoroutine_Auto( owner.pollServer() );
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
	
	/// <summary>
	/// Coroutine source that shows a completion notice, then sends an item id and receipt to the
	/// server and passes the reply to OnPurchaseComplete.
	/// </summary>
	[System.Serializable]
	internal sealed class PurchaseRoutine : Boo.Lang.GenericGenerator<Coroutine> {
		
		internal string itemId;
		
		internal string receipt;
		
		internal scenePoker owner;
		
		/// <summary>
		/// Captures the purchased item id and its receipt string unchanged.
		/// </summary>
		public PurchaseRoutine( string itemId , string receipt , scenePoker self_ ) {
			this.itemId = itemId;
			this.receipt = receipt;
			this.owner = self_;
		}
		
		/// <summary>
		/// Each enumeration starts a fresh validation request.
		/// </summary>
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator () {
			return new PurchaseRoutineEnumerator( itemId , receipt , owner );
		}
		
		[System.Serializable]
		internal sealed class PurchaseRoutineEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator {
			
			/// <summary>
			/// A separate Poker instance is used for the request, and its data, not
			/// owner.poker.data, is what state 2 hands on.
			/// </summary>
			internal Poker validator;
			internal string itemId;
			internal string receipt;
			internal scenePoker owner;
			
			public PurchaseRoutineEnumerator( string itemId , string receipt , scenePoker self_ ) {
				this.itemId = itemId;
				this.receipt = receipt;
				this.owner = self_;
			}
			
			public override  bool MoveNext() {
				
				switch ( _state )
				{					
					case 0:{
						// The "Purchase complete!" text and a 0.3-second fade-in of pnlNotify
						// start before the server has answered.
						owner.StartCoroutine_Auto( owner.poker.GetLang( "Purchase complete!", "pnlNotify/StaticText" ) );
						TweenAlpha.Begin( GameObject.Find( "pnlNotify" ), 0.3F, 1 );
						Debug.Log( "Validating Purchase" );
						validator = new Poker();
						// Joins the query by plain concatenation without escaping. For example,
						// itemId "eng1" and receipt "R" give "purchase.php?itemNo=eng1&receipt=R".
						return Yield(2, owner.StartCoroutine_Auto( validator.api( Boo.Lang.Runtime.RuntimeServices.op_Addition( Boo.Lang.Runtime.RuntimeServices.op_Addition( Boo.Lang.Runtime.RuntimeServices.op_Addition( "purchase.php?itemNo=", itemId ), "&receipt=" ), receipt ) ) ) );
					}
					
					case 2:{
						// Runs after the validation request coroutine has finished and forwards
						// its data unchanged.
						owner.OnPurchaseComplete( validator.data );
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
	
	[System.Serializable]
	internal sealed partial class PlayerActionGenerator : Boo.Lang.GenericGenerator<Coroutine> {
		
		/// <summary>
		/// Action string passed to the enumerator as action3.
		/// </summary>
		internal string action2;
		
		/// <summary>
		/// Amount carried with the action.
		/// </summary>
		internal float amount;
		
		internal scenePoker owner;
		
		/// <summary>
		/// Stores the action, amount and owner; no request is made at construction.
		/// </summary>
		public PlayerActionGenerator( string action , float amount , scenePoker self_ ) {
			this.action2 = action;
			this.amount = amount;
			this.owner = self_;
		}
		
		/// <summary>
		/// Passes the stored action, amount and owner into a new enumerator on every call.
		/// </summary>
		public override System.Collections.Generic.IEnumerator<Coroutine> GetEnumerator () {
			return new PlayerActionEnumerator( action2 , amount , owner );
		}
		
		[System.Serializable]
		internal sealed partial class PlayerActionEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator {
			
			/// <summary>
			/// Enumerator fields keep values alive between MoveNext calls, since locals would not
			/// survive a yield.
			/// </summary>
			internal string queryString;
			internal string requestUrl;
			internal string jumpedTables;
			internal LitJson.JsonData jsonData;
			internal string action3;
			internal float amount;
			internal scenePoker owner;
			
			/// <summary>
			/// Copies the action into action3 along with amount and owner.
			/// </summary>
			public PlayerActionEnumerator( string  action , float amount , scenePoker self_ ) {
				this.action3 = action;
				this.amount = amount;
				this.owner = self_;
			}
		}
	}
}
