/*
 * Keeps reusable instances of the game's characters, floating texts and effects so that battles
 * take objects from pools instead of creating them each time. PrefabCollection is an asset holding
 * the prefabs, and PoolsManager.createPools builds one pool per prefab from it; that call must
 * come before any obtain or free method. Pools for enemies and troops report every obtain and free
 * into two alive lists, which onManagedUpdate trims of dead characters each frame while it picks
 * the farthest ally and sorts enemies by height. freeAll stops pending delayed frees and returns
 * every pooled object to its pool between battles.
 */
namespace IdleDefense {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;

    using ralderix;

    /// <summary>
    /// Asset listing every prefab the pools are built from; each getter indexes its list directly,
    /// so an index past the end throws ArgumentOutOfRangeException.
    /// </summary>
    [CreateAssetMenu(menuName = "Idle Defense/Create Prefabs Collection")]
    public class PrefabCollection : ScriptableObject {

        public List<GameCharacterInfo> enemies;
        public List<GameCharacterInfo> allies;
        public List<Transform> alliesAvatarUI;
        public List<Transform> oneTimeFx;
        public List<Text> effectTexts;
        public List<ParticleSystem> buffFxPs;
        public List<Transform> commonFx;
        public GameCharacterInfo dummyPig;
        public Transform upradeAlliesEffect;
        public A11Gold bountyGold;
        public A11Gold a11PickUpGold;
        public Transform fxSpeedUp;
        public SkeletonAnimation fxBossComing;
        public TowerController towerPrefab;
        public List<BackgroundController> backgrounds;
        public List<BackgroundController> bossbackgrounds;
        public List<GameCharacterInfo> eBoss;
        public GameCharacterInfo getEnemyPrefab (int pId) {
            return enemies[pId];
        }

        public GameCharacterInfo getAlliesPrefab (int pId)
        {
            return allies[pId];
        }

        public Transform getAlliesAvatarUIPrefab(int pId)
        {
            return alliesAvatarUI[pId];
        }

        public int getTotalAlliesAvatarUIPrefab()
        {
            return alliesAvatarUI.Count;
        }

        public GameCharacterInfo getDummyPigPrefab() {
            return dummyPig;
        }

        public Text getEffectTextPrefab (int pIndex) {
            return effectTexts[pIndex];
        }

        public int getTotalAlliesPrefab () {
            return allies.Count;
        }

        public int getTotalEnemyPrefab () {
            return enemies.Count;
        }

        public int getTotalEffectTextPrefab () {
            return effectTexts.Count;
        }
    }

    /// <summary>
    /// Owns every pool and the alive-character lists; createPools must run once before any other
    /// public method, since the pool fields start out null.
    /// </summary>
    public class PoolsManager : MonoBehaviour {

        public Transform battleView;
        public Transform effectView;
        public Transform fxLayer;
        public PrefabCollection prefabCollection;

        /// <summary>
        /// Keyed by the prefab's transform, so a prefab gets at most one pool here no matter how
        /// often createTransformPool is called with it.
        /// </summary>
        private Dictionary<Transform, Pool<Transform>> mTransformPoolList;
        private List<Pool<ProjectileBulletController>> mProjectileBulletControllerPoolList;
        private List<Pool<GameCharacterController>> mEnemyPools;
        private List<Pool<GameCharacterController>> mEnemyBossPools;
        private List<Pool<GameCharacterController>> mTroopPools;
        private List<Pool<GameCharacterController>> mOtherCharacterPools;
        private Pool<GameCharacterInfo> mDummyPigPools;
        private List<Pool<Text>> mEffectTextPools;
        private Pool<Transform> mUpgradeEffectPool;

        /// <summary>
        /// Filled by the obtain listeners of the enemy pools and emptied by their free listeners
        /// and by onManagedUpdate; other classes read it through getAliveEnemies.
        /// </summary>
        private List<GameCharacterController> mAliveEnemies;
        private List<GameCharacterController> mAliveTroops;

