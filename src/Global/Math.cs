using System.Collections.Generic;
using UnityEngine;

namespace Global
{
    public static class Math
    {
        // Network positions: 16-bit unsigned steps covering -PosRange..PosRange, never negative
        // (commands are split on '-').
        public const float PosRange = 256f;
        public const float PosStepsPerUnit = 65535f / (2f * PosRange);

        /// <summary>
        /// Cubic Bezier from fStart to fEnd with the two inner control points, at fPhase 0..1.
        /// </summary>
        public static float GetSpline(float fStart, float fControl1, float fControl2, float fEnd, float fPhase)
        {
            float fInv = 1f - fPhase;
            return fInv * fInv * fInv * fStart
                + 3f * fInv * fInv * fPhase * fControl1
                + 3f * fInv * fPhase * fPhase * fControl2
                + fPhase * fPhase * fPhase * fEnd;
        }

        public static Vector2 GetSplinePos(CampaignMap.Spline spline, float fPhase)
        {
            return new Vector2(
                GetSpline(spline.vStart.x, spline.vMid1.x, spline.vMid2.x, spline.vEnd.x, fPhase),
                GetSpline(spline.vStart.y, spline.vMid1.y, spline.vMid2.y, spline.vEnd.y, fPhase));
        }

        public static float Blend(float fFrom, float fTo, float fPhase)
        {
            return fFrom + (fTo - fFrom) * fPhase;
        }

        public static Color Blend(Color from, Color to, float fPhase)
        {
            return new Color(Blend(from.r, to.r, fPhase), Blend(from.g, to.g, fPhase),
                             Blend(from.b, to.b, fPhase), Blend(from.a, to.a, fPhase));
        }

        /// <summary>
        /// The largest value of the list, 0 for an empty list or none (a campaign started anew).
        /// </summary>
        public static int Max(List<int> values)
        {
            int nMax = 0;
            for (int i = 0; values != null && i < values.Count; ++i)
            {
                if (i == 0 || values[i] > nMax)
                {
                    nMax = values[i];
                }
            }
            return nMax;
        }

        public static int ClampI(int nValue, int nMin, int nMax)
        {
            return nValue < nMin ? nMin : (nValue > nMax ? nMax : nValue);
        }

        public static float ClampF(float fValue, float fMin, float fMax)
        {
            return fValue < fMin ? fMin : (fValue > fMax ? fMax : fValue);
        }

        /// <summary>
        /// Heading in radians of a direction on the ground (x-y) plane, 0 along +x, counter-clockwise.
        /// </summary>
        public static float CalcHeading(Vector2 vDirection)
        {
            return Mathf.Atan2(vDirection.y, vDirection.x);
        }

        /// <summary>
        /// Angle in degrees around the z axis of the direction from vFrom to vTo.
        /// </summary>
        public static float FindRotationAroundZ(Vector3 vFrom, Vector3 vTo)
        {
            return CalcHeading(new Vector2(vTo.x - vFrom.x, vTo.y - vFrom.y)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Elevation in degrees of the direction from vFrom to vTo (z is up), positive when rising.
        /// </summary>
        public static float FindRotationVertical(Vector3 vFrom, Vector3 vTo)
        {
            float fDX = vTo.x - vFrom.x;
            float fDY = vTo.y - vFrom.y;
            return Mathf.Atan2(vTo.z - vFrom.z, Mathf.Sqrt(fDX * fDX + fDY * fDY)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// True when vPos1 is strictly closer to vTarget than vPos2 is, measured on the ground plane.
        /// </summary>
        public static bool IsPos1CloserToTargetPos(Vector3 vPos1, Vector3 vPos2, Vector3 vTarget)
        {
            float fDX1 = vPos1.x - vTarget.x;
            float fDY1 = vPos1.y - vTarget.y;
            float fDX2 = vPos2.x - vTarget.x;
            float fDY2 = vPos2.y - vTarget.y;
            return fDX1 * fDX1 + fDY1 * fDY1 < fDX2 * fDX2 + fDY2 * fDY2;
        }

        public static int Get16bitIntFromPosFloat(float fPos)
        {
            return ClampI(Mathf.RoundToInt((fPos + PosRange) * PosStepsPerUnit), 0, 65535);
        }

        public static float GetPosFloatFrom16bitInt(int nPos)
        {
            return nPos / PosStepsPerUnit - PosRange;
        }

        /// <summary>
        /// Hash of the x-y position to 1/100 of a unit; equal positions give equal hashes.
        /// </summary>
        public static int GetPositionXYHashCode(Vector3 vPos)
        {
            int nX = Mathf.RoundToInt(vPos.x * 100f);
            int nY = Mathf.RoundToInt(vPos.y * 100f);
            unchecked
            {
                return nX * 100003 + nY;
            }
        }

        /// <summary>
        /// Snaps x and y to the network position steps, so a position sent to the other player
        /// arrives unchanged.
        /// </summary>
        public static Vector3 SnapGroundPos(Vector3 vPos)
        {
            return new Vector3(GetPosFloatFrom16bitInt(Get16bitIntFromPosFloat(vPos.x)),
                               GetPosFloatFrom16bitInt(Get16bitIntFromPosFloat(vPos.y)),
                               vPos.z);
        }
    }
}
