/*
 * Pairs a position with a tangent vector in one value-type struct.
 */
using System;
using UnityEngine;

namespace Dest.Math
{
    public struct PositionTangent
    {
        public Vector3 Position;
        public Vector3 Tangent;
    }
}