        private GameManager mGameManager;

        /// <summary>
        /// Recomputed from scratch in each onManagedUpdate, so it can be null when no living
        /// non-rabbit troop exists.
        /// </summary>
        private GameCharacterController mFarestAllies;

        /// <summary>
        /// These three caches are keyed by prefab name instead of by reference, so two prefabs
        /// sharing a name share one list.
        /// </summary>
        private Dictionary<string, List<ParticleSpineFX>> mFXPool = new Dictionary<string, List<ParticleSpineFX>>();
        private Dictionary<string, List<OneTimeFxController>> onTimeFXPools = new Dictionary<string, List<OneTimeFxController>>();
        private Dictionary<string, List<A11Gold>> goldDropPool = new Dictionary<string, List<A11Gold>>();

        private Transform mSpeedUpFx;
        private SkeletonAnimation mFxBossComing;

        public List<GameCharacterController> getAliveEnemies () {
            return mAliveEnemies;
        }

        public List<GameCharacterController> getAliveTroops()
        {
            return mAliveTroops;
        }

        private int getTotalEnemiesAlives () {
            return mAliveEnemies.Count;
        }

        private int getTotalTroopsAlives () {
            return mAliveTroops.Count;
        }

        public GameCharacterInfo getDummyPigPrefab () {
            return prefabCollection.dummyPig;
        }

        public GameCharacterController getFarestAllies () {
            return mFarestAllies;
        }

        public Transform getBurnFx () {
            return prefabCollection.commonFx [0];
        }

        public Transform getPoisonFx () {
            return prefabCollection.commonFx [1];
        }

        public Transform getStunFx () {
            return prefabCollection.commonFx[2];
        }

        public Transform getHealingFxPrefab() {
            return prefabCollection.buffFxPs[0].transform;
        }

        public Transform getAtkFxPrefab()
        {
            return prefabCollection.buffFxPs[2].transform;
        }

        /// <summary>
        /// Setting the global time scale to zero pauses physics, animations and any WaitForSeconds
        /// delay that still runs elsewhere once this component is disabled.
        /// </summary>
        private void OnDisable () {
            Time.timeScale = 0;
        }

