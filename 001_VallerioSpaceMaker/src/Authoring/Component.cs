/*
 * Abstract base for the serializable component records. Build stamps the record's id with the
 * Unity component's instance ID, and Solve keeps the live component as refObject. Members marked
 * XmlIgnore stay out of XML serialization. By default PostBind returns false and DynamicProcess
 * does nothing, so subclasses override them to opt in.
 */
using System.Xml.Serialization;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class Component : Identity
    {
        [XmlIgnore] public virtual ComponentType ComponentType { get; }
        [XmlIgnore] public virtual bool          NeedToBinding { get; }

        [XmlIgnore] public virtual bool NeedToDynamicProcess { get; }

        [XmlIgnore] public Node          refNode;
        [XmlIgnore] public Object        refObject;

        public virtual bool PostBind(BindingType type) => false;

        public virtual async UniTask DynamicProcess(AuthorResourceServiceManager authorResourceServiceManager, GameObject gameObject) { }
        public abstract void Process(GameObject gameObject);

        internal Component Build(UnityEngine.Component component)
        {
            id        = component.GetInstanceID();
            return this;
        }

        internal void Solve(UnityEngine.Component component)
        {
            refObject = component;
        }
    }
}
