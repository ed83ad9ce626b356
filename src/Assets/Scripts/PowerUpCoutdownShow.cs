/*
 * Shows a power-up icon with the time left on its timer, refreshed every 0.75 seconds by a
 * coroutine started each time the object is enabled. It hides the object once the timer stops
 * running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;

/*
   PowerUpType
   SPEED_UP = 0;
   AUTO_SKILL = 1;
   BOOST_DAMAGE = 2;

*/
public class PowerUpCoutdownShow : MonoBehaviour
{
    [SerializeField]
    private Image mImgPowerupIcon;
    [SerializeField]
    private Text mTxtCoutdown;

    private TimerTask mTimerTask;

    private WaitForSeconds mCoutdownDelay = new WaitForSeconds(.75f);
    internal void setup(TimerTask pTimerTask, Sprite pIcon)
    {
        mTimerTask = pTimerTask;
        mImgPowerupIcon.sprite = pIcon;
    }

    private void OnEnable()
    {
        // Cleared so no old countdown is shown while no timer has been set.
        mTxtCoutdown.text = string.Empty;
        StartCoroutine(iEUpdate());
    }

    private IEnumerator iEUpdate()
    {
        while (true)
        {
            // Until setup supplies a timer, the loop just waits and checks again.
            if (mTimerTask == null)
            {
                yield return mCoutdownDelay;
                continue;
            }
            if (mTimerTask.isRunning())
            {
                long seconds = mTimerTask.getRemainSeconds();
                mTxtCoutdown.text = ralderix.Utils.FormatTimeHHMMss(seconds);
            }
            else
            {
                // Deactivating the object also stops this coroutine; the next enable starts a new
                // one.
                gameObject.SetActive(false);
            }
            yield return mCoutdownDelay;
        }
    }


}
