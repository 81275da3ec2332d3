/*
 * Downloads the current month's hourly solar-wind list and a solar X-ray image, then plots
 * density, speed and temperature as three lines. OnEnable starts UpdateData, which raises loading,
 * parses each data row into SolarWindData, blends the image with an overlay and calls
 * GenerateLineFromData. That scales up to the last 96 records into sizeScale, passes the lines to
 * VectorLines and calls UpdateText(0), which places day labels and clears loading. OnGUI then
 * draws labels, axis values and, in solar mode 3, a summary of the newest record, while Update
 * cycles the loading animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SciData : MonoBehaviour {

	public bool switchOk = true;

	/// <summary>
	/// The download URL is rootUrl, then the six-digit year and month from GetDateTime, then one of
	/// these suffixes.
	/// </summary>
	private string rootUrl = @"ftp://ftp.swpc.noaa.gov/pub/lists/ace2/";
	private string appendUrlSolarWind = @"_ace_swepam_1h.txt";
	private string appendUrlProtonFlux = @"_ace_sis_1h.txt";

	/// <summary>
	/// Index 0, 1 and 2 hold the density, speed and temperature lines, matching the curr and
	/// currentLine values used by UpdateText and OnGUI.
	/// </summary>
	private List<List<Vector2>> points = new List<List<Vector2>> ();

	/// <summary>
	/// Caps how many records are plotted and sets the x spacing to 1/96 of sizeScale.width.
	/// </summary>
	private float recordsMax = 96f;

	public List<SolarWindData> solarWindData = new List<SolarWindData>();
	private List<Vector2> textPosH = new List<Vector2>();
	private List<Vector2> textPosV = new List<Vector2>();
	private List<string> textStringH = new List<string>();
	private List<string> textStringV = new List<string>();

	private string solarXrayUrl = @"http://sdo.gsfc.nasa.gov/assets/img/latest/latest_256_0211.jpg";



	public Texture2D solarSummaryTex;
	public Texture2D[] loadingAnimations;
	private int curLoadingAnimFrame = 0;
	private float loadingAnimTimer = 0f;
	private bool loading = false;

	public Texture2D solarXrayTex;
	public Texture2D overlay;
	private Texture2D xrayWithOverlay;

	public GUISkin guiSkin;

	public Texture2D blackTex;


	private string dateUrl;
	private string solarWindDataString;
	private string[] solarWindDataStrings;
	private string[] solarWindDataStringsElements;

	private float densityMax = 0f;
	private float speedMax = 0f;
	private float tempMax = 0f;
	private int currentLine = 0;
	private float densityMin = 0f;
	private float speedMin = 0f;
	private float tempMin = 0f;
	private int indexStart = 0;

	public Utilities utilityScript;
	public VectorLines vectorScript;
	public Rect sizeScale;
	public GameObject[] sciTexts;
	public Camera sciCam;
	private int countTextsH = 0;
	private int countTextsV = 0;

	IEnumerator Start()
	{
		useGUILayout = false;
		yield return new WaitForSeconds (0.5f);

		// The X-ray target texture is allocated only after a half-second wait.
		solarXrayTex = new Texture2D (648, 616, TextureFormat.ETC_RGB4, false);
	}

	void OnEnable ()
	{
		StartCoroutine ("UpdateData");
	}

	void GetDateTime()
	{
		// Uses local time, formatted as four-digit year and two-digit month.
		dateUrl = System.DateTime.Now.ToString ("yyyyMM");
	}

	void Update()
	{
		if (loading) {
			// The frame advances every 0.2 s and wraps after the last one: with four frames it
			// shows 0, 1, 2, 3, 0.
			if (loadingAnimTimer < 0f) {
				loadingAnimTimer = 0.2f;
				curLoadingAnimFrame++;
				if (curLoadingAnimFrame > loadingAnimations.Length - 1) {
					curLoadingAnimFrame = 0;
				}
			}
			loadingAnimTimer -= Time.deltaTime;
		}
	}

	IEnumerator UpdateData()
	{
		// switchOk and loading keep these values until UpdateText or a failed download resets them.
		switchOk = false;
		loading = true;
		GetDateTime ();

		string url = rootUrl + dateUrl + appendUrlSolarWind;

		WWW www = new WWW (url);
		yield return www;

		if (www.error == null)
		{
			solarWindDataString = www.text;
			// Both CRLF and LF count as line breaks, and empty lines are kept, so trailing blank
			// lines still count toward the 18 lines dropped at the end.
			solarWindDataStrings = solarWindDataString.Split (new string[]{ "\r\n", "\n" }, System.StringSplitOptions.None);

			// get solar wind data
			solarWindData.Clear ();
			// Skips 18 header lines and the last 18 lines, so a file of 36 lines or fewer yields
			// no records. Fields 0 to 3 feed year, month, day and hour, field 6 feeds Err, and
			// fields 7 to 9 feed density, speed and temperature, parsed with the invariant
			// culture; fields 4 and 5 are skipped.
			for (int i = 18; i < solarWindDataStrings.Length - 18; i++) {
				string[] elements = solarWindDataStrings[i].Split (new string[]{ " " }, System.StringSplitOptions.RemoveEmptyEntries);
				solarWindData.Add (new SolarWindData(System.Convert.ToInt32 (elements[0]), 
					System.Convert.ToInt32 (elements[1]), 
					System.Convert.ToInt32 (elements[2]),
					System.Convert.ToInt32 (elements[3]),
					System.Convert.ToInt32 (elements[6]),
					System.Convert.ToSingle (elements[7], System.Globalization.CultureInfo.InvariantCulture),
					System.Convert.ToSingle (elements[8], System.Globalization.CultureInfo.InvariantCulture),
					float.Parse(elements[9], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture)));
			}

			// The image is fetched only after the data succeeded; if it fails, xrayWithOverlay
			// keeps its previous value.
			www = new WWW (solarXrayUrl);
			yield return www;
			if (www.error == null) {

				www.LoadImageIntoTexture (solarXrayTex);
				xrayWithOverlay = Utilities.Blend (solarXrayTex, overlay, Utilities.BlendType.MultiplyAlpha);
			}
			yield return new WaitForSeconds (0.1f);


			// Plotting runs whether or not the image loaded; it ends the loading state through
			// UpdateText.
			GenerateLineFromData ();


		}
		else
		{
			Debug.Log ("Could not connect to ACE Solar Satellite.");
			// Ends the loading state; switching stays off until there are records to show.
			switchOk = solarWindData.Count > 0;
			loading = false;
		}
	}
	

	void GenerateLineFromData()
	{
		List<Vector2> line1 = new List<Vector2> ();
		List<Vector2> line2 = new List<Vector2> ();
		List<Vector2> line3 = new List<Vector2> ();

		// SET static values for now
		densityMax = 20f;
		// These limits are overwritten below by the actual minimum and maximum of the plotted
		// window.
		speedMax = 550f;
		tempMax = 200000f;
		recordsMax = 96f;
		List<float> densityData = new List<float> ();
		List<float> speedData = new List<float> ();
		List<float> tempData = new List<float> ();

		// With 150 records the window starts at 54; with 60 records it starts at 0.
		if (solarWindData.Count < recordsMax) {
			indexStart = 0;
		} else {
			indexStart = solarWindData.Count - (int)recordsMax;
		}

		int idx = 1;
		// The loop stops before the newest record, so at most 95 points are plotted.
		for (int i = indexStart; i < solarWindData.Count-1; i++) {

			// Only positive values count toward the minimum and maximum; non-positive values are
			// still plotted below. Min and Max throw if no record in the window has a positive
			// value.
			if (solarWindData [i].Density > 0f) {
				densityData.Add (solarWindData [i].Density);
			}

			if (solarWindData [i].Temp > 0f) {
				tempData.Add (solarWindData [i].Temp);
			}

			if (solarWindData [i].Speed > 0f) {
				speedData.Add (solarWindData [i].Speed);
			}

		}

		densityMin = densityData.Min ();
		speedMin = speedData.Min ();
		tempMin = tempData.Min ();

		densityMax = densityData.Max ();
		speedMax = speedData.Max ();
		tempMax = tempData.Max ();
		

		for (int i = indexStart; i < solarWindData.Count-1; i++) {

			float thisDensity = solarWindData [i].Density;
			float thisSpeed = solarWindData [i].Speed;
			float thisTemp = solarWindData [i].Temp;
			// A record with Err above 1 is replaced by the average of its neighbours, for example
			// densities 4 and 6 give 5; at index 0 the next record is copied.
			if (solarWindData [i].Err > 1) {
				if (i != 0 && i < solarWindData.Count - 1) {
					thisDensity = (solarWindData [i - 1].Density + solarWindData [i + 1].Density) / 2f;
					thisSpeed = (solarWindData [i - 1].Speed + solarWindData [i + 1].Speed) / 2f;
					thisTemp = (solarWindData [i - 1].Temp + solarWindData [i + 1].Temp) / 2f;
				} else if (i == 0) {
					thisDensity = solarWindData [i + 1].Density;
					thisSpeed = solarWindData [i + 1].Speed;
					thisTemp = solarWindData [i + 1].Temp;

				} else if (i == solarWindData.Count - 1) {
					thisDensity = solarWindData [i - 1].Density;
					thisSpeed = solarWindData [i - 1].Speed;
					thisTemp = solarWindData [i - 1].Temp;
				}
			}

			// x runs from sizeScale.x plus width times idx/96, so with width 960 the first point
			// sits at x+10 and the 48th at x+480. y comes from ConvertRange, given the value range
			// min to max and the span sizeScale.y to sizeScale.y+height.
			line1.Add (new Vector2 (sizeScale.x + sizeScale.width * (idx * (1 / recordsMax)), Utilities.ConvertRange (densityMin, densityMax, sizeScale.y, sizeScale.height + sizeScale.y, thisDensity)));
			line2.Add (new Vector2 (sizeScale.x + sizeScale.width * (idx * (1 / recordsMax)), Utilities.ConvertRange (speedMin, speedMax, sizeScale.y, sizeScale.height + sizeScale.y, thisSpeed)));
			line3.Add (new Vector2 (sizeScale.x + sizeScale.width * (idx * (1 / recordsMax)), Utilities.ConvertRange (tempMin, tempMax, sizeScale.y, sizeScale.height + sizeScale.y, thisTemp)));
			idx++;

		}

		points.Clear ();
		points.Add (line1);
		points.Add (line2);
		points.Add (line3);

		// The lines are handed over before UpdateText(0), which reads points[0] and so needs the
		// list built first.
		vectorScript.InitializeLines (points);
		UpdateText (0);
	}

	/// <summary>
	/// Rebuilds the date labels for line curr, which must be 0, 1 or 2 and already built. j walks
	/// the points in step with i over the same window, so each record whose hour field is 0 gets a
	/// label at its plotted point.
	/// </summary>
	public void UpdateText(int curr)
	{
		currentLine = curr;

		textPosH.Clear ();
		textPosV.Clear ();
		textStringH.Clear ();
		textStringV.Clear ();
		countTextsH = 0;
		countTextsV = 0;

		int j = 0;
		for (int i = indexStart; i < solarWindData.Count-1; i++) {
			if (solarWindData [i].Hrs == 0) {
				Vector2 pt = points [curr] [j];
				textPosH.Add (pt);
				// Labels read month/day, for example 3/14.
				textStringH.Add (solarWindData[i].Month.ToString() + "/" + solarWindData[i].Day.ToString());
				countTextsH++;
			}
			j++;
		}

		// Re-enables switching and stops the loading animation once labels exist.
		switchOk = true;
		loading = false;
	}

	void OnGUI()
	{
		// Draws in the 1200 by 1800 virtual layout scaled by ScreenUtility.
		GUI.matrix = ScreenUtility.Matrix;
		GUI.skin = guiSkin;
		GUI.depth = 1;
		if (Main.sciOn) {
			Rect sciDataRect = new Rect (456, 414, 648, 486);
			float wOffsetForLabels = 140f;

			for (int i = 0; i < countTextsH; i++) {
				// The point x is multiplied by the rect width and shifted left by the label
				// offset.
				Rect rectTemp = new Rect (sciDataRect.x + sciDataRect.width * textPosH [i].x - wOffsetForLabels, sciDataRect.y + 330f, 200f, 100f);
				GUI.Label (rectTemp, textStringH[i], "SolarReadoutC");
			}

			float valMax = 0f;
			float valMin = 0f;
			if (currentLine == 0) {
				valMax = densityMax;
				valMin = densityMin;
			} else if (currentLine == 1) {
				valMax = speedMax;
				valMin = speedMin;
			} else if (currentLine == 2) {
				// Temperature is shown in thousands, so 150000 reads as 150 with a k suffix.
				valMax = tempMax / 1000f;
				valMin = tempMin / 1000f;
			}
			// Three axis labels stack 110 units apart: max, midpoint and min, for example 500, 400
			// and 300 for speeds from 300 to 500.
			Rect rectV = new Rect (sciDataRect.x + 550 - wOffsetForLabels, sciDataRect.y + 60f, 200f, 100f);

			if (currentLine == 2) {
				GUI.Label (rectV, Mathf.Round(valMax).ToString() + "k", "SolarReadoutC");
			} else {
				GUI.Label (rectV, Mathf.Round(valMax).ToString(), "SolarReadoutC");
			}
			rectV.y += 110f;
			if (currentLine == 2) {
				GUI.Label (rectV, Mathf.Round((valMax + valMin) / 2f).ToString() + "k", "SolarReadoutC");
			} else {
				GUI.Label (rectV, Mathf.Round((valMax + valMin) / 2f).ToString(), "SolarReadoutC");
			}
			rectV.y += 110f;
			if (currentLine == 2) {
				GUI.Label (rectV, Mathf.Round(valMin).ToString() + "k", "SolarReadoutC");
			} else {
				GUI.Label (rectV, Mathf.Round(valMin).ToString(), "SolarReadoutC");
			}

			if (Main.currentSolarMode == 3) {
				// The summary reads the newest record, which needs at least one record parsed.
				SolarWindData lastData = solarWindData [solarWindData.Count - 1];
				GUI.DrawTexture (new Rect(sciDataRect.x, sciDataRect.y, sciDataRect.width, sciDataRect.height), solarSummaryTex);
				GUI.DrawTexture (new Rect (sciDataRect.x + 25, sciDataRect.y + 25, 332, 332), xrayWithOverlay);

				GUI.Label(new Rect(sciDataRect.x + 354, sciDataRect.y + 112, 300, 50), "DENSITY: " + lastData.Density + " p/cc", "SolarReadoutD");
				GUI.Label(new Rect(sciDataRect.x + 354, sciDataRect.y + 174, 300, 50), "BULK SPEED: " + Mathf.Round (lastData.Speed) + " km/s", "SolarReadoutD");
				// Shows the temperature in thousands of kelvin, so 98000 reads as 98k K.
				GUI.Label(new Rect(sciDataRect.x + 354, sciDataRect.y + 235, 300, 50), "ION TEMP: " + Mathf.Round (lastData.Temp/1000f) + "k K", "SolarReadoutD");
			}

			if (loading) {
				GUI.DrawTexture (new Rect (625, 540, 166, 210), loadingAnimations[curLoadingAnimFrame]);
			}
		}
	}

	/// <summary>
	/// Plain holder for one parsed row; the constructor takes fields in the order they are read
	/// from the line.
	/// </summary>
	public class SolarWindData 
	{
		// constructor
		public SolarWindData(int year, int month, int day, int hrs, int err, float density, float speed, float temp)
		{
			this.Year = year;
			this.Month = month;
			this.Day = day;
			this.Hrs = hrs;
			this.Err = err;
			this.Density = density;
			this.Speed = speed;
			this.Temp = temp;

		}

		public int Year;
		public int Month;
		public int Day;
		public int Hrs;
		public int Err;
		public float Density;
		public float Speed;
		public float Temp;
	}
}
