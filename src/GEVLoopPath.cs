/*
 * A closed path through waypoints given in the object's local space: straight lines from each
 * waypoint to the next and from the last back to the first. A distance wraps around the loop, so
 * PathLength is the start again. The orientation looks along the line with its up towards the
 * camera (world -Z), as a car drawn on the canvas faces it after its own turn of 90 degrees on X.
 */
using UnityEngine;

namespace Framework.Graphic
{
    public class GEVLoopPath : GEVPathBase
    {
        public Vector3[] m_Waypoints = new Vector3[0];

        public override float PathLength
        {
            get
            {
                float length = 0;
                for (int i = 0; i < m_Waypoints.Length; i++)
                {
                    length += (point(i + 1) - point(i)).magnitude;
                }
                return length;
            }
        }

        public override Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units)
        {
            int i;
            float t;
            if (!locate(pos, out i, out t))
            {
                return m_Waypoints.Length > 0 ? point(0) : transform.position;
            }
            return point(i) + (point(i + 1) - point(i)) * t;
        }

        public override Quaternion EvaluateOrientationAtUnit(float pos, PositionUnits units)
        {
            int i;
            float t;
            if (!locate(pos, out i, out t))
            {
                return transform.rotation;
            }
            return Quaternion.LookRotation(point(i + 1) - point(i), Vector3.back);
        }

        /// <summary>
        /// World position of waypoint i, counted around the loop.
        /// </summary>
        Vector3 point(int i)
        {
            return transform.TransformPoint(m_Waypoints[i % m_Waypoints.Length]);
        }

        /// <summary>
        /// Finds the line that holds the distance pos (wrapped into the loop) and how far along it
        /// pos lies, from 0 to 1; false for a loop of no length.
        /// </summary>
        bool locate(float pos, out int index, out float t)
        {
            index = 0;
            t = 0;
            float length = PathLength;
            if (length <= 0)
            {
                return false;
            }
            pos %= length;
            if (pos < 0)
            {
                pos += length;
            }
            for (int i = 0; i < m_Waypoints.Length; i++)
            {
                float segment = (point(i + 1) - point(i)).magnitude;
                if (pos < segment || i == m_Waypoints.Length - 1)
                {
                    index = i;
                    t = segment > 0 ? Mathf.Min(pos / segment, 1f) : 0f;
                    return true;
                }
                pos -= segment;
            }
            return false;
        }
    }
}
