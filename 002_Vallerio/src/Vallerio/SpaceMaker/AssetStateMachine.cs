/*
 * Drives one placed asset through Idle, Focus and Edit states and links those states to its scene
 * helpers. Each instance builds its own Context holding the three states, and Start moves the
 * machine into Focus. OnEnter and OnExit switch on the current state. In Focus the bounding box
 * outline is refreshed. In Idle the attribute trackers stop, the explorer entry is deselected and
 * the box is hidden, and leaving Idle reselects the entry and restarts tracking. Animations added
 * to the asset follow a shared play flag from StateBroker, subscribed on the first AddAnimation
 * and released in OnDestroy.
 */
using System.Collections.Generic;
using Vallerio.SpaceMaker.Authoring;
using VallerioUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    /// <summary>
    /// Control entire state machine of asset
    /// </summary>
    public class AssetStateMachine : StateMachine
    {
        /// <summary>
        /// Animations driven by the shared play flag; the observer reads this list at each flag
        /// change, so entries added after subscribing are included too.
        /// </summary>
        [SerializeField, DisplayWithoutEdit]
        private List<PlacedAssetAnimation> animations = new();

        [SerializeField, DisplayWithoutEdit] private AssetType assetType;
        /// <summary>
        /// Public because EditState reaches this box directly to refresh its outline on every late
        /// update.
        /// </summary>
        [SerializeField, DisplayWithoutEdit] public BoundingBox boundingBox;
        [SerializeField, DisplayWithoutEdit] private ExplorerAsset explorerAsset;
        [SerializeField, DisplayWithoutEdit] protected AssetAttributeGroup assetAttributeGroup;

        /// <summary>
        /// Shared play flag from StateBroker; it stays null until the first AddAnimation, and while
        /// it is set no second observer is registered.
        /// </summary>
        private Event<bool> isPlayAnimation;

        /// <summary>
        /// State And Machine 2-Way
        /// </summary>
        protected override Context Context { get; } = Build();

        public override MachineType Type { get; }

        public AssetType AssetType => assetType;

        protected override void Start()
        {
            base.Start();
            // A newly started asset begins focused rather than idle.
            ChangeState(StateType.Focus);
        }

        protected override void OnDestroy()
        {
            // Removes this machine's observers from the shared flag; nulling the field lets a
            // later AddAnimation subscribe afresh.
            isPlayAnimation?.RemoveAllObserver(this);
            isPlayAnimation = null;
        }

        /// <summary>
        /// Using factory pattern to config states order. and including config data injection.
        /// </summary>
        /// <returns></returns>
        private static Context Build()
        {
            var context = new Context();
            // Each state gets this context and the type it hands over to: Idle and Edit name
            // Focus, and Focus names Idle. The property initializer calls Build per instance, so
            // machines never share state objects.
            context.AddAll(new IdleState(context, StateType.Focus),
                new FocusState(context, StateType.Idle),
                new EditState(context, StateType.Focus));
            return context;
        }

        public void SetComponents(BoundingBox boundingBox, AssetAttributeGroup assetAttributeGroup,
            ExplorerAsset explorerAsset)
        {
            this.boundingBox = boundingBox;
            this.assetAttributeGroup = assetAttributeGroup;
            this.explorerAsset = explorerAsset;
        }

        public void AddAnimation(PlacedAssetAnimation animation)
        {
            animations.Add(animation);

            if (isPlayAnimation == null)
            {
                isPlayAnimation = StateBroker.IsPlayAnimation;
                isPlayAnimation.AddObserver(this, isPlay =>
                {
                    // Turning play on calls SetStartTransform on every animation before playing;
                    // turning it off resets each to its start transform and zero elapsed time
                    // before stopping it.
                    if (isPlay)
                    {
                        foreach (var animation in animations)
                        {
                            animation.SetStartTransform();
                            animation.SetIsPlay(isPlay);
                        }
                    }
                    else
                    {
                        foreach (var animation in animations)
                        {
                            animation.ResetToStartTransform();
                            animation.ResetElapsedTime();
                            animation.SetIsPlay(isPlay);
                        }
                    }
                });
            }

            // In edit mode an animation taken on while it runs (a saved one plays from its load)
            // stops at its start pose; one added in the studio is not running and stays as it is.
            if (!isPlayAnimation.Value && animation.IsPlaying)
            {
                animation.ResetToStartTransform();
                animation.ResetElapsedTime();
                animation.SetIsPlay(false);
            }
        }

        public void ClearAnimations()
        {
            // Only empties the list; the play-flag observer stays registered and acts on
            // animations added afterwards.
            animations.Clear();
        }

        public void SetAssetType(AssetType type)
        {
            assetType = type;
        }

        protected override void OnEnter(PointerEventData eventData = null)
        {
            base.OnEnter(null);

            // With no current state the enum's default value is switched on. Example: entering
            // Idle hides the box and clears the explorer selection, undoing what leaving Idle did.
            switch (CurrentState?.Type ?? default(StateType))
            {
                case StateType.Focus:
                    boundingBox.UpdateBoxOutline();
                    break;

                // Already focused case only gizmo visibility false set.
                case StateType.Idle:
                    assetAttributeGroup.StopAllTrackers();
                    explorerAsset.IsSelected.Value = false;
                    boundingBox.HideBoundingBox();
                    break;

                case StateType.Edit:
                    break;
            }
        }

        protected override void OnExit(PointerEventData eventData = null)
        {
            base.OnExit(eventData);

            switch (CurrentState?.Type ?? default(StateType))
            {
                case StateType.Idle:
                    // Reselects the explorer entry when one is set; the trackers restart with this
                    // machine as their owner.
                    if (explorerAsset != null)
                    {
                        explorerAsset.IsSelected.Value = true;
                    }

                    assetAttributeGroup.StartAllTrackers(this);
                    break;

                case StateType.Focus:
                case StateType.Edit:
                    break;
            }
        }
    }
}
