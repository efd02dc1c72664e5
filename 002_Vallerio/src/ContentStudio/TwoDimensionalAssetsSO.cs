/*
 * Asset that hands out 2D content prefabs, either as a whole list per asset group or as one prefab
 * per asset type from a serialized dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ContentStudio
{
    /// <summary>
    /// 2D 콘텐츠를 로드하기 위한 에셋들이 저장된 SO
    /// </summary>
    [CreateAssetMenu(fileName = "TwoDimensionalAssetsSO", menuName = "ScriptableObjects/TwoDimensionalAssetsSO", order = 1)]
    public class TwoDimensionalAssetsSO : ScriptableObject
    {        
        public GameObject boxPrefab;

        public List<GameObject> figureContentPrefabs;
        public List<GameObject> mediaContentPrefabs;

        [SerializeField]
        public SerializableDictionary<TwoDimensionalAssetType, GameObject> assetDictionaryPrefebs = new SerializableDictionary<TwoDimensionalAssetType, GameObject>();

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by the caller alter the
        /// asset's list. Groups other than Figure and Media give null.
        /// </summary>
        public List<GameObject> GetPrefabs(TwoDimensionalAssetGroup assetGroup)
        {
            switch (assetGroup)
            {
                case TwoDimensionalAssetGroup.Figure:
                    return figureContentPrefabs;
                case TwoDimensionalAssetGroup.Media:
                    return mediaContentPrefabs;
            }

            return null;
        }

        /// <summary>
        /// A missing asset type gives null rather than an exception, so callers must check the
        /// result before instantiating.
        /// </summary>
        public GameObject GetPrefab(TwoDimensionalAssetType assetType)
        {
            if (assetDictionaryPrefebs.TryGetValue(assetType, out var prefab))
            {
                return prefab;
            }

            return null;
        }
    }

}
