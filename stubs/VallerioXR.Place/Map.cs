// Stand-in for the place/map SDK: the map renderer's root (loads the chosen map's POV markers), its map-loaded event and the POV markers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;
using VallerioXR.Place;

// A point of view of the map: a marker the camera stands at.
public class PovController : MonoBehaviour
{
    internal static readonly List<PovController> Enabled = new List<PovController>();

    public Vector3 WorldPosition => transform.position;

    private void OnEnable() => Enabled.Add(this);

    private void OnDisable() => Enabled.Remove(this);
}

namespace VallerioXR.Extension
{
    public class PovKeyFrame
    {
        public PovController CurrentPov;
        public PovController NextPov;
    }

    // Loads the map of the app's chosen space or place a frame after the scene starts: one PovController child per POV in the map data.
    public class XRStudioController : MonoBehaviour
    {
        private IEnumerator Start()
        {
            yield return null;
            var key = SceneViewModel.Current?.CurrentMapKey();
            List<CustomerRepo.MapPov> povs = null;
            if (key != null)
                CustomerRepo.Load().maps.TryGetValue(key, out povs);
            foreach (var pov in povs ?? new List<CustomerRepo.MapPov>())
            {
                var go = new GameObject(pov.name);
                go.transform.SetParent(transform, false);
                go.transform.position = pov.position;
                go.transform.rotation = Quaternion.Euler(pov.rotation);
                go.AddComponent<PovController>();
            }
            FindObjectOfType<MapEventDispatcher>()?.Dispatch(povs != null && povs.Count > 0);
        }
    }

    public class MapEventDispatcher : MonoBehaviour
    {
        // The last result is replayed to later subscribers.
        private readonly ReplaySubject<bool> mapLoaded = new ReplaySubject<bool>(1);

        public IObservable<bool> OnMapLoaded => mapLoaded;

        internal void Dispatch(bool success) => mapLoaded.OnNext(success);
    }
}
