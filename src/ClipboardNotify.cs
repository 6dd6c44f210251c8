/*
 * Plays a short copy-feedback effect in which the object grows and fades, then destroys itself
 * after lifeSpan seconds. isUI selects whether the UI Image or the SpriteRenderer is animated;
 * Start caches the matching component and FixedUpdate uses it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClipboardNotify : MonoBehaviour
{
    [SerializeField]
    Vector3 movement = new Vector3(0, 2, 0);
    [SerializeField]
    float lifeSpan = 1.5f;

    SpriteRenderer sprite;
    RectTransform rectTransform;
    Image image;
    [SerializeField]
    bool isUI;

    void Start()
    {
        if (isUI)
        {
            rectTransform = GetComponent<RectTransform>();
            image = GetComponent<Image>();
        }
        else
        {
            sprite = this.GetComponent<SpriteRenderer>();
        }
        StartCoroutine(selfDestroy());
    }


    void FixedUpdate()
    {
        if (isUI)
        {
            rectTransform.localScale *= (1 + (Time.deltaTime * .5f));
            // Alpha drops by 1/lifeSpan per second, so with lifeSpan 1.5 it falls about 0.67 per
            // second and nears zero as the timer destroys the object.
            image.color -= new Color(0, 0, 0, 1 / lifeSpan * Time.deltaTime);
        }
        else
        {
            this.transform.localScale *= 1 + (Time.deltaTime * .5f);

            sprite.color -= new Color(0, 0, 0, 1/lifeSpan * Time.deltaTime);
        }
       
    }

    IEnumerator selfDestroy()
    {
        yield return new WaitForSeconds(lifeSpan);
        Destroy(this.gameObject);
    }







}
