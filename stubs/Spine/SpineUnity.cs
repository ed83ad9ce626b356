// Stand-in for spine-unity (Spine.Unity): SkeletonAnimation and SkeletonGraphic draw nothing, but their AnimationState
// advances in Update. With no SkeletonDataAsset they load the placeholder skeleton shipped with the game's Resources
// (Resources/Spine/placeholder.json beside the program).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        Skeleton Skeleton { get; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SpineAnimation : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpineSkin : Attribute { }

    public class SkeletonDataAsset : ScriptableObject
    {
        internal static readonly string PlaceholderPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Spine", "placeholder.json");
        static SkeletonDataAsset sPlaceholder;
        internal static SkeletonDataAsset placeholder => sPlaceholder ??= new SkeletonDataAsset { mFile = PlaceholderPath };

        string mFile;
        SkeletonData mData;
        /// <summary>
        /// The quiet argument is ignored, and this never gives null: a missing file yields an empty
        /// SkeletonData, whereas spine-unity returns null, and logs unless quiet, when the asset
        /// has no JSON.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => mData ??= SkeletonData.Load(mFile ?? PlaceholderPath);
    }

    // What SkeletonAnimation and SkeletonGraphic share: the skeleton and its animation state.
    internal sealed class SkeletonPlayer
    {
        public Skeleton skeleton;
        public AnimationState state;

        public SkeletonPlayer(ref SkeletonDataAsset asset)
        {
            // With no asset assigned, the placeholder skeleton is used and the field is set to it.
            // spine-unity instead leaves the component uninitialized with no skeleton.
            asset ??= SkeletonDataAsset.placeholder;
            SkeletonData lData = asset.GetSkeletonData(false);
            skeleton = new Skeleton(lData);
            state = new AnimationState(lData);
        }

        public void start(string animationName, bool loop)
        {
            if (!string.IsNullOrEmpty(animationName)) state.SetAnimation(0, animationName, loop);
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour, ISkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SerializeField] [SpineAnimation] string _animationName;
        public bool loop;
        public float timeScale = 1;
        SkeletonPlayer mPlayer;

        public event UpdateBonesDelegate UpdateLocal;

        public bool valid => mPlayer != null;
        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset ??= SkeletonDataAsset.placeholder;
        public Skeleton skeleton { get { Initialize(false); return mPlayer.skeleton; } }
        public Skeleton Skeleton => skeleton;
        public AnimationState state { get { Initialize(false); return mPlayer.state; } }
        public AnimationState AnimationState => state;

        public string AnimationName
        {
            get => valid ? state.GetCurrent(0)?.Animation.Name : _animationName;
            set
            {
                _animationName = value;
                if (!valid || AnimationName == value) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            mPlayer = new SkeletonPlayer(ref skeletonDataAsset);
            mPlayer.start(_animationName, loop);
        }

        public virtual void Awake() => Initialize(false);

        /// <summary>
        /// Only the animation state advances: no bones are posed from it and nothing is drawn,
        /// unlike spine-unity, which also applies the state to the skeleton.
        /// </summary>
        public virtual void Update()
        {
            state.Update(Time.deltaTime * timeScale);
            UpdateLocal?.Invoke(this);
        }
    }

    public class SkeletonGraphic : MaskableGraphic, ISkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1;
        SkeletonPlayer mPlayer;

        public event UpdateBonesDelegate UpdateLocal;

        public bool IsValid => mPlayer != null;
        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset ??= SkeletonDataAsset.placeholder;
        public Skeleton Skeleton { get { Initialize(false); return mPlayer.skeleton; } }
        public AnimationState AnimationState { get { Initialize(false); return mPlayer.state; } }

        public virtual void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            mPlayer = new SkeletonPlayer(ref skeletonDataAsset);
        }

        public virtual void Awake() => Initialize(false);

        public virtual void Update()
        {
            AnimationState.Update(Time.deltaTime * timeScale);
            UpdateLocal?.Invoke(this);
        }
    }
}
