/*
 * Replaces SVGImage's geometry update so IMeshModifier components on the same GameObject take
 * part. The mesh is populated when the rect has nonzero size and emptied otherwise. Each modifier
 * edits it in GetComponents order, and the result is copied into workerMesh and set on the
 * CanvasRenderer.
 */
using System.Collections.Generic;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Graphics
{
    // SVGImage Drawer를 수정하여 mesh modifier가 동작하도록 수정
    [RequireComponent(typeof(CanvasRenderer))]
    public class SymbolGraphics : SVGImage
    {
        /// <summary>
        /// Static, so all SymbolGraphics instances share this buffer; each update rebuilds it and
        /// copies it out before returning.
        /// </summary>
        internal static readonly VertexHelper thisVertexHelper = new VertexHelper();
        protected override void UpdateGeometry()
        {
            CustomMeshGeneration();
        }

        private void CustomMeshGeneration()
        {
            if ((rectTransform != null) && (rectTransform.rect.width != 0) && (rectTransform.rect.height != 0))
            {
                OnPopulateMesh(thisVertexHelper);
            }
            else
            {
                thisVertexHelper.Clear();
            }

            var components = CollectionPool<List<Component>, Component>.Get(); 
            GetComponents(typeof(IMeshModifier), components);

            for (var i = 0; i < components.Count; i++)
                (components[i] as IMeshModifier).ModifyMesh(thisVertexHelper);

            CollectionPool<List<Component>, Component>.Release(components);

            thisVertexHelper.FillMesh(workerMesh);
            canvasRenderer.SetMesh(workerMesh);
        }
    }
}
