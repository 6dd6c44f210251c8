/*
 * Tracks one side's player data, stars and current move, with CardData.NoCard meaning no move.
 * Only a player-side place forwards the move to the manager, so gm must be set first.
 */
using UnityEngine;
using static RSBE;

namespace Roshambo.Scripts.Gameplay
{

	public class GamePlayer
	{
		public GameplayManager gm;

		public PlayerData data { get; private set; }
		public SIDE side { get; private set; }

		public CardData move { get; private set; }

		public bool hasPlaced => move != CardData.NoCard;

		public int stars { get; set; }

		public GamePlayer(PlayerData data, SIDE side){
			
			this.data = data;
			this.side = side;
			move = CardData.NoCard;
		}
		public void place(CardData card){
			Debug.Log($"{data.username} has placed {card}");
			move = card;
			if(side == SIDE.PLAYER)
				gm.onMoveMade(side, card.position);
		}

		public void loadPlaced(CardData card){
			move = card;
		}

		public void clearMove() {
			move = CardData.NoCard;
		}

	}
}
