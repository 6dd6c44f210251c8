using Roshambo.Blockchain;
using Roshambo.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static RSBE;




namespace Roshambo.Scripts.Gameplay{
	/// <summary>
	/// Runs one match scene: sets up both sides, runs the round clock, reveals results between
	/// rounds and loads the result scene when a winner exists.
	/// </summary>
	public class GameplayManager : MonoBehaviour	//Create an eernal variable called instance, it's a singleton and I'm calling scripts from other scripts
	{
		public static GameplayManager instance;


		//handles all the information about the player on each side of the match
		public GamePlayer player { get; private set; }
		public GamePlayer opponent { get; private set; }
		#region UI elements
		[SerializeField] private CardGrid playerGrid;
		[SerializeField] private CardGrid opponentGrid;
		[SerializeField] private GameObject playerPlace;
		[SerializeField] private GameObject opponentPlace;
		[SerializeField] private StarArc playerStarArc;
		[SerializeField] private StarArc opponentStarArc;

		public Card playerCard;
		public Card opponentCard;
		[SerializeField] private Counter counter;
		[SerializeField] private TextMeshProUGUI countdownClock;
		[SerializeField] private GameMessage gameMessage;

		[SerializeField] private AIOpponent AI;					//Temporary ,used if the opponent is the AI

        #endregion
        private void Awake()                                // Init function called right before Start
		{
			// Set in Awake so other scripts can use instance during their own Start.
			instance = this;									//Set U=instance to this script
			Static.mainBg.SetActive(false);						// Hides the background
			DebugPanel.Watch("CurrentMatch", Static.currentMatch);
			SetUpMatch(Static.currentMatch);
		}
		private void OnDestroy()								//Destructor function
		{
			instance = null;									//Set the value of  instance to null
			OnDestory();
		}
		[SerializeField] private StatBox PlayerStats;
		[SerializeField] private StatBox OpponentStats;
		void Start(){										// Use this for initialization
			Static.gameplay = this;
			EnterMatch();
			Static.currentMatch.RoundsTest();
						  
		}

		[SerializeField] private TextMeshProUGUI RoundText;

		private Coroutine countdown;
		private DateTime startTime;
		private DateTime endTime;
		private const int BUFFER_TIME = 5;
		private MATCH_STATUS status;

		void OnDestory()
		{
			Static.gameplay = null;							// Sets the gameplay value to null
		}
		// Update is called once per frame
		void Update(){
		
		}

		public double remainingTime => (endTime - ServerManager.ServerTime()).TotalSeconds;
		public double startInSeconds => (endTime - startTime).TotalSeconds;
		public MatchData match { get; private set; }

		public void SetUpMatch(MatchData match){
		
			Debug.Log($"Last Move {Storage.getLastMoveType(match.id)}");


			this.match = match;

			Static.playerGrid = playerGrid;
			Static.opponentGrid = opponentGrid;

			updateRoundText();
			SetRoundTimes();

			if (remainingTime <= 0){
				Debug.LogWarning("This round should have ended by now");
			}
			player = new GamePlayer(Static.playerData, SIDE.PLAYER);

			opponent = new GamePlayer(new PlayerData(match.GetOpponentName()), SIDE.OPPONENT);

			player.gm = opponent.gm = this;

			// Roles are 1 and 2, so the opponent gets whichever the client does not have.
			player.data.number = match.clientRole;
			opponent.data.number = match.clientRole == 1 ? 2 : 1;

			//Setting up the card selection
			setUpCardSelection();

			LoadOpponent();
			playerGrid.loadCards();
			SetStars();

			PlayerStats.UpdateData(player.data.username, null);
			OpponentStats.UpdateData(opponent.data.username, null);

			Static.mouseCanDrag = true;

			GetRoundUpdate();
			status = MATCH_STATUS.SETUP;

			// Countdown runs only while match.status is ACTIVE; it exits at once in any other
			// state.
			countdown = StartCoroutine(CountdownClockRoutine());
		}


		private void EnterMatch(){
			status = MATCH_STATUS.ACTIVE;
		}

		#region cardselection
		private void setUpCardSelection(){
			Debug.Log("Set up selection for " + match.id);
			// Reuses the selection already tied to this match; otherwise the pending next
			// selection is bound to the match and replaced with an empty one so it is not used
			// twice.
			if (Static.playerData.CardSelectionsByMatchID.ContainsKey(match.id)){
				Debug.Log("Match selection found for " + match.id);
				playerGrid.cardSelection = Static.playerData.CardSelectionsByMatchID[match.id];
			}else{
				playerGrid.cardSelection = Static.playerData.CardSelectionsByMatchID[match.id] = Static.playerData.nextCardSelection;
				Static.playerData.nextCardSelection = new CardSelection(); //wipe the old value from next card selection and get a new one
			}
		}
		#endregion


