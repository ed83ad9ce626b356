/*
 * Drives a test scene that exercises the timer task, the time manager, a Spine animation,
 * LeanTween motion, a star viewer and the cost of iterating a large list. Start creates the RGame
 * singleton, which both the timer task and Update's time readout rely on, and fills a list with
 * 100000 empty objects. Update shows the countdown and walks the whole list each frame, displaying
 * how many entries remain. Each button press extends or starts the countdown and launches another
 * rock-motion chain and another coroutine that drains the list.
 */
using UnityEngine;
using System.Collections;
using ralderix;
using System;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections.Generic;

namespace IdleDefense
{
	public class TestTimerTask : MonoBehaviour {
		public Text bootTimeText;

		public Text countDownText;

		public Button startButton;

        public SkeletonAnimation skeletonAnimation;

        public Transform rock;

        public StarViewer starView;

		TimerTask mTimerTask;

        List<TestObject> mNumbers;

        int mStar = 0;

		// Use this for initialization
		void Start () {
			RGame.newInstance();

			startButton.onClick.AddListener(startCoolDown);

			// Created with 0 and left idle until the first button press starts it.
			mTimerTask = new TimerTask(0, RGame.getInstance().getTimerTaskManager());
			mTimerTask.setTaskFinishListener((task, remainSeconds)=> {
				countDownText.text = "done";
			});

			int a = 11;
			int b = 22;
			int c = 33;

            // Each format string picks one argument by index, so these log "bla 11", "bla 22" and
            // "bla 33"; the unused arguments are ignored.
            Debug.Log(string.Format("bla {0}", a, b, c));
            Debug.Log(string.Format("bla {1}", a, b, c));
            Debug.Log(string.Format("bla {2}", a, b, c));

            // for Test MemoryLeak
            mNumbers = new List<TestObject>();
            for (int i = 0; i < 100000; i++)
            {
                mNumbers.Add(new TestObject());
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (mTimerTask != null && mTimerTask.isRunning()) {
                countDownText.text = string.Format("time: {0}", mTimerTask.getRemainSeconds());
            }

            int count = 0;
            // count ends equal to the list's current size, which falls as removeNumber drains it.
            for(int i = mNumbers.Count - 1; i >= 0; i--)
            {
                mNumbers[i].doSomething();
                count++;
            }

            TimeManager timeManager = RGame.getInstance().getTimeManager();
            bootTimeText.text = "bootTime " + RNative.getMillisSinceBoot()
                                + "\nbootTime " + timeManager.getMillisSinceBoot()
                                + "\nserver " + timeManager.getCurrentServerSeconds()
                                + "\ndt " + timeManager.getNow()
                                + "\ncount " + count;

        }

		void startCoolDown() {
			// A running countdown gains 5 seconds; an idle one restarts at 10.
			if (mTimerTask.isRunning()) {
				mTimerTask.addTimeSeconds(5);
			} else {
				mTimerTask.start(10);
			}

            // Sets a looping animation on track 0, replacing whatever track 0 was playing.
            skeletonAnimation.AnimationState.SetAnimation(0, "attackRange", true);

            moveRock();

            StartCoroutine(removeNumber());

            StarViewer.showStar(ref starView, mStar, starView, null, 1);
            mStar++;

            // Trace: after 30 is shown, mStar becomes 31 and resets to 1, so the shown values run
            // 0 to 30 and then 1 to 30 repeatedly, with 0 appearing only on the first press.
            if(mStar > 30)
            {
                mStar = 1;
            }
		}

        /// <summary>
        /// Each leg takes 0.1 s: the rock jumps to (-7,0), moves up to (-7,4), then right to
        /// (-2,4), turns its trail off and starts again. The loop never ends, and each press starts
        /// another chain on the same rock.
        /// </summary>
        void moveRock()
        {
            rock.transform.position = new Vector3(-7, 0);
            rock.GetComponent<TrailRenderer>().enabled = true;
            LeanTween.move(rock.gameObject, new Vector3(-7, 4), 0.1f).setOnComplete(() =>
            {
                LeanTween.move(rock.gameObject, new Vector3(-2, 4), 0.1f).setOnComplete(() =>
                {
                    rock.GetComponent<TrailRenderer>().enabled = false;
                    moveRock();
                });
            });
        }

        /// <summary>
        /// Removes one random entry every 0.05 s until the list is empty; a single coroutine needs
        /// about 5000 seconds for 100000 entries, and each press adds another coroutine, raising
        /// the rate.
        /// </summary>
        IEnumerator removeNumber()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                if (mNumbers.Count <= 0)
                {
                    break;
                }
                mNumbers.RemoveAt(UnityEngine.Random.Range(0, mNumbers.Count));
            }
        }
	}

    class TestObject
    {
        public TestObject()
        {
        }

        public void doSomething()
        {
            

        }
    }
}
