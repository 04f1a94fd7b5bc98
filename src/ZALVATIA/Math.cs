namespace ZALVATIA {
    using UnityEngine;
    using System;

    /// <summary>
    /// Inside namespace ZALVATIA this class hides System.Math, so an unqualified Math call in this
    /// file binds here and System.Math has to be written out in full.
    /// </summary>
    public static class Math {

        static public readonly float PI        = 3.14159265f;
        static public readonly float TWOPI     = PI * 2.0f;
        static public readonly float HALFPI    = PI * 0.5f;
        static public readonly float QUARTERPI = PI * 0.25f;
        static public readonly float EIGHTHPI  = PI * 0.125f;
        
        /// <summary>
        /// C# % keeps the dividend's sign, so a lies in (-TWOPI, TWOPI) and is then folded into
        /// [-PI, PI). For example, 4 gives 4 - TWOPI = -2.283 and -4 gives 2.283.
        /// </summary>
        static public float MakeAngleBiPolar(float x) {
            float a = x % TWOPI;
            if (a < PI) {
                if (a >= -PI) {
                    return a;
                } else {
                    return a + TWOPI;
                }
            } else {
                return a - TWOPI;
            }
            
        }
        /// <summary>
        /// A negative input is lifted by one turn after the remainder, so -1 gives 5.283.
        /// </summary>
        static public float MakeAnglePolar(float x)
        {
            float a = x % TWOPI;
            if (x >= 0.0f) {
                return a;
            } else {
                return a + TWOPI;
            }
        }
        /// <summary>
        /// This is the signed shortest turn from AngleFrom to AngleTo, in [-PI, PI). From 6.0 to
        /// 0.5 it gives 0.783, not -5.5.
        /// </summary>
        static public float AngleDiff(float AngleFrom, float AngleTo) {
            return MakeAngleBiPolar(MakeAnglePolar(AngleTo) - MakeAnglePolar(AngleFrom));
        }
        
        /// <summary>
        /// The result moves along the shorter arc. t = 0 gives AngleFrom and t = 1 gives AngleTo,
        /// both folded into [-PI, PI).
        /// </summary>
        static public float InterpAngle(float AngleFrom, float AngleTo, float t) {
            return MakeAngleBiPolar((AngleDiff(AngleFrom, AngleTo) * t) + AngleFrom);
        }
        
        static public float DegToRad(float Degrees) {
            return Degrees * (TWOPI / 360.0f);
        }
        
        static public float RadToDeg(float Radians) {
            return Radians * (360.0f / TWOPI);
        }
        static public float Atanf(float x) {
            return Mathf.Atan(x);
        }
        static public float Atan2f(float y, float x) {
            return Mathf.Atan2(y, x);
        }
        static public float Sqrtf(float x) {
            return Mathf.Sqrt(x);
        }
        static public int Abs(int x) {
            return Mathf.Abs(x);
        }
        static public float Abs(float x) {
            return Mathf.Abs(x);
        }
        static public int Min(int x1, int x2) {
            return Mathf.Min(x1, x2);
        }
        static public uint Min(uint x1, uint x2) {
            return (x1 <= x2) ? x1 : x2;
        }
        static public float Min(float x1, float x2) {
            return Mathf.Min(x1, x2);
        }
        static public int Max(int x1, int x2) {
            return Mathf.Max(x1, x2);
        }
        static public uint Max(uint x1, uint x2) {
            return (x1 >= x2) ? x1 : x2;
        }
        static public float Max(float x1, float x2) {
            return Mathf.Max(x1, x2);
        }
        static public int Limit(int x, int Min, int Max) {
            return Mathf.Clamp(x, Min, Max);
        }
        static public uint Limit(uint x, uint Min, uint Max) {
            uint q = (Min >= x) ? Min : x;
            return (q >= Max) ? Max : q;
        }
        static public float Limit(float x, float Min, float Max) {
            return Mathf.Clamp(x, Min, Max);
        }
        static public int Mod(int x, int y) {
            return (x % y);
        }
        static public uint Mod(uint x, uint y) {
            return (x % y);
        }
        static public float Mod(float x, float y) {
            return (x % y);
        }
        /// <summary>
        /// Max is exclusive, and an empty or inverted range returns Min. The remainder can be
        /// negative, so it is shifted up by one range: Wrap(-1, 0, 5) gives 4 and Wrap(7, 2, 5)
        /// gives 4.
        /// </summary>
        static public int Wrap(int x, int Min, int Max) {
            if (Min >= Max) {
                return Min;
            } else {
                int r = (Max - Min);
                int f = (Mod(x - Min, r));
                if (f < 0) {
                    f = f + r;
                }
                return (f + Min);
            }
        }
        /// <summary>
        /// Halves round away from zero because ±0.5 is added before the value is truncated.
        /// Round(-1.25f, 1) gives -13 / 10 = -1.3. A Precision of zero or less leaves pr at 1.
        /// </summary>
        static public float Round(float Num, int Precision) {
            // The extreme values are returned as they are instead of being scaled.
            if (Num == float.MaxValue || Num == float.MinValue) {
                return Num;
            } else {
                float pr = 1.0f;
                for (int i = 0; i < Precision; ++i) {
                    pr *= 10.0f;
                }
                if (Num > 0.0f) {
                    return ((float) System.Math.Truncate((Num * pr)+0.5f)) / pr;
                } else {
                    return ((float) System.Math.Truncate((Num * pr)-0.5f)) / pr;
                }
            }
        }
        /// <summary>
        /// A non-positive interval leaves val untouched. Mathf.Round sends halves to the even
        /// integer, so Snap(5, 2) gives 4.
        /// </summary>
        static public float Snap(float val, float interval) {
            if (interval > 0) {
                val = Mathf.Round(val/interval) * interval;
            }
            return val;
        }
        /// <summary>
        /// This counts the set bits of the 32-bit two's-complement pattern, so -1 gives 32. The
        /// masks clear the sign-extended bits from the right shifts, and the top byte of the final
        /// product holds the total.
        /// </summary>
        static public int NumberOfBitsSet(int val) {
            val -= (val >> 1) & 0x55555555;
            val = (val & 0x33333333) + ((val >> 2) & 0x33333333);
            return (((val + (val >> 4)) & 0xF0F0F0F) * 0x1010101) >> 24;

        }

        /// <summary>
        /// Returns the magnitude of the X and Y only components of the vector.
        /// </summary>
        public static float magnitudeXY(this Vector3 v) {
            // Vector3 is a struct, so zeroing this copy leaves the caller's vector unchanged.
            Vector3 vec = v;
            vec.z = 0;
            return vec.magnitude;
        }
        /// <summary>
        /// Returns the magnitude of the X and Z only components of the vector, ignoring Y.
        /// </summary>
        public static float magnitudeXZ(this Vector3 v) {
            Vector3 vec = v;
            vec.y = 0;
            return vec.magnitude;
        }
        /// <summary>
        /// Returns the magnitude of the Y and Z only components of the vector, ignoring X.
        /// </summary>
        public static float magnitudeYZ(this Vector3 v) {
            Vector3 vec = v;
            vec.x = 0;
            return vec.magnitude;
        }

        /// <summary>
        /// Returns the sqr magnitude of the X and Y only components of the vector.
        /// </summary>
        public static float sqrMagnitudeXY(this Vector3 v) {
            Vector3 vec = v;
            vec.z = 0;
            return vec.sqrMagnitude;
        }
        /// <summary>
        /// Returns the sqr magnitude of the X and Z only components of the vector, ignoring Y.
        /// </summary>
        public static float sqrMagnitudeXZ(this Vector3 v) {
            Vector3 vec = v;
            vec.y = 0;
            return vec.sqrMagnitude;
        }
        /// <summary>
        /// Returns the sqr magnitude of the Y and Z only components of the vector, ignoring X.
        /// </summary>
        public static float sqrMagnitudeYZ(this Vector3 v) {
            Vector3 vec = v;
            vec.x = 0;
            return vec.sqrMagnitude;
        }

        /// <summary>
        /// Truncates the value to the given number of decimal digits.
        /// </summary>
        public static  float Truncate(this float val, int digits)
        {
            // The arithmetic is done in double and cuts toward zero. With 2 digits, 2.789f gives
            // 2.78 and -2.789f gives -2.78.
            double pow = System.Math.Pow(10, digits);
            double tmptot = System.Math.Truncate(pow * val) / pow;
            return (float)tmptot;
        }

        public static bool IsApproximatelyIdentity(this Matrix4x4 matrix) {
            for (int i = 0; i < 4; ++i) {
                for (int j = 0; j < 4; ++j) {
                    if (i == j) {
                        // Math here is this class, so each entry goes through Round(x, 5). A
                        // diagonal entry must lie within about 0.000005 of 1, and every other
                        // entry within about 0.000005 of 0.
                        if (Math.Round(matrix[i, j], 5) != 1) { return false; }
                    } else {
                        if (Math.Round(matrix[i, j], 5) != 0) { return false; }
                    }

                }
            }
            return true;
        }
    }


}
