/*
 * Fetches Earth weather for the device's position and a Mars weather report, keeps the values as
 * display strings and numbers in fields, and draws one of two panels each OnGUI frame. Start
 * requests the Mars report once. Update starts GetLocation when more than ten minutes have passed;
 * after a location fix, GetLocation raises OnLocationUpdate and starts GetOpenWeather, which fills
 * the Earth fields and calls AssignIcon to set currentIcon. Main.altMode picks the Mars panel,
 * whose temperature MarsTemp derives from the Mars clock in Utilities. A country of "US" switches
 * both panels to Fahrenheit and miles.
 */
using UnityEngine;
using System.Collections;
using System;

public class Weather : MonoBehaviour {

    public GUISkin guiSkin;
    public Texture2D[] weatherLCARS;
    string degrees;
    public bool isOn;
    Rect windowRect = new Rect(456, 417, 648, 486);
    /// <summary>
    /// OnGUI and AssignIcon index up to 24, so the array needs at least 25 entries.
    /// </summary>
    public Texture2D[] weatherIcons;
    int currentIcon = 14;
    public float latitude = 37.775f;
    public float longitude = -122.418f;
    string city;
    /// <summary>
    /// Set from the weather response. Only the exact value "US" selects Fahrenheit and miles per
    /// hour, in both panels and in MarsTemp.
    /// </summary>
    public string  country;
    string temp_C;
    string temp_F;
    string weatherCode;
    string weatherDesc;
    string windSpeedMiles;
    string windSpeedKmph;
    string precipMM;
    string humidity;
    string visibility;
    public string pressure;
    string cloudcover;
    string observation_time;
    string tempMaxC;
    string tempMaxF;
    string tempMinC;
    string tempMinF;
    string weatherCodeForecast;
    string weatherDescForecast;
    float marsminC;
    float marsminF;
    float marsmaxC;
    float marsmaxF;
    string marspressure;
    string marshumidity;
    string marswindspeed;
    string marsdate;
    string marsatmosphere;
    string marsSunrise;
    string marsSunset;
    string geonamesUrla = "http://ws.geonames.org/findNearbyPlaceName?lat=";
    string geonamesUrlb = "&lng=";
    string weatherUrla = "http://free.worldweatheronline.com/feed/weather.ashx?q=";
    string weatherUrlb = "&format=xml&num_of_days=1&key=YOUR_WORLDWEATHERONLINE_KEY";
    string winddir16Point =" ";
    /// <summary>
    /// Starts at DateTime.MinValue, so the first Update already exceeds ten minutes and requests a
    /// location.
    /// </summary>
    DateTime lastUpdate;
    string marstime = " ";

   void Start () 
	{
	    degrees = "°";
	    StartCoroutine("GetMarsWeather");
	}
	
	void Update ()
	{
	    // GetLocation sets lastUpdate before its first yield, and StartCoroutine runs it up to
	    // that yield at once. This condition therefore turns false in the same frame, and only one
	    // request starts per ten minutes.
	    if(((DateTime.Now  - lastUpdate).TotalMinutes) > 10)
	    {
		    StartCoroutine("GetLocation");
		}
	}

	public event Action<Vector3> OnLocationUpdate;

