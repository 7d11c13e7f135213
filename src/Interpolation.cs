/*
 * Moves a point along a chain of cubic Bézier segments through the given dots, one frame at a
 * time, and exposes the position and the first and second derivatives through read-only
 * properties. StartInterpolating checks the input and restarts the FullSpline coroutine.
 * FullSpline places two control points between each pair of dots. It then walks each segment,
 * turning that segment's speed into a step of the curve parameter. isActiv is true while the walk
 * runs.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class Interpolation : MonoBehaviour
{
    //position
    public Vector3 CurentPosition { get; private set; }
    //speed of current
    public Vector3 CurentSpeed { get; private set; }
    //acceliration
    public Vector3 CurentAcceliration { get; private set; }
    public bool isActiv { get; private set; }
    public bool StartInterpolating(Vector3[] dots, float[] speeds)
    {
        // Stops a walk that is still running, so two walks never drive the same properties;
        // isActiv is cleared here because the stopped coroutine cannot clear it.
        StopAllCoroutines();
        isActiv = false;
        if((dots == null) || (speeds == null)) return false;
        if(dots.Length<3) return false;
        // Each of the dots.Length - 1 segments needs its own speed: 4 dots need at least 3 speeds.
        if(speeds.Length+2<=dots.Length) return false;
        foreach(float x in speeds)
        {
            // The walk multiplies and divides by these speeds, so values at or near zero are
            // rejected.
            if(x<0.000001f) return false;
        }
        StartCoroutine(FullSpline(dots, speeds));
        return true;
    }

    private IEnumerator FullSpline(Vector3[] dots, float[] speeds)
    {
        isActiv = true;

        // Dots sit at every third index with two control points between each pair, so n dots give
        // 3n - 2 entries; 4 dots give 10.
        Vector3[] AllDots = new Vector3[dots.Length * 3 - 2];

        for (int i = 0; i < dots.Length; i++)
        {
            AllDots[i * 3] = dots[i];
        }

        float oldLength = (dots[1] - dots[0]).magnitude;

        for (int i = 1; i < dots.Length - 1; ++i)
        {
            float curLength = (dots[i + 1] - dots[i]).magnitude;
            // Both handles lie along the line from the previous dot to the next one, and their
            // lengths follow the neighbouring segment lengths: lengths 1 and 3 give handles of 1/8
            // and 3/8 of that line.
            float lengthCord = (oldLength + curLength) * 2;
            Vector3 directionDot = dots[i + 1] - dots[i - 1];

            AllDots[i * 3 - 1] = dots[i] - (oldLength / lengthCord) * directionDot;
            AllDots[i * 3 + 1] = dots[i] + (curLength / lengthCord) * directionDot;

            oldLength = curLength;
        }

        // On an open path the end handles coincide with the endpoints. When the first and last
        // dots are equal, the joint is treated like an inner dot, with dots[Length-2] as its
        // previous neighbour, so the loop closes smoothly.
        if (dots[0] != dots[dots.Length - 1])
        {
            AllDots[1] = dots[0];
            AllDots[AllDots.Length - 2] = dots[dots.Length - 1];
        }
        else
        {

            float curLength = (dots[1] - dots[0]).magnitude;
            float lengthCord = (oldLength + curLength) * 2;
            Vector3 directionDot = dots[1] - dots[dots.Length - 2];

            AllDots[AllDots.Length - 2] = dots[0] - (oldLength / lengthCord) * directionDot;
            AllDots[1] = dots[0] + (curLength / lengthCord) * directionDot;
        }

        CurentPosition = AllDots[0];

        yield return null;

        // The first segment starts at t = 0.005 times its speed. Each later segment starts at (1 -
        // t) / previous speed times its own speed, which is 0 when the previous segment ended
        // clamped at t = 1.
        float over = 0.005f;

        for (int i = 0, j = 0; i < dots.Length - 1; i++)
        {
            float t = over * speeds[i];
            Vector3[] coef = CalculateCoefficientsForLerp(AllDots[j], AllDots[j + 1], AllDots[j + 2], AllDots[j + 3]);
            
            while (t < 1)
            {
                // A paused frame (deltaTime 0) changes nothing but still yields.
                if (Time.deltaTime > 0)
                {
                    CurentSpeed = CubeLerpFirstDerivative(coef, t);
                    CurentAcceliration = CubeLerpSecondDerivative(coef, t);
                    float velMag = CurentSpeed.magnitude;
                    if (velMag != 0)
                    {
                         // Dividing the distance for this frame by the derivative's length gives
                         // the parameter step: speed 2, deltaTime 0.02 and a derivative of length
                         // 4 give t += 0.01.
                         t += (Time.deltaTime * speeds[i]) / velMag;
                    }
                    else
                    {

                        // Where the derivative is zero, a step is estimated per axis from coef[0]
                        // and coef[1], and the smallest of the three is used.
                        var deltaTS = -5 * coef[1] / 3 + new Vector3(3, 3, 3) * Mathf.Sqrt(Time.deltaTime * speeds[i]);
                        deltaTS = new Vector3(deltaTS.x/coef[0].x, deltaTS.y/coef[0].y, deltaTS.z/coef[0].z);
                        t += Mathf.Min(new[]{ deltaTS.x, deltaTS.y, deltaTS.z });
                    }
                    // The clamp keeps the last position of a segment at its end dot rather than
                    // beyond it.
                    if(t>1) t = 1;
                    CurentPosition = CubeLerp(coef, t);
                }
                yield return null;
            }

            // Snaps exactly to the segment's end dot, then j moves on to the next group of four
            // control points.
            CurentPosition = AllDots[j+3];
            over = (1 - t) / speeds[i];
            j += 3;
        }

        // Holds the final dot for one more frame before isActiv turns false.
        yield return null;

        isActiv = false;
    }

    /// <summary>
    /// Recomputes the coefficients on every call; the walk uses the array overload so it computes
    /// them only once per segment.
    /// </summary>
    private static Vector3 CubeLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D, float t)
    {
        Vector3[] Coeff = CalculateCoefficientsForLerp(A, B, C, D);
        return CubeLerp(Coeff, t);
    }

    /// <summary>
    /// Expands the Bézier with control points A to D into the power form c0·t³ + c1·t² + c2·t + c3,
    /// which all three evaluators below share.
    /// </summary>
    private static Vector3[] CalculateCoefficientsForLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
    {
        Vector3[] Coeff = new Vector3[4];
        Coeff[0] = 3 * (B - C) + D - A;
        Coeff[1] = (A + C - B - B) * 3;
        Coeff[2] = 3 * (B - A);
        Coeff[3] = A;
        return Coeff;
    }

    /// <summary>
    /// 6·c0·t + 2·c1.
    /// </summary>
    private static Vector3 CubeLerpSecondDerivative(Vector3[] Coeff, float t)
    {
        Vector3 param = Coeff[0] * 6 * (t);
        param = param + Coeff[1] + Coeff[1];
        return param;
    }

    /// <summary>
    /// 3·c0·t² + 2·c1·t + c2; at t = 0 this is 3(B - A).
    /// </summary>
    private static Vector3 CubeLerpFirstDerivative(Vector3[] Coeff, float t)
    {
        Vector3 param = Coeff[0] * (t + t + t);
        param = (param + Coeff[1] + Coeff[1]) * t + Coeff[2];
        return param;
    }

    /// <summary>
    /// Horner form ((c0·t + c1)·t + c2)·t + c3, which gives A at t = 0 and D at t = 1.
    /// </summary>
    private static Vector3 CubeLerp(Vector3[] Coeff, float t)
    {
        Vector3 param = Coeff[0] * t;
        param = (param + Coeff[1]) * t;
        param = (param + Coeff[2]) * t + Coeff[3];
        return param;
    }

}
