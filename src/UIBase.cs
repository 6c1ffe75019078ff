/*
 * Slides a panel's elements away and then hides the panel. Each set moves its elements by a
 * distance over a set time, staggered, and can fade their images. When the longest tween ends, the
 * panel is switched off and every element gets its position and colour back for the next showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIBase : MonoBehaviour
{
    public UiElementSet[] elementSets;

    public void TweenOutAllElements()
    {
        StartCoroutine(TweenOut());
    }

    IEnumerator TweenOut()
    {
        float end = 0;
        List<Action> putBack = new List<Action>();
        foreach (UiElementSet set in elementSets)
        {
            for (int i = 0; i < set.elements.Length; i++)
            {
                Transform e = set.elements[i];
                Vector3 pos = e.localPosition;
                // Element i starts at Delay + i * elementsDelay. With Delay 0.1, elementsDelay
                // 0.05 and time 0.3, element 2 starts at 0.2 and ends at 0.5, which is what end
                // tracks.
                float delay = set.Delay + i * set.elementsDelay;
                putBack.Add(() => e.localPosition = pos);
                e.DOLocalMoveY(pos.y + set.distance, set.time).SetDelay(delay);
                Image img = e.GetComponent<Image>();
                if (set.needFade && img)
                {
                    Color c = img.color;
                    putBack.Add(() => img.color = c);
                    img.DOFade(0, set.time).SetDelay(delay);
                }
                end = Math.Max(end, delay + set.time);
            }
        }
        yield return new WaitForSeconds(end);
        gameObject.SetActive(false);
        foreach (Action a in putBack)
            a();
    }
}
