/*
 * Drop target for the player's card. Trigger enter and exit set or clear the card's DragAndDrop
 * target. On placing, it stops dragging, makes this spot the card's home and records the move.
 */
using UnityEngine;

namespace Roshambo.Scripts.Gameplay{
	public class PlayerPlace : DropPlace
	{
		[SerializeField] private GameplayManager gameplayManager;

		void OnTriggerEnter2D(Collider2D obj){
			if(obj.gameObject.tag == "Card")
				obj.gameObject.GetComponent<DragAndDrop>().SetTarget(this);			
		}
		void OnTriggerExit2D(Collider2D obj){
			if(obj.gameObject.tag == "Card")
				obj.gameObject.GetComponent<DragAndDrop>().ClearTarget();
		}
		public override void CardIsPlaced(DragAndDrop dropped) {
			Static.mouseCanDrag = false;
			dropped.homePos = transform.localPosition;
			Debug.Log($"Player places: {dropped.card.data}");

			gameplayManager.player.place(dropped.card.data);
			gameplayManager.playerCard = dropped.card;
		}
	}
}
