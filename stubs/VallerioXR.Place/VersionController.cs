// Stand-in for the place/map SDK: the SDK mode (which server data the app works on) and the space step.
using System;

namespace VallerioXR.Place
{
    public enum SpaceStep
    {
        Connect,
    }

    public class VersionController
    {
        // Development and Production are the earlier names of Global (places and spots) and Korea (spaces).
        public enum Mode
        {
            VPS,
            Global,
            Korea,
            Development = Global,
            Production = Korea,
        }

        private static VersionController instance;

        public static VersionController Instance => instance ?? (instance = new VersionController());

        public Mode CurrentMode { get; private set; }
        public SpaceStep CurrentSpaceStep { get; private set; }
        public Enum CurrentEnvType { get; private set; }

        public void SwitchMode(Mode mode, SpaceStep spaceStep, Enum envType)
        {
            CurrentMode = mode;
            CurrentSpaceStep = spaceStep;
            CurrentEnvType = envType;
        }
    }
}
