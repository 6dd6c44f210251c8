/*
 * Draws up to six star prefabs along a curved arc, with a "+N" label for any stars beyond six. On
 * the opponent's side the arc is mirrored horizontally. SetStarCount rebuilds every star from
 * scratch, and increase and decrease change the stored count by one through it.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class StarArc : MonoBehaviour {

    [SerializeField]
    GameObject starPrefab;
    [SerializeField]
    RSBE.SIDE side;

    int starCount;
    [SerializeField]
    TextMeshProUGUI extraCounter;

    List<GameObject> stars = new List<GameObject>();
    const int MAX_STAR_SPOTS = 6;

	// Use this for initialization
	void Start () {
        if (side == RSBE.SIDE.PLAYER)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        if (side == RSBE.SIDE.OPPONENT)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        extraCounter.text = "";
	}

    /// <summary>
    /// Rebuilds with counts 1 through num, one second apart, so the stars appear one at a time.
    /// </summary>
    IEnumerator addStars(int num) {
        for (int i = 0; i < num; i++)
        {
            SetStarCount(i + 1);
            yield return new WaitForSeconds(1);
        }
    }

    public void SetStarCount(int num)
    {
        foreach (var star in stars)
        {
            Destroy(star);
        }
        stars.Clear();

        // A negative count makes starCountSet negative, so the loop adds no stars.
        int starCountSet = Mathf.Min(num, MAX_STAR_SPOTS);
        for (int i = 0; i < starCountSet; i++)
        {
            var newStar = Instantiate(starPrefab, this.transform);
            Vector3 pos = new Vector3();
            // Centres the stars on zero: with 4 stars, y runs -1.5, -0.5, 0.5, 1.5.
            float y = i - (starCountSet - 1f) / 2f;
            pos.y = y;

            // Bends the column into an arc. x is 0.2 at the centre and falls off with y squared,
            // so y = 1.5 gives 0.2 - 0.18 = 0.02.
            var x = -0.08f * Mathf.Pow(y, 2);
            pos.x = x + 0.2f;


            newStar.transform.localPosition = pos;

            stars.Add(newStar);
        }

        // For 8 stars, six are drawn and the label reads +2.
        if (num > MAX_STAR_SPOTS)
        {
            var diff = num - MAX_STAR_SPOTS;
            extraCounter.text = string.Format("+{0}", diff);
        }
        else
        {
            extraCounter.text = "";
        }

        // Stores the requested count, not the number drawn, so decrease from 8 goes to 7 and the
        // label becomes +1.
        starCount = num;

    }

    public void increase()
    {
        SetStarCount(starCount + 1);
    }

    public void decrease()
    {
        SetStarCount(starCount - 1);
    }
}
