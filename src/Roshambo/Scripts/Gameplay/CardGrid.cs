/*
 * Lays out a grid of slots and cards from a card selection in three columns, then rebuilds all
 * cards whenever the selection changes. loadGrid places slot markers, plus drop zones on a
 * selection grid, once at Start. loadCards destroys and re-creates every card, tracking each in
 * cardsById and CardList. On grids with removable cards, a long press returns a card to the
 * player's stock and reloads the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using static RSBE;

namespace Roshambo.Scripts.Gameplay{
	public class CardGrid : MonoBehaviour{
		[SerializeField]
		private GameObject spotPrefab;
		[SerializeField] private bool selectionGrid;
		public CardSelection cardSelection;
		public SIDE side;

		public Dictionary<int, Card> cardsById = new Dictionary<int, Card>();

		public List<Card> CardList = new List<Card>();

		public List<DropZone> dropZones { get; private set; } //used for the card selection grid

		public Vector2 gridSpacing = new Vector2(5, 5); // space between the cards
		private int rows = 3;
		private int cols = 3;
		void Start(){
			if (selectionGrid)
				dropZones = new List<DropZone>();
			loadGrid();
		}
		public Card extraCard;
		public void loadGrid(){
			for (int idx = 0; idx < RSBE.cardGridSize; idx++){
				// Integer division gives the row: idx 5 yields X = 2 * 5 = 10 and Y = (-5 / 3) * 5
				// = -5, so rows run downward.
				float X = (idx % cols) * gridSpacing.x;
				float Y = (-idx / rows) * gridSpacing.y;
				Vector3 pos = new Vector3(X, Y, 0);

				var spot = Instantiate(spotPrefab, transform);
				spot.transform.localPosition = pos;
				if (selectionGrid){                           // just for card selection gird
					var dropZone = Instantiate(dropZonePrefab, transform);
					dropZone.position = idx;
					dropZone.transform.localPosition = pos;
					dropZones.Add(dropZone);
				}
			}
		}

		public void ClearCards()
		{
			if (cardsById.Count > 0)
			{
				foreach (var c in cardsById.Values)
				{
					// Cards already destroyed elsewhere compare equal to null in Unity and are
					// skipped.
					if (c != null)
						Destroy(c.gameObject);
				}
				cardsById.Clear();
			}
			CardList.Clear();
		}

		public void loadCards(){
			Debug.Log($"Load Cards {cardSelection}\n{Time.time}");
			// destroy any already present cards
			ClearCards();
			CardData[] cards = cardSelection.cards;
			int idx = 0;										// which card am I dealing out
			foreach (CardData card in cards){
				float X = (idx % cols) * gridSpacing.x;
				float Y = (-idx / rows) * gridSpacing.y;
				Vector3 pos = new Vector3(X, Y, 0);

				if(card != null) {
					Card c = Instantiate(cardPrefab, transform);	// make a card
					c.setCardData(card);
					// Card ids must be unique within the selection, since Dictionary.Add throws on
					// a repeated key.
					cardsById.Add(c.data.id, c);
					CardList.Add(c);
					c.transform.localPosition = pos;                // assign its location
					c.transform.localScale = new Vector3(1, 1, side == SIDE.OPPONENT ? -1 : 1);      // the enemy card gets flip in the Z axis

					if (removeableCards) {
					
						c.SetRemoveable();
						// Marking it placed keeps DragAndDrop from picking it up, so a press
						// starts the long-press removal instead.
						c.placed = true;
						c.GetComponent<DragAndDrop>().LongPressAction = () => { ReturnCardToStock(c); };
				}

					c.SetSortingLayer("Card Grid");
				}
				// idx advances for null entries too, so empty slots keep their place in the
				// layout.
				idx++;                                          // iterate  

			}
		}
        #region card creation
        [SerializeField] private Card cardPrefab;           // card prefab
		public Card CreatePlacedCard(TYPE type, string ipfsAddress)
		{
			// The card is created for demo purposes
			var demoCard = Instantiate(cardPrefab, transform);
			demoCard.setCardData(new CardData(-1, type, Static.username));
			demoCard.Place();
			return demoCard;
		}


		public Card MakeSimulateMoveCard(int position, string user){
			float X = (position % cols) * gridSpacing.x;
			float Y = (-position / rows) * gridSpacing.y;

			Card c = Instantiate(cardPrefab, transform);	// make a card

			c.setCardData(new CardData(-1, TYPE.NONE, user));
			Vector3 pos = new Vector3(X, Y, 0);
			c.transform.localPosition = pos;                // assign its location
			return c;
		}

		#endregion


		[SerializeField] private DropZone dropZonePrefab;
		[SerializeField] private bool removeableCards;

		void ReturnCardToStock(Card card)
        {
			Debug.Log($"Return card {card.data.id}, {card.data.type} to stock");
			cardSelection.RemoveCard(card.data.position);
			Static.playerData.stock[card.data.type].Add(card.data);
			// Reloading destroys every card, this one included, and rebuilds the grid from the
			// updated selection.
			loadCards();//reloads all the cards
        }
	}
}