        /// <summary>
        /// The manager is stored first because the upgrade-effect pool below reads its scene, and
        /// the alive lists exist before any pool so that obtain listeners have somewhere to add.
        /// </summary>
        public void createPools (GameManager pGameMaanger) {
            mGameManager = pGameMaanger;

            mTransformPoolList = new Dictionary<Transform, Pool<Transform>>();
            mProjectileBulletControllerPoolList = new List<Pool<ProjectileBulletController>>();
            mAliveEnemies = new List<GameCharacterController>();
            mAliveTroops = new List<GameCharacterController>();

            // ENEMIES
            mEnemyPools = new List<Pool<GameCharacterController>>();
            // Pool order follows prefab order, so the id passed to obtainEnemy is the prefab's
            // index in the enemies list; the boss and troop loops below use the same rule.
            for (int i = 0; i < prefabCollection.getTotalEnemyPrefab(); i++) {
                createCharacterPool<EnemyController>(prefabCollection.getEnemyPrefab(i), GameCharacterType.ENEMY, addEnemyToList, removeEnemyFromList, mEnemyPools);
            }

            mEnemyBossPools = new List<Pool<GameCharacterController>>();
            for (int i = 0; i < prefabCollection.eBoss.Count; i++)
            {
                createCharacterPool<EnemyController>(prefabCollection.eBoss[i], GameCharacterType.ENEMY, addEnemyToList, removeEnemyFromList, mEnemyBossPools);
            }

            // TROOPS

            mTroopPools = new List<Pool<GameCharacterController>>();
            for (int i = 0; i < prefabCollection.getTotalAlliesPrefab(); i++) {
                createCharacterPool<TroopController>(prefabCollection.getAlliesPrefab(i), GameCharacterType.ALLIES, addAlliesToList, removeAlliesFromList, mTroopPools);
            }

            mOtherCharacterPools = new List<Pool<GameCharacterController>>();
            // The text pools only toggle visibility on obtain and free; position, content and
            // animation are set per use in obtainEffectText.
            Action<Pool<Text>, Text> onActiveEffectText = (Pool<Text> pPool, Text effectText) => {
                effectText.gameObject.SetActive(true);
            };
            Action<Pool<Text>, Text> onUnActiveEffectText = (Pool<Text> pPool, Text effectText) => {
                effectText.gameObject.SetActive(false);
            };

            mEffectTextPools = new List<Pool<Text>>();
            for (int i = 0; i < prefabCollection.getTotalEffectTextPrefab(); i++) {
                var itemPrefab = prefabCollection.getEffectTextPrefab(i);
                var pool = Pool<Text>.create(pPool => UIHelper.instantiate(itemPrefab, formatName(itemPrefab, pPool), fxLayer));
                pool.setOnObtainListener(onActiveEffectText).setOnFreeListener(onUnActiveEffectText);
                mEffectTextPools.Add(pool);
            }
            Action<Pool<GameCharacterInfo>, GameCharacterInfo> onActiveGameCharacterInfo = (pPool, item) => {
                item.gameObject.SetActive(true);
            };
            Action<Pool<GameCharacterInfo>, GameCharacterInfo> onUnActiveGameCharacterInfo = (pPool, item) => {
                item.gameObject.SetActive(false);
            };
            // The dummy pig view has no parent and no controller, unlike the character pools,
            // which wrap the view in a controller object.
            mDummyPigPools = Pool<GameCharacterInfo>.create (pPool => createCharacterView (getDummyPigPrefab(), null));
            mDummyPigPools.setOnObtainListener (onActiveGameCharacterInfo).setOnFreeListener (onUnActiveGameCharacterInfo);
            // Built before the loops below so this pool keeps its own parent; if the same prefab
            // also appears in oneTimeFx or commonFx, the existing pool is reused and its parent
            // stays the hub effect.
            mUpgradeEffectPool = createTransformPool(prefabCollection.upradeAlliesEffect, mGameManager.getGameScene().upgradeButtonHubEffect);
            foreach (Transform itemPrefab in prefabCollection.oneTimeFx)
                createTransformPool(itemPrefab, battleView);
            foreach (Transform fx in prefabCollection.commonFx)
                createTransformPool(fx, battleView);
            createTransformPool(prefabCollection.bountyGold, battleView);
            createTransformPool(prefabCollection.a11PickUpGold, battleView);

            //speedUp fx
            mSpeedUpFx = UIHelper.instantiate(prefabCollection.fxSpeedUp, battleView);
            // The speed-up overlay draws at sorting order 10000, one above the boss warning at
            // 9999, so it is on top wherever the two overlap.
            mSpeedUpFx.GetComponent<Renderer>().sortingOrder = 10000;
            UIHelper.setVisible(mSpeedUpFx, false);

            //bossComing fx
            mFxBossComing = UIHelper.instantiate(prefabCollection.fxBossComing, battleView);
            mFxBossComing.GetComponent<Renderer>().sortingOrder = 9999;
            UIHelper.setVisible(mFxBossComing, false);
        }

        /// <summary>
        /// Both loops run from the end so that removing a dead character in place does not skip the
        /// next element.
        /// </summary>
        public void onManagedUpdate (float pSecondsElapsed) {
            mFarestAllies = null;
            for (int i = mAliveTroops.Count - 1; i >= 0; i--) {
                var allies = mAliveTroops[i];
                if (allies.getCharacterState().isDead()) {
                    removeAlliesFromList(allies);
                } else {
                    // An ally is only taken when its x is strictly greater than the current
                    // pick's; for example, with troops at x 3, 5 and 5, the first 5 reached from
                    // the end is kept.
                    if (mFarestAllies != null && mFarestAllies.transform.position.x >= allies.transform.position.x)
                        continue;

                    // Rabbits are never chosen, even when farther ahead, so a rabbit at x 7 leaves
                    // a troop at x 5 as the farthest ally.
                    if (!(allies is A1Rabbit)) {
                        mFarestAllies = allies;
                    }
                }
            }
            for (int i = mAliveEnemies.Count - 1; i >= 0; i--) {
                var allies = mAliveEnemies[i];
                if (allies.getCharacterState().isDead()) {
                    removeEnemyFromList(allies);
                }
            }
            // Ascending y order, so the lowest enemy on screen comes first in getAliveEnemies.
            mAliveEnemies.Sort(sortEnemy);
        }

