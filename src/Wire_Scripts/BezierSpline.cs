using System;
using System.Collections.Generic;
using UnityEngine;

public static class BezierSpline {
    
    /// <summary>
    /// Builds a smooth cubic Bezier through the knots; n+1 knots give n entries in each array, one
    /// per segment. Fewer than two knots throws.
    /// </summary>
    public static void GetCurveControlPoints(IList<Vector3> knots, out Vector3[] firstControlPoints, out Vector3[] secondControlPoints) {
        if (knots == null) throw new ArgumentNullException("knots");
        int n = knots.Count - 1;
        if (n < 1) throw new ArgumentException("At least two knot points required", "knots");
        if (n==1) { // Special case: Bezier curve should be a straight line.
            // 3P1 = 2P0 + P3
            firstControlPoints = new Vector3[1];
            // Two knots give a straight line: (0,0,0) and (3,0,0) give (1,0,0) and (2,0,0).
            firstControlPoints[0] = (2*knots[0] + knots[1])/3;

            // P2 = 2P1 –P0
            secondControlPoints = new Vector3[1];
            secondControlPoints[0] = 2*firstControlPoints[0] - knots[0];
            return;
        }
        // Calculate first Bezier control points
        // Right hand side vector
        Vector3[] rhs = new Vector3[n];

        // Set right hand side X values
        for (int i = 1; i<n-1; ++i)
            rhs[i] = 4*knots[i] + 2*knots[i+1];
        rhs[0] = knots[0] + 2 * knots[1];
        rhs[n-1] = (8*knots[n-1] + knots[n])/2;
        // Get first control points
        Vector3[] x = GetFirstControlPoints(rhs);

        // Compute the second bezier control points
        firstControlPoints = new Vector3[n];
        secondControlPoints = new Vector3[n];
        for (int i = 0; i < n; ++i) {
            firstControlPoints[i] = x[i];            // First control point
            if (i < n-1) {
                secondControlPoints[i] = 2 * knots[i + 1] - x[i + 1];
            } else {
                // The last second control point sits halfway between the end knot and the last
                // first control point.
                secondControlPoints[i] = (knots[n] + x[n-1])/2;
            }
        }
    }

    /// <summary>
    /// Solves the tridiagonal system with off-diagonals 1 and diagonal 2, then 4, with 3.5 in the
    /// last row (Thomas algorithm); tmp[0] is never read.
    /// </summary>
    static Vector3[] GetFirstControlPoints(Vector3[] rhs) {
        int n = rhs.Length;
        Vector3[] x = new Vector3[n]; // Solution vector.
        float[] tmp = new float[n]; // Temp workspace.

        float b = 2;
        x[0] = rhs[0]/b;
        for (int i = 1; i<n; i++) // Decomposition and forward substitution.
        {
            tmp[i] = 1/b;
            b = (i < n - 1 ? 4.0f : 3.5f) - tmp[i];
            x[i] = (rhs[i] - x[i-1])/b;
        }
        for (int i = 1; i < n; i++)
            x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.

        return x;
    }
}