		bool waitingForMatchUpdate = false;
		public void GetMatchUpdate()
		{
			// endRoundRoutine polls this flag, so it must be set before the request starts.
			waitingForMatchUpdate = true;
			// update general match data 
			StartCoroutine(ServerManager.GetMatchData(match.id, (match) =>
			{
				waitingForMatchUpdate = false;
				this.match = Static.currentMatch = match;

				SetStars();
				updateRoundText();
				SetRoundTimes();
			}));
		}

		public void UpdateMatch(Action callback)
		{
			StartCoroutine(ServerManager.GetMatchData(match.id, (match) =>
			{
				waitingForMatchUpdate = false;
				this.match = Static.currentMatch = match;

				SetStars();
				updateRoundText();
				SetRoundTimes();


				callback();

			}));
		}


		private void SetStars()
		{
			//setting stars
			player.stars = match.getStars(SIDE.PLAYER);
			opponent.stars = match.getStars(SIDE.OPPONENT);
			playerStarArc.SetStarCount(player.stars);
			opponentStarArc.SetStarCount(opponent.stars);
		}


		private void GetRoundUpdate(){
			//Query for updates in the round, has new round started?

			Debug.Log($"Client Player Number: {player.data.number} on get round update");

			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("jwt_token", Static.sessionToken);
			data.Add("gameid", Static.currentMatch.id);
			
			ServerManager.socket.Emit("roundDetails", data);
			
		}

		//SetRoundTimes gets correctly aligned to display the correct time regardless of whether the round start is updating correctly
		private void SetRoundTimes(){
			startTime = match.LastMoveTime();
			// The round ends roundLength plus a 5 second grace after the last move, e.g. a 60 s
			// round ends 65 s after it.
			endTime = startTime.AddSeconds(match.roundLength + BUFFER_TIME);  // seconds of grace
		}

		// Debugging update round method
		private void updateRoundText()
		{
			// A non-empty winner means the match is over, so the round number is replaced by the
			// complete label.
			RoundText.text = CheckForMatchIsOver() ? Lang.Say("match complete").ToUpper() : Lang.Say("round").ToUpper() + " "+match.currentRound;
		}

		#region Server communication
		//Gets the opponents card layout from the server, this is the data that will be used to setup the cardgrid in the player screen
		public void LoadOpponent(){
			//calls the serevice manager for opponent match data
			StartCoroutine(ServerManager.GetMatchData(match.id, (match) => {
				// Opponent cards are placeholders from the layout only; their faces are set when
				// each move is revealed.
				CardSelection opponentCardLayout = CardSelection.Placeholder(match.OpponentCardLayout);
				this.opponent.data.nextCardSelection = opponentCardLayout;//sends the cardselection to the opponent grid
				this.opponentGrid.cardSelection = opponentCardLayout;
				this.opponentGrid.loadCards();
				}
			));
		}

		public void simulateOppenentsLastMove(int position){
			opponentCard = Static.opponentGrid.GetComponent<AutoCardDrag>().dragSimulateCard(position);
			this.opponent.place(opponentCard.data);

		}




		private IEnumerator CountdownClockRoutine()
		{
			// stop updating at game end
			while (match.status == MATCH_STATUS.ACTIVE)
			{
				int remainingSeconds = printCountdownClock();
				// Ticks five times a second so the shown seconds do not lag.
				yield return new WaitForSeconds(.2f);

				// When time runs out the round is closed locally, dragging is blocked and the
				// match is ended after a two second message.
				if (remainingSeconds <= 0 && match.status == MATCH_STATUS.ACTIVE)
				{
					match.status = MATCH_STATUS.BETWEEN_ROUNDS;

					gameMessage.ShowMessage("Times Up");
					Static.mouseCanDrag = false;

					Routines.waitAndDo(2, ()=>{
						//If the timer reaches 0, aborst the match
						quitMatch();
						Static.modal.ShowMessage(Lang.Say("time_up_header"), Lang.Say("time_up_body"));
					});

				}


			}
			yield return null;
		}

		#endregion

