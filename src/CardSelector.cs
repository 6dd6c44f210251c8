/*
 * Tracks how many rock, paper and scissors cards the player holds and shows the counts, polling
 * ServerManager every half second. A drag begins when StartDrag is called with a type that has
 * stock. A floating card face then follows the mouse each frame until ResetDraggingFace hides it.
 * CardSelectController reads draggingType on mouse release to decide what was dropped.
 */
using System.Collections;
using System.Collections.Generic;
using Roshambo.Networking;
using TMPro;
using UnityEngine;
using static RSBE;

public class CardSelector : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI RockCount;
    [SerializeField] private TextMeshProUGUI PaperCount;
    [SerializeField] private TextMeshProUGUI ScissorsCount;
    [SerializeField] private CardFace draggingFace;
    [Tooltip("Bugfix on position of draggingFace")]
    [SerializeField] private Vector3 dragOffset;
    /// <summary>
    /// Cached counts per type, overwritten by UpdateCardCounts; StartDrag refuses types whose count
    /// is 0.
    /// </summary>
    public Dictionary<TYPE,int> stock = new Dictionary<TYPE, int>() { {TYPE.ROCK,0},{TYPE.PAPER,0},{TYPE.SCISSORS,0}};
    /// <summary>
    /// TYPE.NONE means no drag is in progress; Update and ResetDraggingFace both test for it.
    /// </summary>
    public TYPE draggingType {get; private set;}
        

    // Start is called before the first frame update
    void Start()
    {
        if(draggingFace != null)
        {
            draggingFace.gameObject.SetActive(false);
        }
        draggingType = TYPE.NONE;
        UpdateCardCounts();
        StartCoroutine(pollCardCount());
    }


    // Update is called once per frame
    void Update()
    {
        if(draggingFace != null && draggingType != TYPE.NONE)
        {
            draggingFace.transform.localPosition = UTools.getMousePos()+dragOffset;
        }
    }

    public void ResetDraggingFace()
    {
        if(draggingType != TYPE.NONE)
        {
            draggingFace.gameObject.SetActive(false);    
            draggingType = TYPE.NONE;       
        }
    }

    public void StartDrag(TYPE type)
    {
        // Nothing is dragged when the player holds none of this type. The dictionary has no
        // TYPE.NONE key, so indexing with it would throw.
        if(stock[type] == 0 )
        {
            return;
        }
        draggingType = type;
        draggingFace.gameObject.SetActive(true);
        draggingFace.setFace(type);
    }

    public void UpdateCardCounts()
    {
        stock[TYPE.ROCK] = ServerManager.GetPlayerStockCount(TYPE.ROCK);
        RockCount.text = stock[TYPE.ROCK].ToString();

        stock[TYPE.PAPER] = ServerManager.GetPlayerStockCount(TYPE.PAPER);
        PaperCount.text = stock[TYPE.PAPER].ToString();

        stock[TYPE.SCISSORS] = ServerManager.GetPlayerStockCount(TYPE.SCISSORS);
        ScissorsCount.text = stock[TYPE.SCISSORS].ToString();
        
    }

    private Vector3 getMousePos()
    {
        var mousePos = Input.mousePosition;
        mousePos = Camera.main.ScreenToWorldPoint(mousePos);
        return mousePos;
    }

    IEnumerator pollCardCount()
    {
        while(true)
        {
            UpdateCardCounts();
            // Loops for the life of the component; Unity stops the coroutine when the object is
            // disabled or destroyed.
            yield return new WaitForSeconds(0.5f);
        }
    }
}
