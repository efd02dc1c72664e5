/*
 * Records a PlacedAsset's metadata and optional color, then restores them on a GameObject. Build
 * copies assetMeta and the color. Process adds or reuses a PlacedAsset, sets its metadata, and
 * sets the color only when one was captured. Because NeedToDynamicProcess is true, DynamicProcess
 * then fetches the asset's addressable resources by item id and platform name, loads the catalog's
 * locations, and attaches the AddressableResourceMetaSO it finds there.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class PlacedAssetComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.PlacedAsset;
        public override bool NeedToDynamicProcess { get; } = true;
        
        public PlacedAssetMeta assetMeta;
        /// <summary>
        /// Nullable so that "no color captured" is distinct from every real color; Solve leaves the
        /// asset's color untouched when this is null.
        /// </summary>
        public Color? color;
        
        public override void Process(GameObject gameObject)
        {
            var placedAsset = gameObject.TryGetOrAddComponent<PlacedAsset>();
            if (placedAsset)
            {
                Solve(placedAsset);
            }
        }
        
        public override async UniTask DynamicProcess(AuthorResourceServiceManager resourceServiceManager, GameObject gameObject)
        {
            // Does nothing when the GameObject has no PlacedAsset.
            if (gameObject.TryGetComponent<PlacedAsset>(out var component))
            {
                await DynamicSolve(component, resourceServiceManager);
            }
        }

        /// <summary>
        /// Uses the first resource in the response and that resource's catalog URI, then loads the
        /// first location whose resource type is AddressableResourceMetaSO. If no such location
        /// exists, or loading returns null, the placed asset gets no meta object. Load progress is
        /// ignored.
        /// </summary>
        private async UniTask DynamicSolve(PlacedAsset placedAsset, AuthorResourceServiceManager resourceServiceManager)
        {
            var response = await resourceServiceManager.GetAddressableAsset(placedAsset.assetMeta.itemId, AuthoringConstants.GetPlatformName());
            var resource = response.resources.First();
            var locations = await resourceServiceManager.LoadAddressableLocations(resource.catalogUri);
            var location = locations.Where(candidate => candidate.ResourceType == typeof(AddressableResourceMetaSO)).FirstOrDefault();
            if (location == null)
            {
                return;
            }
            var so = await resourceServiceManager.LoadAddressableAsset<AddressableResourceMetaSO>(
                location, progress =>
                {
                }
            );
            if (so == null)
            {
                return;
            }
            
            placedAsset.SetAddressableResourceMetaSO(so);
            
            return;
        }

        internal PlacedAssetComponent Build(PlacedAsset placedAsset)
        {
            base.Build(placedAsset);
            
            assetMeta = placedAsset.assetMeta;
            color = placedAsset.GetColor;
            
            return this;
        }

        internal void Solve(PlacedAsset placedAsset)
        {
            base.Solve(placedAsset);
            
            placedAsset.SetAssetMeta(assetMeta);
            if (color != null)
            {
                placedAsset.SetColor(color);
            }
        }
    }
}