        int sortEnemy (GameCharacterController pE1, GameCharacterController pE2) {
            var e1Pos = pE1.transform.position;
            return e1Pos.y.CompareTo(pE2.transform.position.y);
        }

        private void addAlliesToList (GameCharacterController pAllies) {
            mAliveTroops.Add(pAllies);
        }

        /// <summary>
        /// Removal is reported to the game manager only when the character was really in the list,
        /// so the frame update and the pool's free listener can both call this without a double
        /// notification.
        /// </summary>
        private void removeAlliesFromList (GameCharacterController pAllies) {
            if(mAliveTroops.Remove (pAllies)) {
                mGameManager.onAlliesRemovedFromList(pAllies);
            }
        }

        private void addEnemyToList (GameCharacterController pEnemy) {
            mAliveEnemies.Add(pEnemy);
        }

        /// <summary>
        /// Same single-notification rule as for allies, shared by the frame update and the enemy
        /// pool's free listener.
        /// </summary>
        private void removeEnemyFromList (GameCharacterController pEnemy) {
            if (mAliveEnemies.Remove(pEnemy)) {
                mGameManager.onEnemyRemovedFromList(pEnemy);
            }
        }

        public GameCharacterController obtainAllies (int pId) {
            return mTroopPools[pId].obtain();
        }

        public GameCharacterController obtainEnemy (int pId) {
            return mEnemyPools[pId].obtain();
        }

        public GameCharacterController obtainBossEnemy (int pId) {
            return mEnemyBossPools[pId].obtain();
        }

        /// <summary>
        /// Clearing the alive list after freeing leaves it empty even if a pool's freeAll does not
        /// pass every character through the free listener.
        /// </summary>
        public void freeAllAllies () {
            for (int i = 0; i < mTroopPools.Count; i++) {
                mTroopPools[i].freeAll();
            }
            mAliveTroops.Clear();
        }

        public void freeAllEnemies () {
            for (int i = 0; i < mEnemyPools.Count; i++) {
                mEnemyPools[i].freeAll();
            }
            for (int i = 0; i < mEnemyBossPools.Count; i++)
            {
                mEnemyBossPools[i].freeAll();
            }
            mAliveEnemies.Clear();
        }

        /// <summary>
        /// Stopping coroutines first cancels delayed frees and delayed deactivations still waiting,
        /// so none of them acts on an object after this reset.
        /// </summary>
        public void freeAll () {
            StopAllCoroutines();
            foreach (KeyValuePair<Transform, Pool<Transform>> item in mTransformPoolList) {
                item.Value.freeAll();
            }
            foreach (Pool<ProjectileBulletController> item in mProjectileBulletControllerPoolList) {
                item.freeAll();
            }
            freeAllAllies();
            freeAllEnemies();
            for (int i = 0; i < mOtherCharacterPools.Count; i++) {
                mOtherCharacterPools[i].freeAll();
            }
            for (int i = 0; i < mEffectTextPools.Count; i++) {
                mEffectTextPools[i].freeAll();
            }
            mDummyPigPools.freeAll();
        }

        public Pool<ProjectileBulletController> createProjectileBulletPool (ProjectileBulletController pPrefab, Transform pParent) {
            var result = ProjectileBulletController.createPool(pPrefab, pParent);
            mProjectileBulletControllerPoolList.Add(result);
            return result;
        }

