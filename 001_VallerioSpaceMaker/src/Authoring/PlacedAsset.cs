/*
 * Attaches metadata to a placed asset and manages its recolorable materials.
 * SetAddressableResourceMetaSO builds one private material for each color preset from that
 * preset's first reference material, swaps it into matching child renderers, and then applies
 * either the stored color or the color read back from the material. ReplaceMaterialOnClone repeats
 * the swap with fresh copies on a duplicated object. Every color change goes through SetColor,
 * which stores the color and writes it to the material at currentMaterialIndex through
 * ReflectColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class PlacedAsset : MonoBehaviour
    {
        [field: SerializeField] public PlacedAssetMeta assetMeta { get; private set; }
        [SerializeField] private List<Material> materials = new List<Material>();

        private AddressableResourceMetaSO metaSO;
        /// <summary>
        /// Null until a color is set or read from a material. Because it survives material
        /// rebuilds, it is applied again after SetAddressableResourceMetaSO or
        /// ReplaceMaterialOnClone.
        /// </summary>
        private Color? materialColor;
        /// <summary>
        /// Nothing in this class changes this index, so it stays 0. Colors are therefore read from
        /// and written to the first built material only.
        /// </summary>
        private int currentMaterialIndex;

        public Color? GetColor => materialColor;
        public bool HasMaterialColor => materialColor.HasValue;

        public void SetAssetMeta(PlacedAssetMeta assetMeta)
        {
            this.assetMeta = assetMeta;
        }

        public void SetAddressableResourceMetaSO(AddressableResourceMetaSO metaSO)
        {
            this.metaSO = metaSO;
            if (this.metaSO == null)
            {
                return;
            }

            // The list is cleared first so that repeated calls do not pile up materials from
            // earlier presets.
            materials.Clear();
            this.metaSO.ColorPresets.ForEach(ReplaceMaterial);
            // The previous color is kept if there is one; otherwise the new material's color is
            // adopted. If no preset produced a material, GetMaterialColor fails, and
            // SetColor(null) does nothing.
            this.SetColor(this.materialColor ?? (this.GetMaterialColor(out var color) ? color : (Color?)null));
        }

        public void ReflectColor()
        {
            if (materials.Count() <= 0)
            {
                return;
            }

            if (!materialColor.HasValue)
            {
                return;
            }

            var c = materialColor.Value;
            var material = materials[currentMaterialIndex];
            // Uses the shader's "_Color" property when it has one and falls back to "_BASE_COLOR"
            // otherwise. GetMaterialColor makes the same choice when reading.
            if (material.HasProperty("_Color"))
            {
                material.color = c;
            }
            else
            {
                material.SetColor("_BASE_COLOR", c);
            }
        }

        public void SetColor(Color? c)
        {
            if (!c.HasValue)
            {
                return;
            }

            materialColor = c;
            ReflectColor();
        }

        private bool GetMaterialColor(out Color color)
        {
            if (materials.Count() <= 0)
            {
                color = default;
                return false;
            }

            var material = materials[currentMaterialIndex];
            if (material.HasProperty("_Color"))
            {
                color = material.color;
                return true;
            }

            color = material.GetColor("_BASE_COLOR");
            return true;
        }

        /// <summary>
        /// Example: a preset whose reference materials are named "Body" and "Trim", with a
        /// reference renderer "Chair". A child renderer named "Chair" with slots [Body, Glass] ends
        /// up with [TargetMaterial, Glass]. Presets without reference materials are skipped.
        /// </summary>
        void ReplaceMaterial(ColorPreset colorPreset)
        {
            if (colorPreset.ReferenceMaterials.Count() <= 0)
            {
                return;
            }

            var clonedAssetRenderers = GetComponentsInChildren<Renderer>().ToList();
            Material newMaterial = new Material(colorPreset.ReferenceMaterials.First());
            newMaterial.name = "TargetMaterial";
            materials.Add(newMaterial);

            // Renderers are matched by GameObject name and slots by material name, not by
            // reference, because the children here are separate objects from the preset's
            // references.
            IEnumerable<string> targetNames = colorPreset.ReferenceMaterials.Select(m => m.name);
            colorPreset.ReferenceRednedrer.ForEach(rr =>
            {
                var clonedRenderer = clonedAssetRenderers.Find(cr => cr.name == rr.name);
                if (clonedRenderer == null)
                {
                    return;
                }

                var materialsToReset = clonedRenderer.sharedMaterials;
                for (int i = 0; i < materialsToReset.Length; ++i)
                {
                    if (targetNames.Contains(materialsToReset[i].name))
                    {
                        materialsToReset[i] = newMaterial;
                    }
                }

                // sharedMaterials returns a copy of the array, so the edited array has to be
                // assigned back for the swap to take effect.
                clonedRenderer.sharedMaterials = materialsToReset;
            });
        }

        /// <summary>
        /// On a duplicated object, replaces each tracked material with a new copy on every child
        /// renderer that uses it. After that, recoloring this object no longer affects objects that
        /// still hold the old instances.
        /// </summary>
        public void ReplaceMaterialOnClone()
        {
            var clonedAssetRenderers = GetComponentsInChildren<Renderer>().ToList();
            var clonedMaterials = new List<Material>();
            materials.ForEach(targetMaterial =>
            {
                Material newClonedMaterial = new Material(targetMaterial);
                newClonedMaterial.name = "TargetMaterial(Cloned)";
                clonedMaterials.Add(newClonedMaterial);
                clonedAssetRenderers.ForEach(cr =>
                {
                    var materialsToReset = cr.sharedMaterials;
                    for (int i = 0; i < materialsToReset.Length; ++i)
                    {
                        // Compared by reference, so only slots holding exactly the tracked
                        // instance are swapped.
                        if (materialsToReset[i] == targetMaterial)
                        {
                            materialsToReset[i] = newClonedMaterial;
                        }
                    }

                    cr.sharedMaterials = materialsToReset;
                });
            });
            // Points the list at the copies so that later ReflectColor calls change this object's
            // materials.
            materials = clonedMaterials;
            this.SetColor(this.materialColor ?? (this.GetMaterialColor(out var color) ? color : (Color?)null));
        }

        /// <summary>
        /// Renames both the metadata and the GameObject. assetMeta must already be set.
        /// </summary>
        public void ChangeName(string value)
        {
            this.assetMeta.itemName = value;
            gameObject.name = value;
        }
    }

    [Serializable]
    public class PlacedAssetMeta
    {
        [SerializeField, ReadOnly] public int itemId;
        [SerializeField, ReadOnly] public string mainCategory;
        [SerializeField, ReadOnly] public string category;
        [SerializeField, ReadOnly] public string itemName;

        public PlacedAssetMeta()
        {
        }

        public PlacedAssetMeta(int itemId, string mainCategory, string category, string itemName)
        {
            this.itemId = itemId;
            this.mainCategory = mainCategory;
            this.category = category;
            this.itemName = itemName;
        }
    }
}
