// Stand-in for the place/map SDK: the place, spot or space the app has chosen (one instance, the app's DI singleton).
namespace VallerioXR.Place
{
    public class SceneViewModel
    {
        public SceneViewModel()
        {
            Current = this;
        }

        // The instance the app's container made; the map renderer reads the chosen map from it.
        internal static SceneViewModel Current { get; private set; }

        public Space CurrentSpace { get; set; }
        public Place CurrentPlace { get; set; }
        public Spot CurrentSpot { get; set; }

        // The map of the chosen space, else of the chosen place.
        public string CurrentMapKey() => CurrentSpace != null ? CurrentSpace.spaceId : CurrentPlace?.placeId.ToString();

        public string CurrentUniqueNameKey() => CurrentSpace != null ? CurrentSpace.spaceId : CurrentPlace != null ? CurrentPlace.placeId + "_" + CurrentSpot?.id : null;
    }
}
