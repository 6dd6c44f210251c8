/*
 * Plays the opponent's side on this client. Once activated, it places a random card from the
 * opponent's next card selection when the match's remaining time falls below a chosen mark. Start
 * sets that mark near half a round. Update may later move it so the AI answers shortly after the
 * player.
 */
using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    public class AIOpponent : MonoBehaviour
    {
        [SerializeField]
        private GameplayManager gm;

        private GamePlayer self;

        private int makeMoveTime;

        private bool playersMovedFlag;

        private int halfRound;
        
        private int quarterRound;
        
        private int eighthRound;

        private bool activated;

        private void Start()
        {
            self = gm.opponent;
            halfRound = gm.match.roundLength / 2;
            quarterRound = halfRound / 2;
            eighthRound = quarterRound / 2;
            // Integer Random.Range excludes its upper bound. With roundLength 40, half is 20,
            // quarter 10 and eighth 5, so the move mark falls between 10 and 29.
            makeMoveTime = halfRound + Random.Range(-quarterRound, quarterRound);
            Debug.Log(string.Format("Make move time {0}", makeMoveTime));
        }

        private void Update()
        {
            if (activated && !self.hasPlaced)
            {
                // Once, when the player has placed a card, the move time may be moved later so the
                // AI answers soon after. It is never moved earlier.
                if (!playersMovedFlag && gm.player.hasPlaced)
                {
                    playersMovedFlag = true;
                    // Example: with 25 s left and eighth 5, quarter 10, this gives 16 to 20.
                    // Casting remainingTime to int drops the fraction.
                    int moveTime = (int)gm.remainingTime - Random.Range(eighthRound, quarterRound);
                    makeMoveTime = Mathf.Max(moveTime, makeMoveTime);
                }
                if (gm.remainingTime < makeMoveTime)
                {
                    makeMove();
                }
            }
        }
        
        public void Activate(bool active)
        {
            activated = active;
        }

        private void makeMove()
        {
            self = gm.opponent;
            CardData card = null;

            // Keeps drawing random slots until it finds a card; if every slot is empty the loop is
            // skipped and no move is made.
            while (!UTools.IsAllNull(self.data.nextCardSelection.cards) && card == null)
            {
                card = self.data.nextCardSelection.cards[Random.Range(0, RSBE.cardGridSize)];
            }

            if (card == null)
            {
                Debug.Log("No More Cards");
                return;
            }
            self.place(card);
        }
    }
}
