using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using static RSBE;

namespace Roshambo.Scripts.Gameplay{
	/// <summary>
	/// Visual and input state of one card; the data is set after instantiation through setCardData,
	/// so data is null until then.
	/// </summary>
	public class Card : MonoBehaviour{
		[SerializeField] private GameObject cardBack;     // card back
		[SerializeField] private CardFace cardFace;       // Card Face
		[SerializeField] private SIDE side = SIDE.PLAYER; // assigns which hand the card was dealt to
		public CardData data {                            // the card's data, this also assigns the card's type and owner
			get;
			private set;
		}

		/// <summary>
		/// Holds the running flip coroutine, or null when no flip is in progress; AnimatedFlip
		/// relies on this to ignore repeat calls.
		/// </summary>
		private Coroutine flipping;   // is the card currently flipping
		private SpriteRenderer background;//for picture downloading

		public bool held{ get; private set; } // is the being dragged

		public bool placed{ get; set; } // is placed on the player place

		private bool showing; // is the face of the card showing

		void Start() // Use this for initialization
		{
			background = gameObject.GetComponent<SpriteRenderer>();
			// Player-side cards start face up and opponent-side cards start face down, and showing
			// must match the back's active state for flip to invert correctly.
			showFace(side == SIDE.PLAYER);                  // player shows face, opponent shows back
			held = false;                                   // not being held at start
			SetSortingLayer("Card Grid");
		}

		public void setCardData(CardData data){             // sets the internal data of the card
			this.data = data;
			cardFace.setFace(data.type);                  // sets the face of the card	
		}


		public void showFace(bool show){                    // show the face of the card?
			showing = show; 
			cardBack.SetActive(!show);                        // shows the back if not showing the face
		}
		public void flip(){
			showFace(!showing);                               // if showing, hide and if hidden show
		}
		public void AnimatedFlip(){
			if (flipping == null){                            // only flip if not one already in progress
				flipping = StartCoroutine(AnimatedFlipRoutine());
			}
		}
		/// <summary>
		/// Squeezes the card to near-zero width, swaps face and back while it is edge-on so the
		/// swap is hidden, then grows it back to the scale captured at the start.
		/// </summary>
		IEnumerator AnimatedFlipRoutine(){
			// Captures the starting scale so the card returns to it even if it was scaled up by
			// pickUp or Place.
			Vector3 scale = transform.localScale;
			while (transform.localScale.x > .01f * scale.x){  // flip to zero on the x axis
				// Lerping by deltaTime/.1 closes most of the gap in about a tenth of a second; the
				// loop ends once the width is under 1% of the start.
				transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(0, scale.y, scale.z), Time.deltaTime / .1f);
				yield return null;
			}
			flip();                                         // switch from facedown to faceup
			while (transform.localScale.x < .99f * scale.x){  // flip to original size
				transform.localScale = Vector3.Lerp(transform.localScale, scale ,Time.deltaTime / .1f);
				yield return null;
			}
			// The lerp only approaches the target, so the second loop stops at 99% and this snaps
			// to the exact scale.
			transform.localScale = scale;                   // finalize to exact scale in case of overshooting
			flipping = null;                                // reset coroutine tracker
		}

		public void SetSortingLayer(string slName){            // sets the sorting layer of the card and its parts
			// The card, its back and its face must share one sorting layer or parts of a dragged
			// card can draw behind other cards.
			GetComponent<SpriteRenderer>().sortingLayerName = cardBack.GetComponent<SpriteRenderer>().sortingLayerName = cardFace.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = slName;
		}

		public void pickUp(){                               // is picked up by the mouse
			transform.localScale = new Vector3(1.3f, 1.3f, 1); // scale a tad bigger on pickup
			held = true;                                    // can be dragged
		}

		public void putDown(){                              // is placed down again
			transform.localScale = new Vector3(1f, 1f, 1);   // return to normal
			held = false;                                   // can NOT be dragged
		}
		public void Place(){                                // place on the gameplay area
			placed = true;                                  // can NOT be dragged
			// Placed cards stay at the enlarged pickup scale; placed also blocks later drags in
			// DragAndDrop.
			transform.localScale = new Vector3(1.3f, 1.3f, 1); // scale a tad bigger on pickup
		}

		public void Burn(){                               // means that it is a consumed card
			Destroy(gameObject);                            // By Burning, or Destroying, here, the card is cleaned out of the grid

		}

		public void SetRemoveable(){                        // Allow the card to be removed
			var dnd = GetComponent<DragAndDrop>();          // Attach long press to the card
			// Cards without a DragAndDrop component are left unchanged.
			if (dnd == null) return;
			dnd.longPressRemovable = true;

		}

		private IEnumerator DownloadImage(string MediaUrl){ //downloads the image
			UnityWebRequest request = UnityWebRequestTexture.GetTexture(MediaUrl); //get texture from the url
			yield return request.SendWebRequest(); //sends the request
			if(request.isNetworkError || request.isHttpError) //if there is an error
				Debug.LogError(request.error);
			else{//otherwise
				Texture2D tx = DownloadHandlerTexture.GetContent(request);//get the texture content
				Debug.LogWarning($" texture downloaded on card {data.id} " + $"r: {background.sprite.rect} p: {background.sprite.pivot}");
				// The sprite rect assumes a 155 x 214 pixel texture; a smaller download makes
				// Sprite.Create fail.
				Rect r = new Rect(0, 0, 155, 214);// I'm using a 155 x 214 px image
				Vector2 p = new Vector2(.5f, .5f); // centre my image anchor
				background.sprite = Sprite.Create(tx, r, p); // create the sprite
			}
		}

		IEnumerator GetTexture(){//downloads the texture
			UnityWebRequest www = UnityWebRequestTexture.GetTexture("http://images.example/image.png");//gets the texture
			yield return www.SendWebRequest();//waits for the request to finish
			DownloadHandlerTexture.GetContent(www);//gets the content
		}



	}
}
