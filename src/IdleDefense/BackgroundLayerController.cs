/*
 * Moves one background layer with the camera at its own parallax rate and repeats its children as
 * a row of four tiles. init stores the starting layer and camera positions and builds four
 * LayerTile groups from the children, and it must run before update. Each update moves the layer,
 * lays out the tiles starting from the one the camera has reached, and hides sprites outside the
 * camera's horizontal span.
 */
using System.Collections.Generic;
using UnityEngine;


namespace IdleDefense
{
	public class BackgroundLayerController : MonoBehaviour {

		public float velocityX;
		public float velocityY;

		[SerializeField]
		public float tileWidth = 19.2f;

		public LAYER layer;
		private List<LayerTile> mObjectList;

		private Vector3 mOriginPosition;
		private Vector3 mInitCameraCenter;
		private float mCameraDeviation;

		private void setPosition(int pTileIndex, float pStartX, int pStep, int pZindex)
		{
			mObjectList[pTileIndex].setPosition(pStartX, pStep, tileWidth, pZindex);
		}

		public void init(Camera pFollowCamera)
		{
			Vector3 lCameraCenter = pFollowCamera.transform.position;
			// This is half the gap between 19.2 and the camera width. update only tests it for
			// zero, and a nonzero value starts the tile row one tile back.
			mCameraDeviation = (19.2f - ralderix.UIHelper.getCameraSize(pFollowCamera).x) * 0.5f;

			mOriginPosition = transform.position;
			mInitCameraCenter = lCameraCenter;

			//collecting objs
			mObjectList = new List<LayerTile>();
			// The count is read before cloning. Clones parented here are added after the
			// originals, so GetChild(i) below this count keeps returning originals.
			int lChildCount = transform.childCount;

			for(int i = 0 ; i < 4; i++)
			{
				createTiles(lChildCount, i);

			}

		}

		private void createTiles(int pCount, int pStep)
		{
			LayerTile lTile = new LayerTile();
			for(int i = 0 ; i < pCount; i++)
			{
				Transform lObjectTransform;
				var lObject = transform.GetChild(i);
				if (pStep > 0)
				{
					var lTileTransform = Instantiate(lObject.gameObject, transform).transform;
					Vector3 lPosition = lObject.localPosition;
					lTileTransform.localPosition = lPosition;
					lObjectTransform = lTileTransform;
				} else
				{
					lObjectTransform = lObject;
				}
				lTile.collect(lObjectTransform.GetComponent<SpriteRenderer>());
			}

			mObjectList.Add(lTile);
		}

		public enum LAYER
		{
			NORMAL,
			FORE_GROUND
		}

		public void update(Vector2 pCameraCenter, float pMinCamX, float pMaxCamX)
		{
			float lCameraX = pCameraCenter.x;
			float lCameraY = pCameraCenter.y;

			// velocityX 0 keeps the layer fixed on screen, and 1 keeps it fixed in the world.
			// Example: with the camera 10 right of start and velocityX 0.5, the layer moves 5
			// right.
			float lX = mOriginPosition.x + (lCameraX - mInitCameraCenter.x) * (1 - velocityX);

			transform.position = new Vector3(lX, mOriginPosition.y - (lCameraY - mInitCameraCenter.y) * (1 - velocityY), mOriginPosition.z);

			//check culling
			int lCount = mObjectList.Count;
			// This is the number of whole tiles the camera has gained on the layer. Example:
			// origin x 0, tileWidth 19.2, velocityX 0.5 and camera 50 right give lX 25, and |50 -
			// 25| / 19.2 = 1.30, so lMoveIndex is 1 and the first tile is 1.
			int lMoveIndex = ralderix.MathUtils.floorToInt(ralderix.MathUtils.abs((lCameraX - mInitCameraCenter.x) - lX) / tileWidth);
			int lFirstTileIndex = lMoveIndex % lCount;

			int lSign = lCameraX >= mInitCameraCenter.x ? 1 : -1;
			float lDeviation = mCameraDeviation * lSign;
			if(velocityX == 0)
				lDeviation = -ralderix.MathUtils.abs(lDeviation);
			
			float lFirstTilePos =lMoveIndex * tileWidth * lSign + (lDeviation != 0 ? -tileWidth * lSign : 0);


			for (int i = 0; i < lCount; i++) {
				// Tile (first + i) % count sits at lFirstTilePos plus i·sign tiles. Continuing the
				// example with zero deviation, tiles 1, 2, 3, 0 land at local x 19.2, 38.4, 57.6
				// and 76.8.
				setPosition((lFirstTileIndex + i) % lCount, lFirstTilePos, i * lSign, i);
				mObjectList [i].cullingCheck (pMinCamX, pMaxCamX);
			}
		}

	}


	class LayerTile
	{
		private List<SpriteRenderer> objectList;
		//positions
		private List<Vector3> objectListPosition;
		public void collect (SpriteRenderer pTransform)
		{
			if(objectList == null)
			{
				objectList = new List<SpriteRenderer>();
				objectListPosition = new List<Vector3>();
			}

			objectList.Add(pTransform);
			objectListPosition.Add(pTransform.transform.localPosition);
		}

		public void setPosition (float pStartX, int pStep, float pTileWidth, int pZindex)
		{
			int lSize = objectList.Count;
			for(int i = 0; i < lSize; i++)
			{
				var lObject = objectList[i];

				lObject.transform.localPosition = new Vector3(pStartX + pStep * pTileWidth, 0,
					-pZindex * 0.001f) + objectListPosition[i];
			}
		}

		public void cullingCheck(float pMin, float pMax)
		{
			int lSize = objectList.Count;
			for (int i = 0; i < lSize; i++) {
				var lObject = objectList [i];

				Vector3 lPosition = lObject.transform.position;
				Vector3 lSpriteSize = ralderix.UIHelper.getSpriteSize(lObject.sprite);

				// lMinX holds the sprite's right edge and lMaxX its left edge, so the sprite stays
				// visible while any part of it overlaps pMin to pMax.
				float lMinX = lPosition.x + lSpriteSize.x * 0.5f;
				float lMaxX = lPosition.x - lSpriteSize.x * 0.5f;

				bool lIsVisible = !(lMinX <= pMin || lMaxX >= pMax);
				ralderix.UIHelper.setVisible(lObject, lIsVisible);
			}
		}
	}
}
