/*
 * Shared static helpers: device orientation from accelerometer and compass readings, a Mars clock
 * computed from the current UTC time, boiling and freezing points from a table of substance
 * constants, temperature and range conversions, and per-pixel texture blending. The Mars clock is
 * a chain: CurrentTimeMillis feeds JDTT, JDTT feeds MTC, and MTC feeds LMST. CurrentMarsTime
 * formats LMST and stores its hour in marsHrs for other classes to read. Blend applies one of the
 * Get* channel functions, chosen by BlendType, to every pixel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Utilities : MonoBehaviour
{
    public Rect windowRect;

    public static Rect cameraRect;
    public static bool hiPerf;
    public static bool nodeOn;
    public static bool perfWire;
    public static bool perfEffects;
    /// <summary>
    /// Hour from the last CurrentMarsTime call, 0 to 23. Weather reads it for its day or night
    /// icon, so it changes only when CurrentMarsTime runs.
    /// </summary>
    public static float marsHrs;
    /// <summary>
    /// Keyed by lowercase name. The constructor order is heat of vaporization, reference pressure,
    /// gas constant, boiling point and freezing point. Every entry's reference pressure is 760, so
    /// pressures passed to GetBoilingPoint and GetFreezingPoint must use the same unit.
    /// </summary>
    public static Dictionary<string, nElement> elements = new Dictionary<string, nElement>()
        {
            {"water", new nElement(40680.00f, 760.00f, 8.3140f,373.00f,273.00f)},
            {"gold", new nElement(334400.00f, 760.00f, 8.3140f,3080.15f,1337.5801f)},
            {"silver", new nElement(250580.00f, 760.00f, 8.3140f,2485.15f,1235.08f)},
            {"copper", new nElement(300300.00f, 760.00f, 8.3140f,2840.15f,1356.15f)},
            {"mercury", new nElement(59229.00f, 760.00f, 8.3140f,629.73f,234.28f)},
            {"lead", new nElement(177700.00f, 760.00f, 8.3140f,2013.15f,600.65f)},
            {"iron", new nElement(349600.00f, 760.00f, 8.3140f,3023.15f,1808.15f)},
            {"platinum", new nElement(510000.00f, 760.00f, 8.3140f,4100.15f,2045.15f)},
            {"aluminium", new nElement(294000.00f, 760.00f, 8.3140f,2740.15f,933.52f)},
            {"magnesium", new nElement(127400.00f, 760.00f, 8.3140f,1380.15f,923.15f)},
            {"potassium", new nElement(79870.00f, 760.00f, 8.3140f,1047.15f,336.80f)},
            {"carbon", new nElement(355800.00f, 760.00f, 8.3140f,5100.15f,3773.15f)},
            {"diamond", new nElement(355800.00f, 760.00f, 8.3140f,4827.00f,3550.00f)},
            {"hydrogen", new nElement(449.36f, 760.00f, 8.3140f,20.280005f,14.009985f)},
            {"oxygen", new nElement(3409.90f, 760.00f, 8.3140f,90.15f,54.750008f)},
            {"radon", new nElement(16400.00f, 760.00f, 8.3140f,211.35f,202.15f)}
        };
    static readonly System.DateTime Jan1st1970 =  new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    public class nElement{
       public float heatOfVaporization;
       public float normalPressure;
       public float idealGasConstant;
       public float normalBoilingPointK;
       public float normalFreezingPointK;
       public nElement(float heat, float press, float gasC, float boil, float freeze)
       { heatOfVaporization = heat;
         normalPressure = press;
         idealGasConstant = gasC;
         normalBoilingPointK = boil;
         normalFreezingPointK = freeze;
       }
    }
    /// <summary>
    /// Builds a rotation with the remapped gravity as up. Both inputs are normalized, so only their
    /// directions count. A zero reading, or gravity parallel to the magnetic vector, makes the
    /// crosses zero and leaves LookRotation without a usable direction.
    /// </summary>
    public static Quaternion RealWorldUp (Vector3 accel, Vector3 compassRaw)
    {
        accel = accel.normalized;
        accel = new Vector3(-accel.y,accel.x,-accel.z);
        compassRaw = compassRaw.normalized;
        
        // Crossing gravity with the magnetic vector gives a horizontal east axis; crossing again
        // gives a horizontal north axis, and north crossed with up gives west.
        Vector3 East = Vector3.Cross(accel,compassRaw);
        Vector3 North = Vector3.Cross(East,accel);
        Quaternion r = Quaternion.LookRotation(Vector3.Cross(North,accel), accel);

        return r;
    }
    /// <summary>
    /// Each channel is scaled by 255, truncated and written as two uppercase hex digits: (1, 0.5,
    /// 0) gives 255, 127, 0 and so "FF7F00". Inputs from 0 to 1 give six characters.
    /// </summary>
    public static string RGBtoHex(float r, float g, float b)
    {
        string result = string.Format("{0:X2}{1:X2}{2:X2}", (int)(r*255f), (int)(g*255f), (int)(b*255f));
        return result;
    }
    public static Vector3 GetAccel()
    {
        return Input.acceleration;
    }

    public static Vector3 GetCompassRaw()
    {
        return Input.compass.rawVector;
    }

    /// <summary>
    /// Uses the same remap and axes as RealWorldUp, but looks along North instead of along the
    /// cross of North and up. The result is a quarter turn about the up axis from RealWorldUp's.
    /// </summary>
    public static Quaternion RealWorldScreenUp (Vector3 accel, Vector3 compassRaw)
    {
        accel = accel.normalized;
        accel = new Vector3(-accel.y,accel.x,-accel.z);
        compassRaw = compassRaw.normalized;
        
        Vector3 East = Vector3.Cross(accel,compassRaw);
        Vector3 North = Vector3.Cross(East,accel);
        Quaternion r = Quaternion.LookRotation(North, accel);

        return r;
    }

    public Rect GetWindowRect()
    {
        return windowRect;
    }

    /// <summary>
    /// Splits the LMST hours through a TimeSpan into zero-padded HH:MM:SS, so 14.161 h gives 14 h
    /// and 9.66 min, which becomes "14:09:39". Writing marsHrs here is a side effect that callers
    /// read right after the call.
    /// </summary>
    public static string CurrentMarsTime()
    {

       float hrs = (float)LMST();
       TimeSpan span =  TimeSpan.FromHours(hrs);
       float hour = span.Hours;
       marsHrs = hour;
       float minute = span.Minutes;
       float second = span.Seconds;
       string hr,min,sec;
           if(hour < 10f)
               {hr = "0" + hour.ToString();}
           else{hr = hour.ToString();}

           if(minute < 10f)
               {min = "0" + minute.ToString();}
           else{min = minute.ToString();}

           if(second < 10f)
               {sec = "0" + second.ToString();}
           else{sec = second.ToString();}

	   string curTime = hr + ":" + min + ":" + sec;
	   return curTime;
    }
    /// <summary>
    /// Subtracts a fixed longitude turned into hours at 15 degrees per hour (222.58 / 15 ≈ 14.839),
    /// then wraps once. For example, MTC 5.0 gives −9.839, then 14.161. MTC stays in 0 to 24, so
    /// one wrap keeps the result there too.
    /// </summary>
    public static double LMST()
    {
        double lambdaE = 222.58; //degrees
        double lmst = MTC() - ((lambdaE / 15.0));

            if(lmst < 0)
            {lmst+=24.0;}
   	            return lmst;
    }
    public static double MTC()
    {
        // Multiplication and % have equal precedence and group left to right, so the whole product
        // is reduced modulo 24. This gives hours from 0 up to 24 while the day count is positive.
        double mtc = 24.0 * ((JDTT() - 2451549.5) / 1.027491252 + 44796.0 - 0.00096) % 24.0;
        return mtc;
    }

    public static double JDTT()
    {
        // Dividing the millisecond count by 86,400,000 gives days since 1970 as a double, which is
        // then added to a fixed day number.
        double jdUtc = 2440587.5 + CurrentTimeMillis() / 86400000 ;
        double leapSeconds = 67.184;
        double jdtt = jdUtc + (leapSeconds / 86400.0);
        return jdtt;
    }

    public static double CurrentTimeMillis(){
        return (DateTime.UtcNow - Jan1st1970).TotalMilliseconds; 
    }

	/// <summary>
	/// Linear map from [oldMin, oldMax] onto [newMin, newMax]. A reversed old range flips
	/// direction, so ScaleToRange(6, 24, 0, 0, 2π) gives 0.75 × 2π. Values outside the old range
	/// extrapolate, and equal oldMin and oldMax divide by zero.
	/// </summary>
	public static float ScaleToRange(float oldValue, float oldMin, float oldMax, float newMin, float newMax)
	{
		float newValue = (((oldValue - oldMin) * (newMax - newMin)) / (oldMax - oldMin)) + newMin;
		return newValue;
	}

	/// <summary>
	/// Solves the Clausius-Clapeyron relation 1/T = 1/Tb − R·ln(P/P0)/ΔH for T in kelvin. At the
	/// reference pressure the log is 0, so the stored boiling point comes back. Water at 380 gives
	/// a log of −0.693, a denominator of −0.002823 and about 354.3 K. An unknown name throws from
	/// the dictionary indexer, and a pressure of zero or less makes the log infinite or NaN.
	/// </summary>
	public static float GetBoilingPoint(string elementName, float pressure)
	{
	   nElement thisElement = elements[elementName];
	   float boilingPointK = -1 / ((thisElement.idealGasConstant * Mathf.Log(pressure / thisElement.normalPressure) / thisElement.heatOfVaporization) - ( 1 / thisElement.normalBoilingPointK));
	   return boilingPointK;
	}

	public static float GetFreezingPoint(string elementName, float pressure)
	{
	   nElement thisElement = elements[elementName];
	   float freezingPointK = -1 / ((thisElement.idealGasConstant * Mathf.Log(pressure / thisElement.normalPressure) / thisElement.heatOfVaporization) - ( 1 / thisElement.normalFreezingPointK));
	   return freezingPointK;
	}

	public static float KtoC(float K)
	{
	  return K - 273.15f;
	}
	public static float KtoF(float K)
	{
	 return ((K - 273.15f) * 9f/5f) + 32f;
	}
	public static float CtoK(float C)
	{
	 return C + 273.15f;
	}
	public static float CtoF(float C)
	{
	  return (C * (9f/5f)) + 32f;
	}

	public static float FtoC(float F)
	{
	  return ((F - 32f) * 5f) / 9f;
	}

	public static float ConvertRange(float oldMin, float oldMax, float newMin, float newMax, float input)
	{
	 return ((input - oldMin) * (newMax - newMin) / (oldMax - oldMin)) + newMin;
	}

    public enum BlendType
        {
        	Multiply,
        	MultiplyAlpha,
        	Screen,
        	Overlay,
        	Normal,
        }
 /// <summary>
 /// Above 0.5, the top is scaled by 2(1−b) and lifted by 2b−1; otherwise it is scaled by 2b. So b
 /// 0.75 with t 0.5 gives 0.75, and b 0.25 with t 0.5 gives 0.25. Inputs in 0 to 1 keep the result
 /// in 0 to 1.
 /// </summary>
 public static float GetOverlay(float b, float t)
 {
     float r = 0;
     float c = 0;
     float d = 0;
     if(b > 0.5f)
     {
         c = (1-b)/0.5f;
         d = b - (1-b);
         r = t * c + d;
     }
     else
     {
         c = b/0.5f;
        r = t * c;
     }

     return r;
 }
 public static float GetMultiplyAlpha(float b, float a)
 {
    float r = 0;
    r = b * (1-a);
    return r;
 }
 public static float GetMultiply(float b, float t)
 {
    float r = 0;
    r = b * t;
    return r;
 }
 public static float GetNormal(float b, float t, float a)
 {
   float r = 0;
   r = (a * t) + (b * (1-a));
   if(r>1)
    {r = 1;}
   return r;
 }
 public static float GetScreen(float b, float t)
 {
     return 1f - (1f - t) * (1f - b);
 }
    /// <summary>
    /// Returns a new texture the size of bottom, which the caller owns, and both inputs must be
    /// readable for GetPixels. Each result Color is built from three channels, so output alpha is
    /// always 1. Apply uploads the pixels before return.
    /// </summary>
    public static Texture2D Blend(Texture2D bottom, Texture2D top, BlendType type = BlendType.Multiply)
    {
        Color[] bot = bottom.GetPixels(0, 0, bottom.width, bottom.height);
        Color[] tp = top.GetPixels(0, 0, top.width, top.height);
        Color[] r = new Color[bottom.width * bottom.height];

        // Assuming identical sizes
        for (int i = 0; i < r.Length; i++)
        {
            Color b = bot[i];
            Color t = tp[i];

            switch (type)
            {
                case BlendType.Overlay:
                    r[i] = new Color(GetOverlay(b.r, t.r), GetOverlay(b.g, t.g), GetOverlay(b.b, t.b));
                    break;
                case BlendType.Multiply:
                    r[i] = new Color(GetMultiply(b.r, t.r), GetMultiply(b.g, t.g), GetMultiply(b.b, t.b));
                    break;
                case BlendType.MultiplyAlpha:
                    r[i] = new Color(GetMultiplyAlpha(b.r, t.a), GetMultiplyAlpha(b.g, t.a), GetMultiplyAlpha(b.b, t.a));
                    break;
                case BlendType.Screen:
                    r[i] = new Color(GetScreen(b.r, t.r), GetScreen(b.g, t.g), GetScreen(b.b, t.b));
                    break;
                case BlendType.Normal:
                    r[i] = new Color(GetNormal(b.r, t.r, t.a), GetNormal(b.g, t.g, t.a), GetNormal(b.b, t.b, t.a));
                    break;
            }
        }

        Texture2D blendedTexture = new Texture2D(bottom.width, bottom.height);
        blendedTexture.SetPixels(r);
        blendedTexture.Apply();
        return blendedTexture;
    }
}
