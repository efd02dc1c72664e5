// Stand-in for the place/map SDK: the place, spot and space records of its customer server.
namespace VallerioXR.Place
{
    public class LocalizedName
    {
        public string ko;
        public string en;
    }

    public class Place
    {
        public long placeId;
        public LocalizedName placeName;
        public string placeMapUrl;
        public string placeImageUrl;
    }

    public class Spot
    {
        public long id;
        public LocalizedName spotName;
    }

    public class Space
    {
        public string spaceId;
        public string name;
        public string imageUrl;
        public SpaceStep step;
        public string createdAt;
    }
}