    void OnGUI () 
		{
		// Applied before any drawing, so every Rect below is in the coordinate space of
		// ScreenUtility.Matrix rather than raw screen pixels.
		GUI.matrix = ScreenUtility.Matrix;
		GUI.skin = guiSkin;
		    if (isOn)
		    {
		        if(Main.altMode == false)
		        {
		        GUI.DrawTexture(windowRect, weatherLCARS[0]);
		        GUI.DrawTexture(new Rect(530, 500, 175, 120), weatherIcons[currentIcon]);
		        if(country == "US")
		        {
		          GUI.Label(new Rect(485, 630, 250, 250), temp_F + " F", "WeatherStyleLarge");
		          GUI.Label(new Rect(643, 813, 250, 100), windSpeedMiles + " MPH " + winddir16Point, "WeatherStyleLeft");
		        }
		        else
		        {
		          GUI.Label(new Rect(485, 630, 250, 250), temp_C + " C", "WeatherStyleLarge");
		          GUI.Label(new Rect(643, 813, 250, 100), windSpeedKmph + " KMPH "+ winddir16Point, "WeatherStyleLeft");
		        }
		        
 		        GUI.Label(new Rect(790, 739, 250, 100), precipMM + " mm", "WeatherStyleLeft");
		        GUI.Label(new Rect (740, 564, 250, 100),humidity + "%", "WeatherStyle" );
		        GUI.Label(new Rect (740, 692, 250, 100),pressure + " hPa", "WeatherStyle" );

		        // The button goes through GetLocation's ten-minute gate, so a press within ten
		        // minutes of the last run returns without fetching.
		        if(GUI.Button(new Rect(1010, 450, 79, 142), GUIContent.none, "RefreshButton"))
		           {
		           StartCoroutine("GetLocation");
		           }
		        }
		        else
		        
		        {
		        GUI.DrawTexture(windowRect, weatherLCARS[1]);
		           // Must run before the icon test below, because CurrentMarsTime refreshes
		           // Utilities.marsHrs, which that test reads.
		           marstime = Utilities.CurrentMarsTime();		           
		           // A Cloudy opacity shows index 15. Otherwise Mars hours 8 through 18 count as
		           // day with index 0, and the rest get index 24.
		           if(marsatmosphere == "Cloudy")
		            {GUI.DrawTexture(new Rect(530, 500, 175, 120), weatherIcons[15]);}
		           else 

		            {if(Utilities.marsHrs < 19 && Utilities.marsHrs > 7) 
		            {GUI.DrawTexture(new Rect(530, 500, 175, 120), weatherIcons[0]);}
		            else{GUI.DrawTexture(new Rect(530, 500, 175, 120), weatherIcons[24]);}
		            }
                if(country == "US")
                {
		          GUI.Label(new Rect(485, 630, 250, 250), MarsTemp().ToString() + " F", "WeatherStyleLarge");
		          GUI.Label(new Rect(643, 813, 250, 100), marswindspeed + " MPH ", "WeatherStyleLeft");
                }
                else
                {
		          GUI.Label(new Rect(485, 630, 250, 250), MarsTemp().ToString() + " C", "WeatherStyleLarge");
		          GUI.Label(new Rect(643, 813, 250, 100), marswindspeed + " KMPH ", "WeatherStyleLeft");
                }		           
		          GUI.Label(new Rect(790, 739, 250, 100), Utilities.CurrentMarsTime(), "WeatherStyleLeft");

		        GUI.Label(new Rect (740, 564, 250, 100),marshumidity + "%", "WeatherStyle" );
		        GUI.Label(new Rect (740, 692, 250, 100),marspressure + " hPa", "WeatherStyle" );		        }
		    }
        }

	    IEnumerator GetCity()
    {
	    yield return new WaitForSeconds(0.6f);
	}

