/*
 * Serializable root of an authored scene. Author, creation time, version, a root node and a
 * component go to XML, while the id map, pending binding components, importer options and execute
 * mode exist only at runtime. Mapping fills the shared id map from a node and its components, and
 * TryFind reads it back with a type check. AddBindingComponent and ProcessPostBinding hold
 * components until their PostBind reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    [XmlRoot("Document", Namespace = "http://www.vendor.example", IsNullable = true)]
    public class Document
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public Document()
        {
        }

        public const string NodeAttrName = "node";
        public const string ComponentAttrName = "component";

        /// <summary>
        /// Node ids and component ids share this one map, so a component whose id equals a node's
        /// id blocks that node.
        /// </summary>
        [XmlIgnore] public Dictionary<int, Identity> Map { get; } = new Dictionary<int, Identity>();

        [XmlIgnore] public Dictionary<int, Component> BindingComponents { get; } = new Dictionary<int, Component>();

        [XmlIgnore] public ImporterOptions Options { get; set; }

        [XmlIgnore] public ExecuteMode Mode { get; set; }

        public string author;
        public DateTime createDT = DateTime.UtcNow;
        public string version;

        public Node node;

        public Component component;
        

        /// <summary>
        /// Components are added before the node; on a duplicate id the earlier entry stays and a
        /// warning is logged.
        /// </summary>
        public void Mapping(Node node)
        {
            foreach (var component in node.Components)
            {
                if (false == Map.TryAdd(component.id, component))
                {
                    Debug.LogWarning($"ToGenerate node({component.id}/{component.GetType().Name}) add fail!!!");
                }
            }

            if (false == Map.TryAdd(node.id, node))
            {
                Debug.LogWarning($"ToExplain node({node.id}/{node.name}) add fail!!!");
            }
        }

        /// <summary>
        /// Returns false both for an unknown id and for an entry that is not a T.
        /// </summary>
        public bool TryFind<T>(int id, out T t) where T : Identity
        {
            if (Map.TryGetValue(id, out var identity))
            {
                t = identity as T;
                return t != null;
            }

            t = null;
            return false;
        }

        public void AddBindingComponent(Component component)
        {
            if (false == BindingComponents.TryAdd(component.id, component))
            {
                Debug.LogWarning($"AddBindingComponent node({component.id}/{component.GetType().Name}) add fail!!!");
            }
        }

        /// <summary>
        /// Iterates over a copy so entries can be removed mid-loop; components whose PostBind
        /// returns false stay for a later call.
        /// </summary>
        public void ProcessPostBinding(BindingType type)
        {
            foreach (var component in BindingComponents.Values.ToList())
            {
                if (component.PostBind(type))
                {
                    BindingComponents.Remove(component.id);
                }
            }
        }
    }
}
