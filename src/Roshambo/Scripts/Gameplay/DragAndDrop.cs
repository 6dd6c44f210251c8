using UnityEngine;

namespace Roshambo.Scripts.Gameplay{
	/// <summary>
	/// Drags a card with the mouse, returns it to homePos when released away from a target, and
	/// runs the long-press timer for removable cards.
	/// </summary>
	public class DragAndDrop : MonoBehaviour{
		private Vector3 mouseOffset;                        // Keeps the card from jumping on pickup

		public Vector3 homePos;

		private DropPlace target;

		public bool longPressRemovable;
		/// <summary>
		/// The counter is static, so all cards share one long-press timer; it is reset on each
		/// press and on clear.
		/// </summary>
		private static float longPressCounter = 0;
		private static readonly float longPressLimit = 1;
		private bool longPressActive;
		public System.Action LongPressAction;
		public GameObject ReturnPrefab;
		private ReturnIcon returnIcon;
		public Card card { get; private set; }

		void Start(){

			card = gameObject.GetComponent<Card>();

			// Remember where the card rests
			homePos = transform.position;
		}

		void Update(){                                      // Runs once per frame
			if (card.held){                                // if the card is being dragged
				// Keeps the grab offset so the card does not snap its centre to the cursor.
				transform.localPosition = getMousePos() + mouseOffset; // Set the location to the mouse position in world space plus the adjustment made by pickup
			}else if ((transform.position - homePos).magnitude > .01){   //  the card is not being dragging, it will return o its home afrer .1 sec
				returnToHome();                  // return if no target found
			}


			if (longPressRemovable && longPressActive)
			{
				longPressCounter += Time.deltaTime;
				returnIcon.SetCompletionPercent(longPressCounter / longPressLimit);
				// Fires after one second of holding, then clears the timer and destroys the
				// progress icon.
				if (longPressCounter > longPressLimit)
				{
					LongPressAction();
					clearLongPress();
				}
			}
		}

		void OnMouseDown(){
			// Placed cards, or any card while mouseCanDrag is false, cannot be dragged; the press
			// is used for long-press removal instead.
			if (!card.placed && Static.mouseCanDrag){                              // is it able to be dragged
				// Get offset of card
				mouseOffset = transform.localPosition - getMousePos();

				card.pickUp();                              // tell the card it has been picked up
				card.SetSortingLayer("Top Card");

			}
			else
			{
				if (longPressRemovable)
				{
					Debug.Log($"Long Press activate\n{Time.time}");
					longPressCounter = 0;
					longPressActive = true;
					var ret = Instantiate(ReturnPrefab, transform);
					returnIcon = ret.GetComponent<ReturnIcon>();
					returnIcon.SetCompletionPercent(0);
				}
			}

		}
		void OnMouseUp(){                                   // release of the mouse button
			card.putDown();                                 // tell the card it has been set back
			// The target is set by trigger enter and cleared by trigger exit, so releasing outside
			// a drop place just returns the card home.
			if(target != null){                            // if it has hit a drop zone or dropplace
				setPlace();                         // set it to that position
			} 
			if (longPressActive)
			{
				clearLongPress();

				Debug.Log($"LongPress canceled\n{Time.time}");
			}

		}

		void clearLongPress()
		{
			longPressCounter = 0;
			longPressActive = false;
			// Only reached while a long press is active, when returnIcon has been created.
			Destroy(returnIcon.gameObject);
			returnIcon = null;
		}
        #region utilities
        Vector3 getMousePos(){                              // gets the position of the mouse in worldspace
			Vector3 mousePos = Input.mousePosition;         // where did you get the Mouse position from
			mousePos = Camera.main.ScreenToWorldPoint(mousePos);
			return mousePos;
		}
		void returnToHome(){                  // return if no valid target found

			card.SetSortingLayer("Card Grid");
			transform.position = Vector3.Lerp(transform.position, homePos,Time.deltaTime/.1f); // lerp back to the home position
		}
		void setPlace(){                                    // sets the card to a position
			if(target != null){                             // if there was a target drop zone/ drop place
				card.Place();
				target.CardIsPlaced(this);
			}
		}
		#endregion
		#region Interactons
		public void SetTarget(DropPlace place){
			target = place;
		}
		public void ClearTarget(){
			target = null;
		}
		public override string ToString()
		{
			return "Drag and Drop component" + $"\n of Card: {card.data}";
		}
		#endregion

	
	}
}