	    IEnumerator GetOpenWeather()
    {
        WWW www = new WWW("http://api.openweathermap.org/data/2.5/weather?lat=" + latitude + "&lon=" + longitude + "&cnt=1&APPID=" + "YOUR_OPENWEATHERMAP_APPID");
		yield return www;
		if (www.error == null)
		{
            JSONObject j = new JSONObject(www.text);

            // Any missing field or failed lookup lands in the empty catch. Values already assigned
            // from this response stay, older values remain for the rest, and AssignIcon then runs
            // on whatever weatherCode holds.
            try
            {
            // The response temperature is treated as kelvin: 293.15 gives 20 for Celsius and
            // round(1.8 × 20) + 32 = 68 for Fahrenheit.
            this.temp_C = Mathf.RoundToInt(j["main"]["temp"].n - 273.15f).ToString();
            this.temp_F = (Mathf.RoundToInt((1.8f * (j["main"]["temp"].n - 273.15f))) + 32).ToString();
            this.pressure = Mathf.RoundToInt(j["main"]["pressure"].n).ToString();
            this.humidity = Mathf.RoundToInt(j["main"]["humidity"].n).ToString();
            // Wind speed is treated as metres per second. Multiplying by 3600 gives metres per
            // hour, then × 0.000621371 gives miles and ÷ 1000 gives kilometres, so 5 becomes 11
            // mph and 18 km/h.
            this.windSpeedMiles = Mathf.RoundToInt(j["wind"]["speed"].n * 60f * 60f * 0.000621371f).ToString();
            this.windSpeedKmph = Mathf.RoundToInt(j["wind"]["speed"].n * 60f * 60f / 1000.0f).ToString();
            this.cloudcover = Mathf.RoundToInt(j["clouds"]["all"].n).ToString();
            if (j.HasField("rain"))
            {
                this.precipMM = j["rain"][0].n.ToString();
            }
            else
            {
                this.precipMM = "0";
            }

            this.country = j["sys"]["country"].str.ToString();
                    this.weatherCode = j["weather"][0]["id"].n.ToString();
            }
            catch {}
            AssignIcon();

		}
		else
		{
			Debug.Log("Could not connect to earth weather station.");
		}
	}
	/// <summary>
	/// Models a daily curve by mapping LMST with a reversed range, hour 24 to 0 and hour 0 to 2π,
	/// then scaling the sine from −1..1 onto the report's min..max. Hour 6 gives 3π/2 and the
	/// minimum, hour 18 gives π/2 and the maximum, and hours 0 and 12 give the midpoint. Until
	/// GetMarsWeather succeeds, min and max are 0, so the result is 0.
	/// </summary>
	public float MarsTemp()
	{
	   float marshour = (float)Utilities.LMST();
	   float marshourRad = Utilities.ScaleToRange(marshour, 24, 0, 0, (Mathf.PI * 2.0f));
	   float marshourSin = Mathf.Sin(marshourRad);
	   float currentTemp;
	   if(country == "US")
	   {
	       currentTemp = Utilities.ScaleToRange(marshourSin, -1, 1, marsminF, marsmaxF);}
	   else{
	        currentTemp = Utilities.ScaleToRange(marshourSin, -1, 1, marsminC, marsmaxC);}
	   return Mathf.Round(currentTemp);
	}

	    /// <summary>
	    /// Reads one XML report and copies its values by path. Temperatures stay numeric so
	    /// MarsTemp can scale between them, and the Fahrenheit copies are made here through CtoF.
	    /// </summary>
	    IEnumerator GetMarsWeather()
    {
	    WWW www = new WWW("http://cab.inta-csic.es/rems/rems_weather.xml");
		yield return www;
		if (www.error == null)
		{

		XMLNode conditions = XMLParser.Parse(www.text);
        marsdate = conditions.GetValue("weather_report>0>sol>0>_text");
        // float.Parse throws on a non-numeric value such as "--", which ends the coroutine with
        // the remaining Mars fields left unset. The report's numbers use a decimal point.
        marsminC = float.Parse(conditions.GetValue("weather_report>0>magnitudes>0>min_temp>0>_text"), System.Globalization.CultureInfo.InvariantCulture);
        marsmaxC = float.Parse(conditions.GetValue("weather_report>0>magnitudes>0>max_temp>0>_text"), System.Globalization.CultureInfo.InvariantCulture);
        marsminF = Utilities.CtoF(marsminC);
        marsmaxF = Utilities.CtoF(marsmaxC);
        // Divided by 100 and rounded to two decimals for the " hPa" label, so 750 becomes 7.5.
        marspressure = System.Math.Round(float.Parse(conditions.GetValue("weather_report>0>magnitudes>0>pressure>0>_text"), System.Globalization.CultureInfo.InvariantCulture) / 100f, 2).ToString();
        marshumidity = conditions.GetValue("weather_report>0>magnitudes>0>abs_humidity>0>_text");
           if(marshumidity == "--")
            {marshumidity = "0";}
        marswindspeed = conditions.GetValue("weather_report>0>magnitudes>0>wind_speed>0>_text");
           if(marswindspeed =="null")
            {marswindspeed = "N/A";}
           if(marswindspeed == "--")
            {marswindspeed = "0";}
        marsatmosphere = conditions.GetValue("weather_report>0>magnitudes>0>atmo_opacity>0>_text");
		
		}
		else
		{
			Debug.Log("Could not connect to mars weather servers.");
		}
	}

