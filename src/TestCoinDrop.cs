/*
 * On each left click, spawns a burst of ten gold coins at the mouse position, spreads their launch
 * directions around a circle so they fly outward, and gives each coin the inspector's physics
 * values before releasing it.
 */
using UnityEngine;
using IdleDefense;
using ralderix;

public class TestCoinDrop : MonoBehaviour
{
    public A11Gold goldPrefab;

    public float v0x;
    public float v0y;
    public float g;

    public float absorbX;
    public float absorbY;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    { 
        if (Input.GetMouseButtonDown(0))
        {
            int count = 10;
            // Ten coins give base directions 36 degrees apart.
            float angle = 360f / count;
            float startAngle = MathUtils.random(0, 360);
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            for (int i = 0; i < count; i++)
            {
                A11Gold gold = Instantiate(goldPrefab);
                gold.absorbX = absorbX;
                gold.absorbY = absorbY;
                gold.g = g;

                // For example, with startAngle 100 the third coin (i = 2) aims at 172 degrees plus
                // the jitter.
                float currentAngle = startAngle + i * angle + MathUtils.random(-10, 10);
                gold.startVx = v0x * MathUtils.sinDeg(currentAngle);
                gold.startVy = v0y + MathUtils.random(0f, 2.5f);
                // cos/2.5 stays within ±0.4, so the starting height lies between click y − 2.4 and
                // y − 1.6. The same value divided by 100 becomes z, so lower coins get a smaller
                // z.
                gold.mHeight = position.y - 2 + MathUtils.cosDeg(currentAngle) / 2.5f;
                gold.transform.position = new Vector3(position.x, position.y, gold.mHeight / 100);
                gold.release(0, false);
            }
        } 
    }
}