		int printCountdownClock()
		{
			TimeSpan time;

			// Truncates to whole seconds; negative values show as zero.
			int remaining = (int)remainingTime;
			if (remaining < 0)
			{
				time = TimeSpan.Zero;
			}
			else
			{
				// use this as max for debugging
				TimeSpan tr = TimeSpan.FromSeconds(remaining);
				TimeSpan ml = TimeSpan.FromSeconds(match.roundLength);
				// The display never exceeds the round length, even with the grace seconds added.
				time = tr < ml ? tr : ml;
			}

			// Folds days into hours so a span over 24 hours still shows total hours.
			int remainingHours = time.Hours + time.Days * 24;

			if (remainingHours > 0)
			{
				countdownClock.text = String.Format("{0:D2}:{1:D2}:{2:D2}", remainingHours, time.Minutes, time.Seconds);
			}
			else if (time.Minutes > 0)
			{
				countdownClock.text = String.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
			}
			else
			{
				countdownClock.text = String.Format("0:{0:D2}", time.Seconds);
			}

			return remaining;
		}

		private void BeginRound(){
			Static.mouseCanDrag = true;
			status = MATCH_STATUS.ACTIVE;
			QuitMatchButton.SetActive(true);
			Debug.Log($"Start {startTime} , End {endTime}");
		}

		public void EndRound(){

			match.status = MATCH_STATUS.BETWEEN_ROUNDS;
			Debug.Log("ROUND IS OVER!!");
		
			StartCoroutine(endRoundRoutine());
			
		}
		IEnumerator endRoundRoutine(){
			GetMatchUpdate();

			// Waits for fresh match data so the opponent's last move and result are current.
			while (waitingForMatchUpdate)
				yield return null;

			CardData oppoentsLastMove = match.OpponentsLastMove();

			if (oppoentsLastMove == null)
			{
				Debug.LogWarning($"Opponents last move null - {oppoentsLastMove}");
			}
			// these can have single move results - draw
			if(oppoentsLastMove != CardData.NoCard)
			{
				opponentCard.setCardData(oppoentsLastMove);
				// One frame passes between setting the data and showing the face so the new face
				// is applied first.
				yield return new WaitForEndOfFrame();
				opponentCard.showFace(true);
			}

			switch (match.GetLastResult())
			{
			case DECISION.WIN:
				gameMessage.ShowMessage(Lang.Say("YOU WIN"));
				break;
			case DECISION.LOSE:
				gameMessage.ShowMessage(Lang.Say("YOU LOSE"));
				break;
			case DECISION.DRAW:
				gameMessage.ShowMessage(Lang.Say("DRAW"));
				break;
			default:
				break;
		}

		StartCoroutine(nextRoundRoutine());

		}	//Handles necessary updates for a new round beginning

		// shows opponent move for some seconds longer before loading next round
		IEnumerator nextRoundRoutine()
		{
			// Restarts the clock for the new round, then keeps the reveal on screen for 4 seconds
			// before clearing.
			StopCoroutine(countdown);
			countdown = StartCoroutine(CountdownClockRoutine());

		yield return new WaitForSeconds(4);

		CleanupRound();
		SetNextRound();

		yield return null;
		}

		#region submit move
		public void ConfirmMoveAssignBurn(int position){

			QuitMatchButton.SetActive(false);							// Hide the abort match button
			// Burn ids are collected per match and saved so they persist until burned.
			if (!Static.BurnLists.ContainsKey(match.id)){
				Static.BurnLists.Add(match.id, new List<int>());
			}
			Static.BurnLists[match.id].Add(player.move.id);
			Storage.saveBurnCards();                                    //Save

		}
        #endregion

