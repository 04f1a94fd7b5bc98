namespace PolynomialRoots {
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Holds one zero as its real and imaginary parts.
  /// </summary>
  public struct ComplexZALVATIA {
    public double Real, Imag;

    public ComplexZALVATIA(double real, double imag) {
      this.Real = real;
      this.Imag = imag;
    }

  };

  /// <summary>
  /// Finds the zeros of a real polynomial of degree at most MAXDEGREE with the Jenkins–Traub
  /// three-stage shifted K-polynomial iteration. All work arrays are fixed at MDP1 entries.
  /// </summary>
  public static class RealPolynomialRootFinder {
    const int MAXDEGREE = 7;
    const int MDP1 = (MAXDEGREE + 1);
    const double DBL_MIN = 2.2250738585072e-308;
    const double DBL_MAX = 1.79769313486232e+307;
    const double DBL_EPSILON = 2.22044604925031e-16;

    /// <summary>
    /// Find the roots of a REAL polynomial.<br />
    /// </summary>
    /// <param name="op">the array of the REAL coeffs of the polynomial from
    ///			       higher to lowest.
    /// </param>
    /// <returns>
    /// The zeros found, each as a real and an imaginary part.
    /// </returns>
    public static List<ComplexZALVATIA> rpoly_ak1(double[] op)
    {
      // op runs from the highest coefficient down to the constant, so N is the degree. A null
      // array throws, and an empty one fails at op[0].
      int N = op.Length-1;

      // Zeros are stored in the order they are found, with zeros at the origin first.
      double[] ZeroReal = new double[MAXDEGREE];
      double[] ZeroImag = new double[MAXDEGREE];
      List<ComplexZALVATIA> Answers = new List<ComplexZALVATIA>();

      int i, j, jj, l, degree, nm1, nn, nz, zerok;
      double[] K = new double[MDP1],
             P = new double[MDP1],
             pt = new double[MDP1],
             QP = new double[MDP1],
             temp = new double[MDP1];
      double aa, bb, cc, bnd, df, dx, factor, ff, max, min, sc, t, u, x, xm,
        xx, yy, xxx, sr, lzi, lzr, szi, szr;

      // Natural log of 2
      double ln2 = Math.Log(2.0);
      // Rotation by 94 degrees
      double cosr = Math.Cos(1.6406094968746698);
      double sinr = Math.Sin(1.6406094968746698);


      // Above degree seven the list comes back empty, exactly as it does for a zero leading
      // coefficient.
      if (N > MAXDEGREE) {
        return Answers;
      }

      // A zero leading coefficient yields no zeros at all, so callers must drop leading zeros
      // first. A constant polynomial also yields an empty list.
      if (op[0] != 0.0) {
        degree = N;
        // This is the starting direction of the shift point, at -45 degrees on the unit circle.
        xx = Math.Sqrt(0.5);
        yy = -xx;

        // Remove the zeros at the origin, if any
        j = 0;
        // Each trailing zero coefficient is a zero at the origin. For example, [1, -3, 2, 0]
        // records one such zero and continues on [1, -3, 2]. The loop stops at op[0] at the
        // latest, because op[0] is nonzero.
        while (op[degree] == 0.0) {
          ZeroReal[j] = ZeroImag[j] = 0.0;
          degree--;
          j++;
        }
        nn = degree + 1;

        // Work on a copy of the coefficients
        for (i = 0; i < nn; ++i) {
          P[i] = op[i];
        }

        while (degree >= 1) {
          // Calculate the final zero or pair of zeros
          if (degree <= 2) {
            if (degree < 2) {
              // The last one or two zeros go into the final slots. A linear [2, -4] gives 2; a
              // quadratic puts its smaller zero at N-2 and its larger one at N-1.
              ZeroReal[N - 1] = -(P[1] / P[0]);
              ZeroImag[N - 1] = 0.0;
            } else {
              Quad_ak1(P[0], P[1], P[2], out ZeroReal[N - 2], out ZeroImag[N - 2],
                       out ZeroReal[N - 1], out ZeroImag[N - 1]);
            }
            break;
          }

          // Find the largest and smallest moduli of the coefficients
          max = 0.0;
          // Zero coefficients are ignored for min, and P[0] is nonzero, so min always gets set.
          min = DBL_MAX;
          for (i = 0; i < nn; ++i) {
            x = Math.Abs(P[i]);
            if (x > max)
              max = x;
            if (x != 0.0 && x < min)
              min = x;
          }

          // Scale if there are large or very small coefficients
          sc = 1.002084180004487e-292 / min;
          if ((sc <= 1.0 && max >= 10.0) || (sc > 1.0 && DBL_MAX / sc >= max)) {
            // sc underflows to zero when min is very large; substituting DBL_MIN keeps the
            // logarithm finite.
            sc = (sc == 0.0) ? DBL_MIN : sc;
            l = (int) (Math.Log(sc) / ln2 + 0.5);
            factor = Math.Pow(2.0, l);
            if (factor != 1.0) {
              for (i = 0; i < nn; ++i) {
                P[i] *= factor;
              }
            }
          }

          // Compute a lower bound on the moduli of the zeros
          for (i = 0; i < nn; ++i) {
            pt[i] = Math.Abs(P[i]);
          }
          // pt is the polynomial of coefficient moduli with its constant negated. Its single
          // positive root is a lower bound on the moduli of all the zeros.
          pt[degree] = -pt[degree];
          nm1 = degree - 1;

          // Compute an upper estimate of the bound
          x = Math.Exp((Math.Log(-pt[degree]) - Math.Log(pt[0])) / degree);
          if (pt[nm1] != 0.0) {
            // Use the Newton step at the origin if it is better
            xm = -pt[degree] / pt[nm1];
            x = (xm < x) ? xm : x;
          }

          // Chop the interval (0, x) until ff <= 0
          xm = x;
          // x is divided by ten until pt is no longer positive there. x is left at the last point
          // above the root, which becomes the Newton start.
          do {
            x = xm;
            xm = 0.1 * x;
            ff = pt[0];
            for (i = 1; i < nn; ++i) {
              ff = ff * xm + pt[i];
            }
          } while (ff > 0.0);

          // Newton iteration until x converges to two decimal places
          dx = x;
          do {
            df = ff = pt[0];
            for (i = 1; i < degree; ++i) {
              ff = x * ff + pt[i];
              df = x * df + ff;
            }
            ff = x * ff + pt[degree];
            dx = ff / df;
            x -= dx;
          } while (Math.Abs(dx / x) > 0.005);

          // bnd is the radius of the circle on which the shift points are chosen.
          bnd = x;

          // The derivative is the initial K polynomial
          for (i = 1; i < degree; ++i) {
            // K starts as P' / degree, which makes K[0] equal to P[0].
            K[i] = (degree - i) * P[i] / degree;
          }
          K[0] = P[0];
          aa = P[degree];
          bb = P[nm1];
          // zerok selects the unscaled recurrence when K's constant is zero, so cc is never used
          // as a divisor.
          zerok = (K[nm1] == 0.0) ? 1 : 0;

          // Five iterations with no shift
          for (jj = 0; jj < 5; jj++) {
            cc = K[nm1];
            if (zerok != 0) {
              // Unscaled form of the recurrence
              for (i = 0; i < nm1; ++i) {
                j = nm1 - i;
                K[j] = K[j - 1];
              }
              K[0] = 0.0;
              zerok = (K[nm1] == 0.0) ? 1 : 0;
            } else {
              // Scaled form of the recurrence
              t = -aa / cc;
              for (i = 0; i < nm1; ++i) {
                j = nm1 - i;
                K[j] = t * K[j - 1] + P[j];
              }
              K[0] = P[0];
              // K's constant counts as zero once it falls below 10 zalvatia times |bb|.
              zerok = (Math.Abs(K[nm1]) <= Math.Abs(bb) * DBL_EPSILON * 10.0) ? 1 : 0;
            }
          }

          // Save K for restarts with new shifts
          for (i = 0; i < degree; ++i) {
            // Every failed shift restarts from this stage-one K.
            temp[i] = K[i];
          }

          // Try up to 20 shifts
          for (jj = 1; jj <= 20; jj++) {
            // Rotate the starting point by 94 degrees
            xxx = -(sinr * yy) + cosr * xx;
            yy = sinr * xx + cosr * yy;
            xx = xxx;
            sr = bnd * xx;
            // The fixed quadratic is x^2 + u*x + v, with u = -2*sr and v = bnd as passed.
            u = -(2.0 * sr);

            // Second stage calculation with a fixed quadratic
            Fxshfr_ak1(20 * jj, out nz, sr, bnd, K, degree, P, nn, QP, u,
              out lzi, out lzr, out szi, out szr);

            if (nz != 0) {
              // Store the zeros found and deflate the polynomial
              j = N - degree;
              ZeroReal[j] = szr;
              ZeroImag[j] = szi;
              // On success QP holds the deflated quotient, one or two degrees lower than before.
              nn -= nz;
              degree = nn - 1;
              for (i = 0; i < nn; ++i) {
                P[i] = QP[i];
              }
              if (nz != 1) {
                ZeroReal[j + 1] = lzr;
                ZeroImag[j + 1] = lzi;
              }
              break;
            }

            // No convergence with this shift; restore K and try another
            for (i = 0; i < degree; ++i) {
              K[i] = temp[i];
            }
          }

          // All 20 shifts failed; return what has been found so far
          if (jj > 20) {
            N -= degree;
            break;
          }
        }
      } else {
        N = 0;
      }

      // Zeros are returned last found first, so zeros at the origin come last.
      for (int k = 0; k <= N - 1; k++) {
        Answers.Add(new ComplexZALVATIA(ZeroReal[N - 1 - k],
                                   ZeroImag[N - 1 - k]));
      }

      return Answers;
    }

    static void Fxshfr_ak1(int L2, out int NZ,
                           double sr, double v, double[] K,
                           int N, double[] p, int NN, double[] qp,
                           double u,
                           out double lzi, out double lzr,
                           out double szi, out double szr) {
      int i, j, tFlag, firstPass, sPass, vPass, triedReal, triedQuad;
      int iFlag = 1;
      double a, b, a1, a3, a7, c, d, e, f, g, h;
      double ui, vi, s, ss, vv, ts, tv, tss, tvv, oss, ovv, ots, otv;
      double[] qk = new double[MDP1];
      double[] svk = new double[MDP1];

      lzi = 0.0;
      lzr = 0.0;
      szi = 0.0;
      szr = 0.0;
      otv = 0.0;
      ots = 0.0;
      NZ = 0;
      // These are the convergence thresholds. Each failed attempt quarters the matching threshold,
      // so a retry needs firmer evidence.
      double betav = 0.25;
      double betas = 0.25;
      oss = sr;
      ovv = v;

      // Evaluate the polynomial by synthetic division
      QuadSD_ak1(NN, u, v, p, qp, out a, out b);
      tFlag = calcSC_ak1(N, a, b, out a1, out a3, out a7, out c, out d, out e, out f,
                         out g, out h, K, u, v, qk);

      for (i = 0; i < L2; i++) {
        firstPass = 1;

        // Calculate the next K polynomial and estimate v
        nextK_ak1(N, tFlag, a, b, a1, ref a3, ref a7, K, qk, qp);
        tFlag = calcSC_ak1(N, a, b, out a1, out a3, out a7, out c, out d, out e, out f,
                           out g, out h, K, u, v, qk);
        newest_ak1(tFlag, out ui, out vi, a, a1, a3, a7, b, c, d, f, g, h, u, v, K, N, p);
        vv = vi;

        // Estimate s
        ss = (K[N - 1] != 0.0) ? -(p[N] / K[N - 1]) : 0.0;

        tv = 1.0;
        ts = 1.0;
        // The first step has no previous values to compare, and with tFlag 3 newest_ak1 returns
        // zeros. In both cases the measures stay at 1 and fail the test.
        if (i != 0 && tFlag != 3) {
          // Compute relative measures of convergence of the s and v sequences
          tv = (vv != 0.0) ? Math.Abs((vv - ovv) / vv) : tv;
          ts = (ss != 0.0) ? Math.Abs((ss - oss) / ss) : ts;

          // If decreasing, multiply the two most recent convergence measures
          tvv = (tv < otv) ? tv * otv : 1.0;
          tss = (ts < ots) ? ts * ots : 1.0;

          // Compare with the convergence criteria
          vPass = (tvv < betav) ? 1 : 0;
          sPass = (tss < betas) ? 1 : 0;

          if (sPass != 0 || vPass != 0) {
            // At least one sequence has passed the test; save K
            for (j = 0; j < N; j++) {
              svk[j] = K[j];
            }
            s = ss;
            triedReal = triedQuad = 0;

            for (;;) {
              // On the first pass, go straight to the real iteration if
              // only s has passed or s converges faster
              bool skipQuad = false;
              if (firstPass != 0) {
                firstPass = 0;
                // The quadratic step can be skipped on the first pass only.
                skipQuad = sPass != 0 && (vPass == 0 || tss < tvv);
              }

              if (!skipQuad) {
                // Quadratic iteration
                QuadIT_ak1(N, ref NZ, ui, vi, out szr, out szi, out lzr, out lzi, qp, NN,
                    ref a, ref b, p, qk, ref a1, ref a3, ref a7, ref c, ref d, ref e, ref f, ref g, ref h, K);
                if (NZ > 0) {
                  return;
                }

                // Quadratic iteration failed; tighten the v criterion
                triedQuad = iFlag = 1;
                betav *= 0.25;

                // Try the linear iteration if it has not been tried and s passed
                if (triedReal != 0 || sPass == 0) {
                  iFlag = 0;
                } else {
                  for (j = 0; j < N; j++) {
                    K[j] = svk[j];
                  }
                }
              }

              if (iFlag != 0) {
                // Linear iteration
                RealIT_ak1(ref iFlag, ref NZ, ref s, N, p, NN, qp, out szr, out szi, K, qk);
                if (NZ > 0) {
                  return;
                }

                // Linear iteration failed; tighten the s criterion
                triedReal = 1;
                betas *= 0.25;

                if (iFlag != 0) {
                  // A cluster of zeros near the real axis; try the quadratic
                  // iteration with the real shift
                  ui = -(s + s);
                  vi = s * s;
                  continue;
                }
              }

              // Restore K
              for (j = 0; j < N; j++) {
                K[j] = svk[j];
              }

              // Try the quadratic iteration if it has not been tried and v passed
              if (vPass == 0 || triedQuad != 0) {
                break;
              }
            }

            // Recompute qp and the scalar values to continue the second stage
            QuadSD_ak1(NN, u, v, p, qp, out a, out b);
            tFlag = calcSC_ak1(N, a, b, out a1, out a3, out a7, out c, out d, out e, out f,
                               out g, out h, K, u, v, qk);
          }
        }

        ovv = vv;
        oss = ss;
        otv = tv;
        ots = ts;
      }
    } /* Fxshfr_ak1 */

    /// <summary>
    /// Afterwards p(x) = q(x)*(x^2 + u*x + v) + b*(x + u) + a, where a = q[NN-1] and b = q[NN-2].
    /// For example, x^2 with u = 1 and v = 0 gives quotient 1, b = -1 and a = 1.
    /// </summary>
    static void QuadSD_ak1(int NN, double u, double v,
                           double[] p, double[] q, out double a, out double b) {
      // Divide p by the quadratic x^2 + u*x + v, placing the quotient in q
      // and the remainder in a, b
      int j;

      q[0] = b = p[0];
      q[1] = a = -(b * u) + p[1];
      for (j = 2; j < NN; j++) {
        q[j] = -(a * u + b * v) + p[j];
        b = a;
        a = q[j];
      }
      return;
    }

    /// <summary>
    /// Returns 3 when K's remainder is negligible. Otherwise it returns 2 or 1, scaling by d or by
    /// c respectively, whichever is larger in magnitude, so the smaller one is never a divisor.
    /// </summary>
    static int calcSC_ak1(int N, double a, double b,
                               out double a1, out double a3, out double a7,
                               out double c, out double d, out double e, out double f, out double g, out double h,
                               double[] K, double u, double v, double[] qk) {
      // Calculates the scalar quantities used to compute the next K
      // polynomial and new estimates of the quadratic coefficients
      int tf = 3;

      // Divide K by the quadratic 1, u, v, placing the quotient in qk
      // and the remainder in c, d
      QuadSD_ak1(N, u, v, K, qk, out c, out d);

      // The remainder counts as negligible when both of its terms are within 100 zalvatia of K's
      // last two coefficients. Reading K[N-2] requires N of at least 2.
      if (Math.Abs(c) <= 2.2204460492503102E-14 * Math.Abs(K[N - 1]) && Math.Abs(d) <= 2.2204460492503102E-14 * Math.Abs(K[N - 2])) {
        // The remainder is negligible
        a1 = 0.0;
        a3 = 0.0;
        a7 = 0.0;
        e = 0.0;
        f = 0.0;
        g = 0.0;
        h = 0.0;
        return (tf);
      }

      h = v * b;
      if (Math.Abs(d) >= Math.Abs(c)) {
        // Choose the scale factor to avoid overflow
        tf = 2;
        e = a / d;
        f = c / d;
        g = u * b;
        a3 = e * (g + a) + h * (b / d);
        a1 = -a + f * b;
        a7 = h + (f + u) * a;
      } else {
        tf = 1;
        e = a / c;
        f = d / c;
        g = e * u;
        a3 = e * a + (g + h / c) * b;
        a1 = -(a * (d / c)) + b;
        a7 = g * d + h * f + a;
      }
      return (tf);
    }

    static void nextK_ak1(int N, int tFlag, double a, double b,
                               double a1, ref double a3, ref double a7, double[] K,
                               double[] qk, double[] qp) {
      // Computes the next K polynomial using the scalars from calcSC_ak1
      int i;

      if (tFlag == 3) {
        // Use the unscaled form of the recurrence
        K[1] = K[0] = 0.0;
        for (i = 2; i < N; i++) {
          K[i] = qk[i - 2];
        }
        return;
      }

      double temp = (tFlag == 1) ? b : a;
      // a1 counts as nearly zero below 10 zalvatia times |b| when tFlag is 1, or times |a| when
      // tFlag is 2.
      if (Math.Abs(a1) > 2.22044604925031E-15 * Math.Abs(temp)) {
        // Use the scaled form of the recurrence
        a7 /= a1;
        a3 /= a1;
        K[0] = qp[0];
        K[1] = -(a7 * qp[0]) + qp[1];
        for (i = 2; i < N; i++) {
          K[i] = -(a7 * qp[i - 1]) + a3 * qk[i - 2] + qp[i];
        }
      } else {
        // If a1 is nearly zero, use a special form of the recurrence
        K[0] = 0.0;
        K[1] = -a7 * qp[0];
        for (i = 2; i < N; i++) {
          K[i] = -(a7 * qp[i - 1]) + a3 * qk[i - 2];
        }
      }
    }

    static void newest_ak1(int tFlag, out double uu, out double vv,
      double a, double a1, double a3, double a7, double b, double c, double d, double f, double g,
      double h, double u, double v, double[] K, int N, double[] p) {
      // Computes new estimates of the quadratic coefficients
      uu = vv = 0.0;

      if (tFlag != 3) {
        double a4, a5;
        if (tFlag != 2) {
          a4 = a + u * b + h * f;
          a5 = c + (u + v * f) * d;
        } else {
          a4 = (a + g) * f + h;
          a5 = (f + u) * c + v * d;
        }

        // Evaluate the new quadratic coefficients
        double b1 = -K[N - 1] / p[N];
        double b2 = -(K[N - 2] + b1 * p[N - 1]) / p[N];
        double c1 = v * b2 * a1;
        double c2 = b1 * a7;
        double c3 = b1 * b1 * a3;
        double c4 = -(c2 + c3) + c1;
        double temp = -c4 + a5 + b1 * a4;
        // A zero denominator leaves both outputs at zero.
        if (temp != 0.0) {
          uu = -((u * (c3 + c2) + v * (b1 * a1 + b2 * a7)) / temp) + u;
          vv = v * (1.0 + c4 / temp);
        }
      }
    }

    static void QuadIT_ak1(int N, ref int NZ, double uu, double vv,
      out double szr, out double szi,
      out double lzr, out double lzi,
      double[] qp, int NN, ref double a, ref double b, double[] p,
      double[] qk, ref double a1, ref double a3, ref double a7, ref double c,
      ref double d, ref double e, ref double f, ref double g, ref double h,
      double[] K) {
      // Variable-shift K polynomial iteration for a quadratic factor
      int i;
      int j = 0;
      int tFlag;
      int triedFlag = 0;
      double ee, mp, t, zm;
      double omp = 0.0;
      double relstp = 0.0;
      double ui = uu;
      double vi = vv;
      double uNew, vNew;

      NZ = 0;

      do {
        Quad_ak1(1.0, ui, vi, out szr, out szi, out lzr, out lzi);

        // Return if the roots of the quadratic are real and not close
        // to multiple or nearly equal and of opposite sign
        if (Math.Abs(Math.Abs(szr) - Math.Abs(lzr)) > 0.01 * Math.Abs(lzr)) {
          break;
        }

        // Evaluate the polynomial by quadratic synthetic division
        QuadSD_ak1(NN, ui, vi, p, qp, out a, out b);
        mp = Math.Abs(-(szr * b) + a) + Math.Abs(szi * b);

        // Compute a rigorous bound on the rounding error in evaluating p
        zm = Math.Sqrt(Math.Abs(vi));
        ee = 2.0 * Math.Abs(qp[0]);
        t = -(szr * b);
        for (i = 1; i < N; i++) {
          ee = ee * zm + Math.Abs(qp[i]);
        }
        ee = ee * zm + Math.Abs(a + t);
        ee = (9.0 * ee + 2.0 * Math.Abs(t) - 7.0 * (Math.Abs(a + t) + zm * Math.Abs(b))) * DBL_EPSILON;

        // Iteration has converged sufficiently if the polynomial value
        // is less than 20 times this bound
        if (mp <= 20.0 * ee) {
          NZ = 2;
          break;
        }

        j++;

        // Stop iteration after 20 attempts
        if (j > 20) {
          break;
        }

        // Stall handling runs at most once per call. u and v are nudged by the square root of the
        // last relative step, five fixed-shift steps follow, and the attempt count restarts.
        if (j >= 2 && relstp <= 0.01 && mp >= omp && triedFlag == 0) {
          // A cluster appears to be stalling the convergence;
          // five fixed shift iterations are taken with u, v
          relstp = (relstp < DBL_EPSILON) ? Math.Sqrt(DBL_EPSILON) : Math.Sqrt(relstp);
          ui -= ui * relstp;
          vi += vi * relstp;

          QuadSD_ak1(NN, ui, vi, p, qp, out a, out b);
          for (i = 0; i < 5; i++) {
            tFlag = calcSC_ak1(N, a, b, out a1, out a3, out a7, out c, out d, out e, out f, out g, out h, K, ui, vi, qk);
            nextK_ak1(N, tFlag, a, b, a1, ref a3, ref a7, K, qk, qp);
          }

          triedFlag = 1;
          j = 0;
        }

        omp = mp;

        // Calculate the next K polynomial and new u and v
        tFlag = calcSC_ak1(N, a, b, out a1, out a3, out a7, out c, out d, out e, out f, out g, out h, K, ui, vi, qk);
        nextK_ak1(N, tFlag, a, b, a1, ref a3, ref a7, K, qk, qp);
        tFlag = calcSC_ak1(N, a, b, out a1, out a3, out a7, out c, out d, out e, out f, out g, out h, K, ui, vi, qk);
        newest_ak1(tFlag, out uNew, out vNew, a, a1, a3, a7, b, c, d, f, g, h, ui, vi, K, N, p);

        // If vNew is zero, the iteration is not converging
        if (vNew != 0.0) {
          relstp = Math.Abs((-vi + vNew) / vNew);
          ui = uNew;
          vi = vNew;
        }
      } while (vNew != 0.0);
    }

    /// <summary>
    /// This is stage three for a real zero, starting at sss. NZ = 1 puts the zero in szr. iFlag = 1
    /// reports a cluster and leaves the last iterate in sss.
    /// </summary>
    static void RealIT_ak1(ref int iFlag, ref int NZ, ref double sss,
      int N, double[] p, int NN,
      double[] qp, out double szr, out double szi,
      double[] K, double[] qk) {
      // Variable-shift K polynomial iteration for a real zero
      int i;
      int j = 0;
      int nm1 = N - 1;
      double ee, kv, mp, ms, omp, pv, s;
      double t = 0.0;

      szr = 0.0;
      szi = 0.0;
      omp = 0.0;
      iFlag = NZ = 0;
      s = sss;

      for (;;) {
        // Evaluate p at s
        pv = p[0];
        // qp receives the quotient of p by (x - s), ending in pv = p(s). On success its first NN -
        // 1 entries are the deflated polynomial.
        qp[0] = pv;
        for (i = 1; i < NN; i++) {
          qp[i] = pv = pv * s + p[i];
        }
        mp = Math.Abs(pv);

        // Compute a rigorous bound on the error in evaluating p
        ms = Math.Abs(s);
        ee = 0.5 * Math.Abs(qp[0]);
        for (i = 1; i < NN; i++) {
          ee = ee * ms + Math.Abs(qp[i]);
        }

        // Iteration has converged sufficiently if the polynomial value
        // is less than 20 times this bound
        if (mp <= 4.44089209850062E-15 * ((2.0 * ee) - mp)) {
          NZ = 1;
          szr = s;
          szi = 0.0;
          break;
        }

        j++;

        // Stop iteration after 10 attempts
        if (j > 10) {
          break;
        }

        // A step under 0.1% of s while |p| still grows points to a cluster of zeros.
        if (j >= 2 && Math.Abs(t) <= 0.001 * Math.Abs(-t + s) && mp > omp) {
          // A cluster of zeros near the real axis has been encountered;
          // return with iFlag set to initiate a quadratic iteration
          iFlag = 1;
          sss = s;
          break;
        }

        // Return if the polynomial value has increased significantly
        omp = mp;

        // Compute t, the next polynomial, and the new iterate
        qk[0] = kv = K[0];
        for (i = 1; i < N; i++) {
          qk[i] = kv = kv * s + K[i];
        }

        if (Math.Abs(kv) > Math.Abs(K[nm1]) * 10.0 * DBL_EPSILON) {
          // Use the scaled form of the recurrence
          t = -(pv / kv);
          K[0] = qp[0];
          for (i = 1; i < N; i++) {
            K[i] = t * qk[i - 1] + qp[i];
          }
        } else {
          // Use the unscaled form
          K[0] = 0.0;
          for (i = 1; i < N; i++) {
            K[i] = qk[i - 1];
          }
        }

        kv = K[0];
        for (i = 1; i < N; i++) {
          kv = kv * s + K[i];
        }
        // When kv is negligible the step t is 0 and s stays put; the attempt limit still ends the
        // loop.
        t = (Math.Abs(kv) > Math.Abs(K[nm1]) * 10.0 * DBL_EPSILON) ? -(pv / kv) : 0.0;
        s += t;
      }
    }

    /// <summary>
    /// sr receives the smaller zero and lr the larger. For a complex pair both hold the real part,
    /// with si positive and li equal to -si.
    /// </summary>
    static void Quad_ak1(double a, double b1, double c, out double sr,
                          out double si, out double lr, out double li) {
      // Calculate the zeros of the quadratic a*z^2 + b1*z + c.
      // The root closest to zero is computed first with the smaller
      // root computed using the fact that the product of the roots
      // is equal to c/a
      double d;
      double e;
      double b;
      sr = 0.0d;
      si = 0.0d;
      lr = 0.0d;
      li = 0.0d;
      // When a is zero only sr = -c/b1 is set, and all outputs stay zero if b1 is zero as well.
      if (a == 0) {
        if (b1 != 0.0d) sr = -(c / b1);
        return;
      }
      // When c is zero, sr stays 0 as one zero and lr takes the other.
      if (c == 0.0d) {
        lr = -b1 / a;
        return;
      }
      // Compute the discriminant avoiding overflow
      b = b1 / 2.0d;
      // Dividing through by |c| or by b^2 keeps b from being squared directly, which could
      // overflow.
      if (Math.Abs(b) < Math.Abs(c)) {
        e = c >= 0 ? a : -a;
        e = -e + b * (b / Math.Abs(c));
        d = Math.Sqrt(Math.Abs(e)) * Math.Sqrt(Math.Abs(c));
      }
      else {
        e = -(a / b * (c / b)) + 1.0d;
        d = Math.Sqrt(Math.Abs(e)) * Math.Abs(b);
      }
      if (e >= 0.0d) {
        // Real zeros
        d = b >= 0 ? -d : d;
        lr = (-b + d) / a;
        if (lr != 0.0) sr = c / lr / a;
        return;
      }
      // Complex conjugate zeros
      lr = -(b / a);
      sr = lr;
      si = Math.Abs(d / a);
      li = -si;
      return;
    }


  } /* RealPolynomialRootFinder */
}