    IEnumerator GetWeather()
    {
        AssignIcon();
        return null;
    }
    /// <summary>
    /// Day is hours 8 through 18 of the local clock. Codes are compared as strings, and each case
    /// with a day variant uses the icon one below its night icon: "800" gives 0 at 13:00 and 1 at
    /// 22:00. A code with no case, including a null weatherCode, leaves currentIcon as it was.
    /// </summary>
    void AssignIcon()
    {
        int hour = Convert.ToInt32(System.DateTime.Now.ToString("HH"));
        bool day = false;
        if(hour > 7 && hour < 19) {day = true;}

        switch (weatherCode)
        {
            case "800":
                currentIcon = 1;
                if(day){currentIcon = 0;}
                break;
            case "801":
            case "802":
                currentIcon = 10;
                if(day){currentIcon = 9;}
                break;
            case "803":
                currentIcon = 5;
                if(day){currentIcon = 4;}
                break;
            case "804":
                currentIcon = 15;
                break;

            case "701": // MIST
            case "711": // SMOKE
            case "721": // HAZE
            case "731":
            case "741": // FOG
            case "751": // SAND
            case "761": // DUST
            case "762":
            case "771": // SQUALL
            case "781": // TORNADO
                currentIcon = 3;
                if(day){currentIcon = 2;}
                break;
            case "500":
                currentIcon = 17;
                if(day){currentIcon = 16;}
                break;
            case "501":
            case "520":
            case "521":
                currentIcon = 11;
                break;
            case "502":
            case "503":
            case "504":
            case "511":
            case "522":
            case "531":
                currentIcon = 6;
                break;

            case "600":
                currentIcon = 20;
                if(day){currentIcon = 19;}
                break;
            case "601":
                currentIcon = 13;
                break;
            case "602":
                currentIcon = 8;
                break;
            case "611":
            case "612":
                currentIcon = 12;
                break;
            case "615":
            case "616":
            case "620":
            case "621":
            case "622":
                currentIcon = 18;
                break;
            case "200":
            case "210":
            case "230":
                currentIcon = 23;
                if(day){currentIcon = 22;}
                break;
            case "201":
            case "202":
            case "211":
            case "212":
            case "221":
            case "231":
            case "232":
                currentIcon = 23;
                break;


        }

    }

  /// <summary>
  /// lastUpdate is stamped before the service starts, so a failed or timed-out attempt also waits
  /// ten minutes. The coroutine waits up to 20 one-second steps while the service initializes. On a
  /// timeout or Failed it stops the service and ends; on Running it records the fix, raises
  /// OnLocationUpdate and starts GetOpenWeather. Any other status just stops the service.
  /// </summary>
  IEnumerator GetLocation()
    {

        double minSinceLastUpdate = (DateTime.Now - lastUpdate).TotalMinutes;
        if(minSinceLastUpdate < 10)
            yield break;
        lastUpdate = DateTime.Now;       
        Input.location.Start();
        int maxWait = 20;
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                yield return new WaitForSeconds(1);
                maxWait--;
            }
            if (maxWait < 1)
            {
                Debug.Log("Timed out; weather");
                Input.location.Stop();
                yield break;
            }
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                Debug.Log("Unable to determine device location; weather");
                Input.location.Stop();
                yield break;
            }
            else if (Input.location.status == LocationServiceStatus.Running)
            {
                latitude = Input.location.lastData.latitude;
                longitude = Input.location.lastData.longitude;
                float altitude = Input.location.lastData.altitude;
                Debug.Log("weather lonlat=" + longitude + "," + latitude);
                OnLocationUpdate(new Vector3(longitude, latitude, altitude));
                StartCoroutine("GetOpenWeather");
            }
            Input.location.Stop();                      

    }

    /// <summary>
    /// Refetches Earth weather for the stored coordinates at once, skipping both the location
    /// lookup and the ten-minute gate.
    /// </summary>
    public void GetData()
    {
        StartCoroutine("GetOpenWeather");
    }

}
