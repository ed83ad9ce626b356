/*
 * Cuts a rectangular hole in a full-screen mask by resizing four panel images around the hole
 * image every LateUpdate. Other code can move or resize holeRt, and the panels follow it in the
 * same frame.
 */
using UnityEngine;
using UnityEngine.UI;
namespace IdleDefense
{
    public class FocusFX : MonoBehaviour
    {

        public Canvas canvas;
        public Image top, bot, left, right, hole;
        RectTransform mTopRt, mBotRt, mLeftRt, mRightRt;
        internal RectTransform holeRt;
        Vector2 mCanvasSize;
        /// <summary>
        /// The RectTransforms are cached once here. The canvas size is also read only here, so
        /// later changes to the canvas size are not reflected in the layout.
        /// </summary>
        void Start()
        {
            mTopRt = top.GetComponent<RectTransform>();
            mBotRt = bot.GetComponent<RectTransform>();
            mLeftRt = left.GetComponent<RectTransform>();
            mRightRt = right.GetComponent<RectTransform>();
            holeRt = hole.GetComponent<RectTransform>();
            RectTransform lCanvasRt = canvas.GetComponent<RectTransform>();
            mCanvasSize = lCanvasRt.sizeDelta;
        }
        void LateUpdate()
        {
            updateLayout();
        }
        /// <summary>
        /// Treats the hole's anchoredPosition as an offset from the canvas centre. Example: a
        /// 1000x2000 canvas with a 200x200 hole at (100,200) gives a left point of (500,1100), the
        /// gaps from the canvas left and bottom edges to the hole. It gives a right point of
        /// (-300,-700), the negated gaps from the hole to the right and top edges.
        /// </summary>
        void updateLayout()
        {
            Vector2 lHoleRtAP = holeRt.anchoredPosition;
            Vector2 lHoleRtS = holeRt.sizeDelta;
            Vector2 lHoleRtHSize = lHoleRtS * 0.5f;
            Vector2 lMiddleLeftPoint = new Vector2(mCanvasSize.x * 0.5f + (lHoleRtAP.x - lHoleRtHSize.x),
                mCanvasSize.y * 0.5f + (lHoleRtAP.y - lHoleRtHSize.y));
            Vector2 lMiddleRightPoint = new Vector2(-(mCanvasSize.x * 0.5f - (lHoleRtAP.x + lHoleRtHSize.x)),
                -(mCanvasSize.y * 0.5f - (lHoleRtAP.y + lHoleRtHSize.y)));
            mTopRt.offsetMin = new Vector2(0, lMiddleRightPoint.y);
            mTopRt.offsetMax = new Vector2(0, 0);
            mBotRt.offsetMin = new Vector2(0, 0);
            mBotRt.offsetMax = new Vector2(0, lMiddleLeftPoint.y);
            // The side panels span only the hole's height and are centred at half their own width.
            // The top and bottom panels use offsets instead, so they take the full width.
            mLeftRt.anchoredPosition = new Vector2(lMiddleLeftPoint.x * 0.5f, lHoleRtAP.y);
            mLeftRt.sizeDelta = new Vector2(lMiddleLeftPoint.x, lHoleRtS.y);
            mRightRt.anchoredPosition = new Vector2(lMiddleRightPoint.x * 0.5f, lHoleRtAP.y);
            mRightRt.sizeDelta = new Vector2(-lMiddleRightPoint.x, lHoleRtS.y);
        }
    }
}
