/*
 * Shows a star count as a row of star images under this object's transform. formatStar spreads the
 * count over five slots and keeps only the fullest ones, and each kept slot's value picks a sprite
 * from starSprites. The instance showStar reuses existing children, instantiates firstStar when it
 * runs out of them, and hides any leftovers. The static showStar builds the viewer from a prefab
 * on first use through its ref argument and rescales it on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

public class StarViewer : MonoBehaviour
{
    public Image firstStar;
    public List<Sprite> starSprites;

    /// <summary>
    /// Maps a slot value to a sprite index of value minus one. Value 1 uses index 0, values below 1
    /// clamp to 0, and values past the list clamp to the last sprite, so starSprites must not be
    /// empty.
    /// </summary>
    private Sprite getStarSprite(int pValue)
    {
        var index = pValue - 1;
        if (index < 0)
        {
            index = 0;
        }
        if(index >= starSprites.Count)
        {
            index = starSprites.Count - 1;
        }
        return starSprites[index];
    }

    private StarViewer showStar(int pStar)
    {
        var starFormatted = formatStar(pStar);

        var childCount = transform.childCount;
        var numberChildActive = 0;
        // formatStar keeps only leading non-zero slots, because the dealt counts never increase
        // along the array. So slot i always matches the number of children shown so far, and child
        // i is the right one to reuse.
        for (int i = 0; i < starFormatted.Length; i++)
        {
            var star = starFormatted[i];
            if (star > 0)
            {
                Transform starTransform = null;
                if (i < childCount)
                {
                    starTransform = transform.GetChild(i);
                }
                else
                {
                    starTransform = UIHelper.instantiate(firstStar, transform).transform;
                }
                var starHolder = starTransform.GetComponent<Image>();
                starHolder.sprite = getStarSprite(starFormatted[i]);
                UIHelper.setVisible(starTransform, true);
                numberChildActive++;
            }
        }
        // childCount was read before any instantiation, so only children that already existed past
        // the shown ones get hidden.
        if(childCount > numberChildActive)
        {
            for(int i = numberChildActive; i < childCount; i++)
            {
                UIHelper.setVisible(transform.GetChild(i), false);
            }
        }
        return this;
    }

    public static StarViewer showStar(ref StarViewer pInstance, int pStar, StarViewer pPrefab, Transform pParent, float pScale = 1.0f)
    {
        // Without a prefab nothing is created or updated, and the passed instance is returned
        // unchanged, possibly null.
        if (pPrefab)
        {
            if(pInstance == null)
            {
                pInstance = UIHelper.instantiate(pPrefab, pParent);
                // A freshly created viewer is anchored at its parent's origin. Later calls leave
                // its position alone and only reset the scale.
                pInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
            pInstance.transform.localScale = Vector3.one * pScale;
            return pInstance.showStar(pStar);
        }
        return pInstance;
    }

    /// <summary>
    /// Deals the stars one at a time round-robin into five slots, then zeroes every slot below the
    /// largest. Example: 7 deals [2,2,1,1,1] with max 2, giving [2,2,0,0,0]; 5 gives five 1s; 12
    /// gives [3,3,0,0,0]; 0 or a negative count gives all zeros.
    /// </summary>
    public static byte[] formatStar(int pStar)
    {
        int star = pStar;
        byte[] result = new byte[5] { 0, 0, 0, 0, 0 };
        int index = 0;
        int max = 0;
        while (star > 0)
        {
            star--;
            result[index]++;
            if (max < result[index])
            {
                max = result[index];
            }
            index++;
            if (index >= result.Length)
            {
                index = 0;
            }
        }
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i] < max)
            {
                result[i] = 0;
            }
        }
        return result;
    }
}