        /// <summary>
        /// Returns the pool already registered for this prefab if there is one, in which case
        /// pParent is ignored; otherwise a new pool is made under pParent and registered.
        /// </summary>
        public Pool<Transform> createTransformPool<T> (T pPrefab, Transform pParent) where T : Component {
            Pool<Transform> pool = null;
            mTransformPoolList.TryGetValue(pPrefab.transform, out pool);
            if (pool == null) {
                pool = createTransformPoolHelper(pPrefab, pParent);
                mTransformPoolList.Add(pPrefab.transform, pool);
            }
            return pool;
        }

        public Text obtainDmgText(string pContent, Vector3 pPosition) {
            return obtainEffectText(0, pContent, pPosition);
        }

        public Text obtainCritText(string pContent, Vector3 pPosition)
        {
            return obtainEffectText(1, pContent, pPosition);
        }

        public Text obtainGoldText (string pContent, Vector3 pPosition) {
            return obtainEffectText(2, pContent, pPosition, 120);
        }

        public Text obtainHealText(string pContent, Vector3 pPosition) {
            return obtainEffectText(3, pContent, pPosition);
        }

        public Text obtainMissText (string pContent, Vector3 pPosition) {
            return obtainEffectText(4, pContent, pPosition);
        }

        /// <summary>
        /// Gets a text from the pool at pPoolIndex, places it over a world position with a random
        /// horizontal jitter of up to half a unit, and floats it upward by pAdd plus or minus 20
        /// over 0.3 to 0.7 seconds before returning it to the same pool.
        /// </summary>
        private Text obtainEffectText (int pPoolIndex, string pContent, Vector3 pPosition, float pAdd = 50) {
            Text textEffect = mEffectTextPools[pPoolIndex].obtain();
            textEffect.text = pContent;
            Vector3 screenPos = Camera.main.WorldToScreenPoint (pPosition + new Vector3 (MathUtils.random (-0.5f, 0.5f), 0, 0));
            float Canvas_width = 1920f;
            float Canvas_height = 1440f;
            // Screen coordinates become fractions of the screen and then offsets from the centre
            // of a 1920 by 1440 canvas; on a 1280 by 960 screen, a point at (1280, 960) gives
            // fractions (1, 1) and a local position of (960, 720), and the screen centre gives (0,
            // 0).
            float mLocalPoint_x = (screenPos.x / Screen.width);
            float mLocalPoint_y = (screenPos.y / Screen.height);
            Vector3 localPos = new Vector3 (Canvas_width * mLocalPoint_x - Canvas_width / 2, mLocalPoint_y * Canvas_height- Canvas_height/2);
            textEffect.transform.localPosition = localPos;
            textEffect.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
            var textColor = textEffect.color;
            // Alpha is reset to 1 because the same text object is reused and its colour is
            // otherwise kept from its last use.
            textEffect.color = new Color (textColor.r, textColor.g, textColor.b, 1);
            LeanTween.moveLocalY (textEffect.gameObject, localPos.y + pAdd + MathUtils.random (-20, 20), MathUtils.random (0.3f, 0.7f))
                .setEase (LeanTweenType.easeOutSine).setOnComplete (() => {
                    mEffectTextPools[pPoolIndex].free(textEffect);
                });
            return textEffect;
        }

        [System.Obsolete ("This method overuses GetComponent, we should not use it")]
        public T obtainTransform<T> (T pPrefab) where T : Component {
            Pool<Transform> pool = null;
            mTransformPoolList.TryGetValue(pPrefab.transform, out pool);
            if (pool != null) {
                return pool.obtain().GetComponent<T>();
            }
            return null;
        }