        #region utilities
		private void CleanupRound(){
			//Destroys the cards, save the burned card ids to local storage and clears the lastmove for local storage

			// Burn amy amyount of cards
			CardFunctions.BurnCardsForMatch(match.id, (success) => 
			{
				if (success)
					Debug.Log("Burn cards for match succceded");
				else
					Debug.LogError("Burn cards for match failed");
			});

			if (player.move != CardData.NoCard)
			{
				// A card rebuilt from storage has position -1 and is not in the grid selection.
				if(player.move.position >= 0)
				playerGrid.cardSelection.RemoveCard(player.move.position);
				playerCard.Burn();
			}

			// The last opponent will always have burned anyway
			if (opponent.move != CardData.NoCard)
			{
				opponentGrid.cardSelection.RemoveCard(opponent.move.position);
				opponentCard.Burn();
			}

			counter.UpdateCounter();									//Update the counter
			Storage.clearLastMove(match.id);							//Clear the last move in the storage class
			Storage.SaveUserData();
		}
		//Searches for the next round and set the appropriate values for the cards
		private void SetNextRound(){

			if (CheckForMatchIsOver())
			{
				gameMessage.ShowMessage("Match Over");
				// Winner equals clientRole for a win, 3 for a draw, and anything else is a loss.
				int winner = Convert.ToInt32(match.winner);
				string matchResult;

				if (winner == match.clientRole)
					matchResult = Lang.Say("YOU WIN");
				else if (winner == 3)
					matchResult = Lang.Say("DRAW");
				else
					matchResult = Lang.Say("YOU LOSE");

				CardSelection.ManageCardSelections();

				ResultController.setResult(matchResult, player, opponent);
				ShowEndResult();
			}
			else
			{
				playerCard = null;
				opponentCard = null;
				player.clearMove();
				opponent.clearMove();

				//ROUND NOT OVER, INITIATE NEXT ROUND
				//Call up any functions in the begin round, eg. timers
				startTime = match.LastMoveTime();
				endTime = startTime.AddSeconds(match.roundLength + BUFFER_TIME); 
				BeginRound();
			}
		}

		//Checks to see if the is a winner
		private bool CheckForMatchIsOver(){
			// basically just check for winner
			return match.winner != "";
		}
		//Show the result of the match when the match is over
		private void ShowEndResult(){
			Storage.clearLastMove(match.id);
			SceneManager.LoadScene("Result");
		}
		#endregion
		#region Interactions

		[SerializeField] private GameObject QuitMatchButton;
		//Called when a move is set for either side
		public void setCurrentMove(SIDE side, int position) {

			if(side == SIDE.PLAYER)
			{
				Static.mouseCanDrag = false;
				TYPE type = Storage.getLastMoveType(match.id);		//ONly triggered when the round is started
				Debug.Log($"PLAYERS LAST MOVE {type}");
				// Just a preview, demo card
				var playerCard = playerGrid.CreatePlacedCard(type, "");
				playerCard.gameObject.transform.position = playerPlace.transform.position;
				playerCard.showFace(true);
				this.playerCard = playerCard;

				// loadPlaced records the move without sending it again.
				player.loadPlaced(playerCard.data);

				QuitMatchButton.SetActive(false);					// Disable the back button
			}
			if(side == SIDE.OPPONENT){
				opponentCard = Static.opponentGrid.GetComponent<AutoCardDrag>().dragSimulateCard(position);
				opponent.place(opponentCard.data); //make sure not to duplicate a move
			}
		}
		#endregion

		public void onMoveMade(SIDE side, int position){

			if(side == SIDE.OPPONENT){
				opponentCard = Static.opponentGrid.GetComponent<AutoCardDrag>().dragCardToTarget(position);
				opponent.place(opponentCard.data);
			}else
			{
				Debug.LogWarning($"Player Move Position{player.move.position}");
				submitMove();
			}
		}

		//sends the player's move to the server
		private void submitMove(){

			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("jwt_token", Static.sessionToken);
			data.Add("match_type", RSBE.MatchTypeToString(match.type));
			data.Add("username", Static.username);
			// The server receives the card id and grid position; the card leaves the selection and
			// is saved as last move right after sending.
			data.Add("card_number", player.move.id);
			data.Add("gameid", Static.currentMatch.id);

			data.Add("card_position", player.move.position);

			Debug.Log($"Submit move {data["card_number"]} for {data["gameid"]} pos: {player.move.position}");
			ServerManager.socket.Emit("move", data);
			playerGrid.cardSelection.RemoveCard(player.move.position);

			Storage.saveLastMove(match.id,player.move.type, player.move.id);
		}
		public void quitMatch(){                                              //Called when the user presses the abort button on the player side
			ServerManager.EndGame(match.id);								//Sends a endgame request to the server
		}

		public void GetServerTime()
		{
			Debug.Log($"Offset {Static.serverTimeOffset}");
			Debug.Log(ServerManager.ServerTime());
		}

		internal void Abort()                                               //When the match is aborted
        {

			CardFunctions.BurnCardsForMatch(match.id, (success) =>
			{
				if (success)
					Debug.Log("Burn cards for match succceded");
				else
					Debug.LogError("Burn cards for match failed");
			});

			CardSelection.ManageCardSelections();
			
			SceneManager.LoadScene("GameMenu");
		}

		public void GoHome()

		{
			ServerManager.LeaveMatch(match.id);
			Debug.Log("GO HOME PRESSED");
			//even if you've lost the match, you still proceed now
			SceneManager.LoadScene("GameMenu");
		}


	}

}
