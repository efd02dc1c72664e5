/*
 * Resolves a stored instance id back into a live object from a Document. TypeBinder keeps the id
 * and target type name, and its subclasses look up the Node with that id and hand the GameObject
 * or a component on it to a callback. Solve ANDs success into a shared result, so one flag covers
 * many binders.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ComponentBinder<T> : TypeBinder<T> where T : UnityEngine.Component
    {
        internal override void Solve(Document document, ref bool result, UnityAction<T> finder)
        {
            // An id of 0 means nothing was referenced: the callback is skipped and result stays as
            // it was.
            if (RefId == 0)
            {
                result &= result;
                return;
            }

            T result_data = null;
            if (document.TryFind<Node>(RefId, out var node))
            {
                if (node.RefGameObject.TryGetComponent<T>(out result_data))
                {
                    finder.Invoke(result_data);
                }
            }
            // A missing node or missing component leaves result_data null and turns result false;
            // success never turns a false result true.
            result = result && result_data != null;
        }
    }
    
    public class GameObjectBinder : TypeBinder<GameObject>
    {
        internal override void Solve(Document document, ref bool result, UnityAction<GameObject> finder)
        {
            if (RefId == 0)
            {
                result &= result;
                return;
            }
            
            GameObject gameObject = null;
            if (document.TryFind<Node>(RefId, out var node))
            {
                gameObject = node.RefGameObject;
                finder.Invoke(gameObject);
            }

            result = result && gameObject != null;
        }
    }
    
    public class TypeBinder<T> where T : class
    {
        public int RefId { get; set; }
        public string TypeFullName { get; set; }
        internal virtual void Build(int refId)
        {
            RefId = refId;
            TypeFullName = typeof(T).FullName;
        }

        internal virtual void Solve(Document document, ref bool result, UnityAction<T> finder)
        {
            result &= result;
        }
    }
}
