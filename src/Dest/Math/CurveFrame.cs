/*
 * Groups four Vector3 fields into one value type: a position plus tangent, normal and binormal.
 */
using System;
using UnityEngine;

namespace Dest.Math
{
    public struct CurveFrame
    {
        public Vector3 Position;
        public Vector3 Tangent;
        public Vector3 Normal;
        public Vector3 Binormal;
    }
}
