/*
 * A path in the scene that things follow by a position along it: a position in the given units
 * gives a world point and the orientation of the path there.
 */
using UnityEngine;

namespace Framework.Graphic
{
    public abstract class GEVPathBase : MonoBehaviour
    {
        public enum PositionUnits
        {
            /// <summary>
            /// World distance along the path from its start.
            /// </summary>
            Distance,
        }

        /// <summary>
        /// Length of the whole path in world units.
        /// </summary>
        public abstract float PathLength { get; }

        public abstract Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units);

        public abstract Quaternion EvaluateOrientationAtUnit(float pos, PositionUnits units);
    }
}
