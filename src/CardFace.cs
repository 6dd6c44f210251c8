/*
 * Plays the animator trigger named after a card type and ignores NONE. The Animator is fetched
 * from this object in Start, which replaces any value set in the inspector.
 */
using UnityEngine;

public class CardFace : MonoBehaviour {

        [SerializeField]
        Animator anim;

        void Start () {
            anim = GetComponent<Animator>();
        }

        public void setFace(RSBE.TYPE type)
        {
            if (type != RSBE.TYPE.NONE)
            {
                anim.SetTrigger(RSBE.TypeToName(type));
            }
        }
    }
