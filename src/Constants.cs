/*
 * Shared tag names, the list of tags the drift and point logic track, and a global debug switch.
 */
using System.Collections.Generic;

public static class Constants {
    public static bool debugMode = false;

    public static class Tags {
        public const string border = "TrackBorder";
        public const string aiCar = "AiCar";
        public const string playerCar = "PlayerCar";
        public const string pickup = "Pickup";
        public const string track = "Track";
        public const string carPointCanvas = "CarPointCanvas";
        public const string oil = "Oil";
        public const string obstacle = "Obstacle";
    }

    /// <summary>
    /// These literals match Tags.aiCar, Tags.border and Tags.playerCar. Detector builds its tables
    /// from this list and checks registrations against it.
    /// </summary>
    public static readonly List<string> pointRelevantTags = new List<string> {"AiCar", "TrackBorder", "PlayerCar"};
}
