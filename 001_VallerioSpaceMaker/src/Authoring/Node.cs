/*
 * Serializable node of the authored scene graph that mirrors one GameObject. Build copies the
 * object's id, name, active flag and local transform into the node, and Solve writes them back.
 * Both use the rect fields when the object has a RectTransform and the subclass supplies a
 * RectTransform for Transform. Children and components are held in lists, and GetEnumerable walks
 * the tree. Solve needs refDocument to be set, because ApplyActive reads that document's importer
 * options.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using VallerioUtils;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Transform = Vallerio.SpaceMaker.Authoring.Transform;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class Node : Identity, IParentRef<Node>
    {
        public string name;
        public bool active;

        /// <summary>
        /// Subclasses supply the concrete data; Build and Solve dereference it, so it must not be
        /// null.
        /// </summary>
        [XmlIgnore]
        public abstract Transform Transform { get; }

        [XmlIgnore] public GameObject RefGameObject { get; set; }

        public List<Component> Components { get; private set; }

        [XmlIgnore] public Node Parent { get; set; }
        
        public ListOfParentRef<Node, Node> Childs { get; private set; }

        [XmlIgnore] public virtual LoadType LoadType { get; }
        [XmlIgnore] public virtual NodeType NodeType { get; } = NodeType.Object;

        public Node()
        {
            Childs = new ListOfParentRef<Node, Node>(this);
            Components = new List<Component>();
        }

        /// <summary>
        /// Yields depth-first, each parent before its children: a root A with children B (which
        /// holds C) and D gives A, B, C, D.
        /// </summary>
        public IEnumerable<Node> GetEnumerable()
        {
            yield return this;

            foreach (var child in Childs)
            {
                foreach (var node in child.GetEnumerable())
                {
                    yield return node;
                }
            }
        }
        
        internal virtual void Build(GameObject gameObject)
        {
            RefGameObject = gameObject;
            // The id is taken from the live object's instance id and replaces any earlier value.
            id = gameObject.GetInstanceID();
            name = gameObject.name;
            active = gameObject.activeSelf;

            // Rotation is stored as Euler angles, and Solve turns it back into a quaternion.
            Transform.rotation = gameObject.transform.localRotation.eulerAngles;
            Transform.scale = gameObject.transform.localScale;

            // The pattern match rejects a C# null, and the comparison also rejects a destroyed
            // Unity object.
            if (gameObject.GetComponent<UnityEngine.RectTransform>() is { } rTransform && rTransform != null
            && Transform is RectTransform comRtransform)
            {
                // For UI objects, position holds anchoredPosition3D instead of localPosition.
                Transform.position = rTransform.anchoredPosition3D;
                comRtransform.pivot = rTransform.pivot;
                comRtransform.sizeDelta = rTransform.sizeDelta;
                comRtransform.anchorMin = rTransform.anchorMin;
                comRtransform.anchorMax = rTransform.anchorMax;
            }
            else
            {
                Transform.position = gameObject.transform.localPosition;
            }
        }

        internal virtual void Solve(GameObject gameObject)
        {
            RefGameObject = gameObject;
            ApplyActive();
            var transform = gameObject.transform;

            transform.localRotation = Quaternion.Euler(Transform.rotation);
            transform.localScale = Transform.scale;

            if (gameObject.GetComponent<UnityEngine.RectTransform>() is { } rTransform && rTransform != null
            && Transform is RectTransform comRtransform)
            {
                rTransform.anchoredPosition3D = comRtransform.position;
                rTransform.pivot = comRtransform.pivot;
                rTransform.sizeDelta = comRtransform.sizeDelta;
                rTransform.anchorMin = comRtransform.anchorMin;
                rTransform.anchorMax = comRtransform.anchorMax;
            }
            else
            {
                transform.localPosition = Transform.position;
            }
        }

        /// <summary>
        /// With the InactiveScene option, scene-type nodes start inactive regardless of their saved
        /// active flag.
        /// </summary>
        void ApplyActive()
        {
            // scene the setting visible false
            if (refDocument.Options == ImporterOptions.InactiveScene && NodeType == NodeType.Scene)
            {
                RefGameObject.SetActive(false);
            }
            else
            {
                RefGameObject.SetActive(active);
            }
        }
    }
}
