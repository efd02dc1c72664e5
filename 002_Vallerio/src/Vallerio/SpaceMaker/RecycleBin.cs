/*
 * Holds deleted objects so they can be put back. Insert reparents an object under an inactive
 * child container and keys it by GetHashCode. Remove puts an object back under a given parent and
 * reselects its machine, while HardDelete and Clear destroy objects. The bin moves far off-scene
 * on Awake, and on every enable it rebuilds its map from the container's children.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Vallerio.SpaceMaker
{
    public class RecycleBin : InjectorSingleton<RecycleBin>
    {
        private const string BIN_NAME = "RecycleBinContainer";

        private readonly Dictionary<int, GameObject> bins = new();
        private GameObject container = null!;


        protected override void Awake()
        {
            base.Awake();

            transform.position = new Vector3(99999f, 99999f, 99999f);

            ConfigContainer();
        }

        private void OnEnable()
        {
            // 외부에서 삭제(Undo)가 될 수 있으므로 매번 Restore가 필요함
            Restore();
        }

        public void Insert(GameObject obj)
        {
            // Bin 컨테이너는 제외함
            if (obj.name != BIN_NAME)
            {
                UniversalStateBroker.Instance(obj).ClearTarget();
            }

            // The container is inactive, so a binned object stops showing and updating while it
            // stays in the hierarchy.
            obj.transform.SetParent(container.transform);
            if (bins.TryGetValue(obj.GetHashCode(), out var inst))
            {
                if (obj.GetHashCode() != inst.GetHashCode())
                    Debug.LogWarning("RecycleBin Insert replace object warning !!!");
                bins[obj.GetHashCode()] = obj;
            }
            else
            {
                bins.Add(obj.GetHashCode(), obj);
            }
        }


        // 메모리주소 id로 제자리에 복구
        public bool Remove(int id, GameObject parent, out GameObject obj)
        {
            var result = bins.TryGetValue(id, out obj);
            if (!result)
                return false;

            // The restored object is expected to carry a StateMachine; ForceSelected runs on it
            // after it rejoins the parent.
            obj.transform.SetParent(parent.transform);

            // machine 복원
            obj.GetComponent<StateMachine>().ForceSelected();

            return result;
        }

        // Bin 삭제는 Destroy로 시스템에서 제거함
        public void HardDelete(int id)
        {
            if (bins.TryGetValue(id, out var bin))
            {
                // Destroy takes effect at the end of the frame; an id not in the map is ignored.
                Destroy(bin);
                bins.Remove(id);
            }
        }

        public void Clear()
        {
            container.transform.DestroyAllChildren();
            bins.Clear();
        }

        private void ConfigContainer()
        {
            // Reuses a container already under the bin, so calling this again from Restore does
            // not add a second one.
            container = transform.Find(BIN_NAME)?.gameObject;
            if (!container)
            {
                container = new GameObject(BIN_NAME);
            }

            container.transform.SetParent(transform);
            container.SetActive(false);
        }


        /// <summary>
        /// Rebuilds the dictionary from the objects held under the container; Insert keeps each
        /// of them under the container.
        /// </summary>
        private void Restore()
        {
            // 복원 초기화
            ConfigContainer();
            bins.Clear();

            // 복원때는 문제될게 없어서 Bin 등록
            var held = new List<Transform>();
            // The children are copied to a list first because Insert reparents each one, which
            // would change the hierarchy being walked.
            foreach (Transform child in container.transform)
            {
                held.Add(child);
            }
            foreach (var child in held)
            {
                Insert(child.gameObject);
            }
        }
    }
}
