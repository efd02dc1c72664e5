/*
 * Replaces Image's geometry update. The mesh is filled by OnPopulateMesh only when the rect has
 * nonzero width and height, and emptied otherwise. Then every IMeshModifier on the GameObject
 * edits it, and it is copied into workerMesh and handed to the CanvasRenderer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Graphics
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class ImageGraphics : Image
    {
        /// <summary>
        /// Static, so all ImageGraphics instances share one buffer; each update rebuilds it and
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
