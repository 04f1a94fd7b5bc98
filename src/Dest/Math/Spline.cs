/*
 * Declares spline enums; Open and XZ are zero, so they are the defaults.
 */
using System;
using UnityEngine;

namespace Dest.Math {
        public enum SplineTypes
        {
            Open = 0,
            Closed
        }

        public enum SplinePlaneTypes
        {
            XZ = 0,
            XY,
            YZ
        }
}
