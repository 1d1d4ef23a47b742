/*
 * Serializable data describing a level. A level holds segments, each with rotation settings for
 * pointer, painter and panels, and with panels. Each panel spans an angle range and lists target
 * groups by count, color id and form type. GameplayEndlessMode copies these through a JSON
 * round-trip.
 */
using System;

namespace Level
{
    [Serializable]
    public sealed class LevelParameters
    {
        public LevelSegment[] LevelSegments;
        public bool Reusable;
    }

    [Serializable]
    public sealed class RotationParameters
    {
        public float MinimalAngularVelocity;
        public float MaximalAngularVelocity;
        public float RotationPeriod;
        public float StartingPhase;
    }


    [Serializable]
    public sealed class TargetsParameters
    {
        public int Count;
        public string ColorId;
        /// <summary>
        /// LoadSegment turns this number into a string to pick the goal it creates; SetNextSegment
        /// overwrites it in random segments.
        /// </summary>
        public int FormType;
    }

    [Serializable]
    public sealed class PanelParameters
    {
        public TargetsParameters[] TargetTypes;
        public float StartingAngle;
        public float EndingAngle;
    }

    [Serializable]
    public sealed class LevelSegment
    {
        public bool BossMode;
        public int BallsCount;
        public int SchemeIndex;
        public RotationParameters PointerRotation;
        public RotationParameters PainterRotation;
        public RotationParameters PanelsRotation;
        public PanelParameters[] Panels;
    }
}