        /// <summary>
        /// Searches every transform pool for one whose alive set holds the object and frees it
        /// there, at once or after pDelay seconds; an object found in no pool is only deactivated,
        /// again at once or after the delay.
        /// </summary>
        public void freeTransform<T> (T pTransform, float pDelay) where T : Component {
            bool hasFound = false;
            foreach (KeyValuePair<Transform, Pool<Transform>> item in mTransformPoolList) {
                if (item.Value.getAlives().Contains(pTransform.transform)) {
                    hasFound = true;
                    if (pDelay <= 0) {
                        item.Value.free(pTransform.transform);
                    } else {
                        StartCoroutine(freeTransformHelper<Transform>(pTransform.transform, pDelay, item.Value));
                    }
                    break;
                }
            }
            if (!hasFound) {
                if (pDelay > 0) {
                    StartCoroutine(iEDeactiveObject(pTransform.gameObject, pDelay));
                } else {
                    pTransform.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Delayed free for pooled objects; it is dropped without freeing if freeAll stops
        /// coroutines first.
        /// </summary>
        private IEnumerator freeTransformHelper<T> (T pTransform, float pDelay, Pool<T> pPool) where T : Component {
            yield return new WaitForSeconds (pDelay);
            pPool.free(pTransform);
        }

        public GameCharacterInfo spawnDummyPig () {
            return mDummyPigPools.obtain();
        }

        public Transform spawnUpgradeEffect () {
            return mUpgradeEffectPool.obtain();
        }

        public void freeDummyPig (GameCharacterInfo pCharacter) {
            mDummyPigPools.free(pCharacter);
        }

        /// <summary>
        /// Builds names like "Orc_3" from the prefab name and the pool's alive count plus cached
        /// count, so instances of one prefab can be told apart in the hierarchy.
        /// </summary>
        public static string formatName<T> (Component pPrefab, Pool<T> pPool) where T : Component {
            return string.Format("{0}_{1}", pPrefab.name, pPool.getAlives().Count + pPool.getCacheTotal());
        }

        /// <summary>
        /// The controller sits on a new empty object under battleView, and the visual prefab is
        /// instantiated as its child and handed to onCreate together with the game manager.
        /// </summary>
        private T createCharacter<T> (GameCharacterInfo pPrefab, Pool<GameCharacterController> pPool, GameCharacterType pCharacterType) where T : GameCharacterController {
            var character = UIHelper.createGameObject(formatName(pPrefab, pPool), battleView).AddComponent<T>();
            character.onCreate(mGameManager, createCharacterView(pPrefab, character.transform)).setCharacterType(pCharacterType);
            return character;
        }

        /// <summary>
        /// Obtain runs the given list callback before the character's onItemObtain, and free runs
        /// the callback before onItemFree; either callback may be null. Pools made with no list go
        /// into mOtherCharacterPools so that freeAll still frees them.
        /// </summary>
        public Pool<GameCharacterController> createCharacterPool<T> (GameCharacterInfo pPrefab, GameCharacterType pCharacterType, 
        Action<GameCharacterController> pObtainAction, 
        Action<GameCharacterController> pFreeAction, 
        List<Pool<GameCharacterController>> pPoolList = null) where T : GameCharacterController 
        {
            Action<Pool<GameCharacterController>, GameCharacterController> onActiveCharacter = (pPool, pCharacter) => {
                if (pObtainAction != null)
                    pObtainAction(pCharacter);
                pCharacter.onItemObtain();
            };
            Action<Pool<GameCharacterController>, GameCharacterController> onUnActiveCharacter = (pPool, pCharacter) => {
                if (pFreeAction != null)
                    pFreeAction(pCharacter);
                pCharacter.onItemFree();
            };
            var aPool = Pool<GameCharacterController>.create(pPool => createCharacter<T>(pPrefab, pPool, pCharacterType).setPool(pPool));
            aPool.setOnObtainListener(onActiveCharacter).setOnFreeListener(onUnActiveCharacter);
            if (pPoolList == null)
                pPoolList = mOtherCharacterPools;
            pPoolList.Add(aPool);
            return aPool;
        }

        /// <summary>
        /// Unlike pooled items, the view keeps the plain prefab name with no count suffix.
        /// </summary>
        public static GameCharacterInfo createCharacterView (GameCharacterInfo pPrefab, Transform pParent) {
            return UIHelper.instantiate(pPrefab, pPrefab.name, pParent);
        }

        /// <summary>
        /// On the first request for a prefab name, one inactive instance is made under pParent, or
        /// under this manager when pParent is null; later requests reuse that list, and pParent
        /// then matters only when a new copy must be added.
        /// </summary>
        public ParticleSpineFX obtainFX (Transform pPrefab, Transform pParent) {
            string name = pPrefab.name;
            List<ParticleSpineFX> fxPool = null;
            if (mFXPool.ContainsKey(name)) {
                fxPool = mFXPool[name];
            } else {
                if (pParent == null) {
                    pParent = transform;
                }
                mFXPool.Add(name, new List<ParticleSpineFX>());
                var go = Instantiate(pPrefab.gameObject, pParent);
                go.SetActive(false);
                mFXPool[name].Add(new ParticleSpineFX(go));
                fxPool = mFXPool[name];
            }
            // Returns the first entry not enabled; when every entry is in use, the first entry's
            // container is cloned, reset to zero local position and unit scale under pParent, and
            // appended.
            int size = fxPool.Count;
            for (int i = 0; i < size; ++i) {
                var fx = fxPool[i];
                if (!fx.enabled) {
                    return fx;
                }
            }
            var container = Instantiate(fxPool[0].container);
            container.transform.SetParent(pParent);
            container.transform.localPosition = Vector3.zero;
            container.transform.localScale = Vector3.one;
            var result = new ParticleSpineFX(container);
            mFXPool[name].Add(result);
            return result;
        }

        private IEnumerator iEDeactiveObject (GameObject obj, float duration) {
            yield return new WaitForSeconds (duration);
            obj.SetActive (false);
        }

        /// <summary>
        /// Shared by createTransformPool; obtained items are shown and freed items hidden, and new
        /// ones are named with formatName under pParent.
        /// </summary>
        public static Pool<Transform> createTransformPoolHelper<T> (T pPrefab, Transform pParent) where T : Component {
            Action<Pool<Transform>, Transform> onActiveBullet = (pPool, pBullet) => {
                pBullet.gameObject.SetActive(true);
            };
            Action<Pool<Transform>, Transform> onUnActiveBullet = (pPool, pBullet) => {
                pBullet.gameObject.SetActive(false);
            };
            var result = Pool<Transform>.create(pPool => UIHelper.instantiate(pPrefab.transform, formatName(pPrefab, pPool), pParent));
            result.setOnObtainListener(onActiveBullet).setOnFreeListener(onUnActiveBullet);
            return result;
        }

        /// <summary>
        /// The first request for a name creates one inactive instance under this manager and makes
        /// sure it has a OneTimeFxController; the list's obtain call then receives the manager's
        /// transform and the name before the effect is initialised and shown.
        /// </summary>
        public OneTimeFxController obtainHitFx (Transform pPrefab) {
            string name = pPrefab.name;
            List<OneTimeFxController> fxPool = null;
            if (onTimeFXPools.ContainsKey(name)) {
                fxPool = onTimeFXPools[name];
            }
            else {
                onTimeFXPools.Add(name, new List<OneTimeFxController>());
                var go = Instantiate(pPrefab.gameObject, transform);
                go.SetActive(false);
                go.name = name;
                var controller = go.GetComponent<OneTimeFxController>();
                if (controller == null) controller = go.AddComponent<OneTimeFxController>();
                onTimeFXPools[name].Add(controller);
                fxPool = onTimeFXPools[name];
            }
            var fx = fxPool.obtain(transform, name);
            fx.init();
            fx.SetActive(true);
            return fx;
        }

        public void obtainGoldForA11(int pQuantity, Vector3 pPosition, float pRoadPositionY) {
            obtainDropingGold(prefabCollection.bountyGold, pQuantity, pPosition, pRoadPositionY, true);
        }

        public void obtainBountyGold (int pQuantity, Vector3 pPosition, float pRoadPositionY) {
            obtainDropingGold(prefabCollection.bountyGold, pQuantity, pPosition, pRoadPositionY, false);
        }

        /// <summary>
        /// Same lazy per-name list as obtainHitFx, but the prefab must already carry an A11Gold
        /// component because none is added here.
        /// </summary>
        private A11Gold obtainGoldDrop(A11Gold pPrefab) {
            string name = pPrefab.name;
            List<A11Gold> goldPool = null;
            if (goldDropPool.ContainsKey(name)) {
                goldPool = goldDropPool[name];
            }
            else {
                goldDropPool.Add(name, new List<A11Gold>());
                var go = Instantiate(pPrefab.gameObject, transform);
                go.SetActive(false);
                go.name = name;
                goldDropPool[name].Add(go.GetComponent<A11Gold>());
                goldPool = goldDropPool[name];
            }
            var goldDrop = goldPool.obtain(transform, name);
            goldDrop.SetActive(true);
            return goldDrop;
        }

        /// <summary>
        /// Spreads pQuantity coins around a circle from a random start angle; with 4 coins the step
        /// is 90 degrees, so angles are start, start+90, start+180 and start+270, each nudged by up
        /// to 10 degrees. With zero coins the loop does not run, but the drop sound still plays.
        /// </summary>
        private void obtainDropingGold(A11Gold pPrefab, int pQuantity, Vector3 pPosition, 
        float pRoadPositionY, bool pFlyingCollect) {
            int size = pQuantity; 
            float bonus = 360.0f / size;
            var randomOffsetAngle = MathUtils.random (0, 360);
            for (int i = 0; i < size; ++i) {
                var item = obtainGoldDrop(pPrefab);
                item.absorbX = 1;
                item.absorbY = 0.65f;
                item.g = -30.0f;
                var randomAngle = (float) (randomOffsetAngle + i * bonus + MathUtils.random(-10, 10));
                // Only the horizontal speed depends on the angle, 1 to 1.5 times its sine, while
                // every coin is thrown up at 10 to 12.5 units per second.
                item.startVx = MathUtils.random (1, 1.5f) * MathUtils.sinDeg(randomAngle);
                item.startVy = 10.0f + MathUtils.random(0, 2.5f);
                item.mHeight = pRoadPositionY + 0.5f;
                // Coins start two units above pPosition, with depth set to the landing height
                // divided by 100.
                item.transform.position = new Vector3(pPosition.x, pPosition.y + 2, item.mHeight / 100);
                // The first coin is released at once and each later one after a random 0.15 to 0.3
                // seconds; each is deactivated 2.5 seconds after its release when flying to be
                // collected, or 1.3 seconds after it otherwise.
                var time = i > 0 ? MathUtils.random (0.15f, 0.3f) : 0;
                item.release(time, pFlyingCollect);
                StartCoroutine(iEDeactiveObject(item.gameObject, time + (pFlyingCollect ? 2.5f : 1.3f)));
            }
            SoundManager.getInstance ().onGoldDrop ();
        }

        /// <summary>
        /// Clearing the tracks first makes the warning restart from its first frame even if it was
        /// still playing; it plays once on track 0 without looping.
        /// </summary>
        public void showBossWarning()
        {
            UIHelper.setVisible(mFxBossComing, true);
            mFxBossComing.AnimationState.ClearTracks();
            mFxBossComing.AnimationState.SetAnimation(0, "animation", false);
        }

        /// <summary>
        /// Both overlays follow the camera's x and y with z set to zero every time this is called,
        /// though only the speed-up effect is shown or hidden here.
        /// </summary>
        public void updateOnScreenFx (bool pSpeedUp, Vector3 pCamPosition) {
            UIHelper.setVisible(mSpeedUpFx, pSpeedUp);
            mSpeedUpFx.transform.position = new Vector3(pCamPosition.x, pCamPosition.y);
            mFxBossComing.transform.position = new Vector3(pCamPosition.x, pCamPosition.y);
        }
    }
}
