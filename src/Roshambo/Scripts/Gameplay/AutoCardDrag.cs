/*
 * Moves cards to a fixed target object without the player dragging them. A card found at a grid
 * position, or a placeholder card when that slot is empty, is put on the Card Grid sorting layer.
 * It is then eased toward the target each frame and placed on arrival.
 */
using System.Collections;
using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    public class AutoCardDrag : MonoBehaviour
    {
        [SerializeField]
        private GameObject target;
        
        [SerializeField]
        private CardGrid grid;

        public Card dragSimulateCard(int position)
        {
            var targetCard = grid.MakeSimulateMoveCard(position, "Placeholder");
            targetCard.SetSortingLayer("Card Grid");
            StartCoroutine(dragRoutine(targetCard));
            return targetCard;
        }

        public Card dragCardToTarget(int position)
        {
            // A slot with no card gets a placeholder card instead, so the animation still plays.
            var targetCard = grid.CardList.Find(c => c.data.position == position);
            if (targetCard == null)
            {
                Debug.LogWarning(string.Format("cannot drag card from pos: {0}", position));
                return dragSimulateCard(position);
            }
            targetCard.SetSortingLayer("Card Grid");
            StartCoroutine(dragRoutine(targetCard));
            return targetCard;
        }
        
        /// <summary>
        /// Jumps the card to the target at once, with no animation and no Place call. Unlike the
        /// drag methods, an empty position has no fallback.
        /// </summary>
        public void placeCardOnTarget(int position)
        {
            var targetCard = grid.CardList.Find(c => c.data.position == position);
            targetCard.SetSortingLayer("Card Grid");
            targetCard.transform.position = target.transform.position;
        }

        private IEnumerator dragRoutine(Card card)
        {
            Vector3 targetPos = target.transform.position;
            
            while ((card.transform.position - targetPos).magnitude > 0.1f)
            {
                // With t = deltaTime / 0.1, each frame covers a share of the remaining gap: about
                // a sixth at 60 fps. Frames longer than 0.1 s jump straight to the target, since
                // Lerp clamps t.
                card.transform.position = Vector3.Lerp(card.transform.position, targetPos, Time.deltaTime/0.1f);
                yield return null;
            }
            card.Place();
            yield return null;
        }
    }
}
