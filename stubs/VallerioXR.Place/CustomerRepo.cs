// Stand-in for the place/map SDK: the customer server's place, spot and space lists, read from CustomerData.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace VallerioXR.Place
{
    public class CustomerRepo
    {
        public enum SortDirection
        {
            Ascending,
            Descending,
        }

        internal class Data
        {
            public List<Place> places = new List<Place>();
            public Dictionary<long, List<Spot>> spots = new Dictionary<long, List<Spot>>();
            public List<Space> spaces = new List<Space>();
            public Dictionary<string, List<MapPov>> maps = new Dictionary<string, List<MapPov>>();
        }

        internal class MapPov
        {
            public string name;
            public Vector3 position;
            public Vector3 rotation;
        }

        internal static string DataPath => Path.Combine(AppContext.BaseDirectory, "VallerioXR.Place", "CustomerData.json");

        internal static Data Load() => JsonConvert.DeserializeObject<Data>(File.ReadAllText(DataPath), new JsonSerializerSettings
        {
            Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() },
        });

        public async UniTask<List<Place>> FetchPlaceList()
        {
            await UniTask.Yield();
            return Load().places;
        }

        public async UniTask<List<Space>> FetchSpaceListAll(SpaceStep step, string sortBy, SortDirection sortDirection)
        {
            await UniTask.Yield();
            var field = typeof(Space).GetField(sortBy);
            var spaces = Load().spaces.Where(s => s.step == step);
            Func<Space, string> key = s => field.GetValue(s)?.ToString();
            return (sortDirection == SortDirection.Ascending ? spaces.OrderBy(key, StringComparer.Ordinal) : spaces.OrderByDescending(key, StringComparer.Ordinal)).ToList();
        }

        public async UniTask<List<Spot>> FetchSpotList(long placeId)
        {
            await UniTask.Yield();
            return Load().spots.TryGetValue(placeId, out var spots) ? spots : new List<Spot>();
        }
    }
}
