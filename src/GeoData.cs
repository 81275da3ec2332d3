/*
 * Builds four looping image sequences for a globe, either by scraping ids and dates from four
 * search pages and downloading one PNG per id, or, when downloadData is off, by taking the
 * textures already in the lists and deriving date labels from their names. Start picks the path.
 * The download chain runs GetLandTemp first, which then starts the other three coroutines; each of
 * those bumps datasetsLoaded, so the third to finish flips imagesReady. Until then OnGUI shows a
 * loading panel with loadingPercentage. Afterwards Update steps currentFrame through the list
 * chosen by currentMode and OnGUI draws the matching date, while touch drags or an idle spin
 * rotate geoEarth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class GeoData : MonoBehaviour
{
	/// <summary>
	/// Chosen in the inspector: true scrapes and downloads everything from Start, false uses the
	/// four texture lists as assigned and only builds their date labels.
	/// </summary>
	public bool downloadData;
	private bool timeout;
	/// <summary>
	/// Divisor for loading progress: each downloaded image adds 25 / maxFrames percent, so if every
	/// dataset has maxFrames images, each of the four datasets contributes 25 and the total reaches
	/// 100. With 12 frames, each image adds about 2.08.
	/// </summary>
	public int maxFrames;
	public GUISkin guiSkin;
	/// <summary>
	/// Update decrements before using it, so the first frame shown is index 8 when the list has
	/// more than 8 entries, otherwise that list's last index.
	/// </summary>
	private int currentFrame = 9;
	/// <summary>
	/// x scales horizontal drag into turns about world y, y scales vertical drag into turns about
	/// world x.
	/// </summary>
	private Vector2 orbitSpeed = new Vector2(1.5f, 22f);
	/// <summary>
	/// Placeholder size only; LoadImageIntoTexture replaces the texture's size with that of the
	/// downloaded image, which the request asks for at 512 by 256.
	/// </summary>
	private int texSize = 4;
	/// <summary>
	/// Each scraped id is placed between this prefix and the suffix below to form one image
	/// request.
	/// </summary>
	private string imageFetchUrlStart = "http://neo.sci.gsfc.nasa.gov/RenderData?si=";
	private string imageFetchUrlEnd = "&cs=rgb&format=PNG&width=512&height=256";
	/// <summary>
	/// Set in Start and used for every texture created for a download.
	/// </summary>
	private TextureFormat format;
	private bool imagesReady;
	private int datasetsLoaded;
	private float animationTimer;
	public Material mat;
	public Texture2D black;
	public float loadingPercentage;
	public Transform geoEarth;
	public bool isOn;
	/// <summary>
	/// Ends each date match, so a date is the text from "to &lt;strong&gt;" up to the first space
	/// after it.
	/// </summary>
	private string dateDelimiter = " ";
	/// <summary>
	/// 0 land temperature, 1 sea temperature, 2 vegetation, 3 chlorophyll; with any other value
	/// Update changes no texture and OnGUI draws no date.
	/// </summary>
	public int currentMode;
	private string landTempUrl = "http://neo.sci.gsfc.nasa.gov/Search.html?datasetId=MOD11C1_M_LSTDA";
	private string landTempHtml;
	/// <summary>
	/// Filled by GetSubStringsLand; each entry triggers one download whose image lands in the
	/// texture at the same index.
	/// </summary>
	private List<string> landTempIds = new List<string>();
	public List<Texture2D> landTempTex = new List<Texture2D>();
	private string seaTempUrl = "http://neo.sci.gsfc.nasa.gov/Search.html?datasetId=MYD28M";
	private string seaTempHtml;
	private List<string> seaTempIds = new List<string>();
	public List<Texture2D> seaTempTex = new List<Texture2D>();
	private string vegUrl = "http://neo.sci.gsfc.nasa.gov/Search.html?datasetId=MOD13A2_M_NDVI";
	private string vegHtml;
	private List<string> vegIds = new List<string>();
	public List<Texture2D> vegTex = new List<Texture2D>();
	private string chlorUrl = "http://neo.sci.gsfc.nasa.gov/Search.html?datasetId=MY1DMM_CHLORA";
	private string chlorHtml;
	private List<string> chlorIds = new List<string>();
	public List<Texture2D> chlorTex = new List<Texture2D>();
	/// <summary>
	/// Date labels, indexed by OnGUI with the same currentFrame as the texture lists.
	/// </summary>
	private List<string> landDates = new List<string>();
	private List<string> seaDates = new List<string>();
	private List<string> vegDates = new List<string>();
	private List<string> chlorDates = new List<string>();

	/// <summary>
	/// Used only on the no-download path: each texture name becomes a label by turning every hyphen
	/// into a line break, so "a-b" shows as two lines. It then marks images ready without any
	/// network work.
	/// </summary>
	private void ParseDates()
	{
		foreach (Texture2D t2d in landTempTex)
		{
			StringBuilder sb = new StringBuilder(t2d.name);
			sb.Replace("-", "\n");
			landDates.Add(sb.ToString());
		}
		
		foreach (Texture2D t2d in seaTempTex)
		{
			StringBuilder sb = new StringBuilder(t2d.name);
			sb.Replace("-", "\n");
			seaDates.Add(sb.ToString());
		}
		
		foreach (Texture2D t2d in vegTex)
		{
			StringBuilder sb = new StringBuilder(t2d.name);
			sb.Replace("-", "\n");
			vegDates.Add(sb.ToString());
		}
		
		foreach (Texture2D t2d in chlorTex)
		{
			StringBuilder sb = new StringBuilder(t2d.name);
			sb.Replace("-", "\n");
			chlorDates.Add(sb.ToString());
		}
		imagesReady = true;
	}

    IEnumerator Start()
    {
        // OnGUI uses only fixed rects, so the GUILayout pass is switched off.
        useGUILayout = false;
        format = TextureFormat.ETC_RGB4;
        if (downloadData)
        {
            // Started by name so the land fetch, and through it the other three, runs on its own
            // coroutine, independent of Start.
            StartCoroutine("GetLandTemp");
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            ParseDates();
        }
    }

    void Update()
    {
        if (isOn)
        {
            // One finger drags the globe; zero or several touches fall back to the idle spin.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.touches[0];
                if (touch.phase == TouchPhase.Moved)
                {
                    // Vertical drag turns about world x and is scaled by frame time, horizontal
                    // drag turns about world y without it; both scale by field of view over 60, so
                    // a narrower view turns more slowly.
                    geoEarth.transform.Rotate(Time.deltaTime * touch.deltaPosition.y * orbitSpeed.y * GetComponent<Camera>().fieldOfView / 60f, touch.deltaPosition.x * -orbitSpeed.x * GetComponent<Camera>().fieldOfView / 60f, 0f, Space.World);
                }
            }
            else
            {
                // Idle spin of 5 degrees per second about the globe's own y axis.
                geoEarth.transform.Rotate(new Vector3(0f, -5f * Time.deltaTime, 0f));
            }
            if (imagesReady)
            {
                // Frames step backwards, one every 0.25 s. When the loop reaches index 0 that
                // frame holds for 1 s before wrapping to the last index. currentFrame is shared
                // across modes, so past the end of a shorter list it wraps to that list's end too.
                animationTimer -= Time.deltaTime;
                if (animationTimer <= 0f)
                {
                    animationTimer = 0.25f;
                    currentFrame--;
                    if (currentMode == 0)
                    {
                        // Example with 12 textures: from 0 the decrement gives -1, which wraps to
                        // 11.
                        if (currentFrame < 0 || currentFrame >= landTempTex.Count)
                        {
                            currentFrame = landTempTex.Count - 1;
                        }
                        else
                        {
                            if (currentFrame == 0)
                            {
                                animationTimer = 1f;
                            }
                        }
                        mat.mainTexture = landTempTex[currentFrame];
                    }
                    else
                    {
                        if (currentMode == 1)
                        {
                            if (currentFrame < 0 || currentFrame >= seaTempTex.Count)
                            {
                                currentFrame = seaTempTex.Count - 1;
                            }
                            else
                            {
                                if (currentFrame == 0)
                                {
                                    animationTimer = 1f;
                                }
                            }
                            mat.mainTexture = seaTempTex[currentFrame];
                        }
                        else
                        {
                            if (currentMode == 2)
                            {
                                if (currentFrame < 0 || currentFrame >= vegTex.Count)
                                {
                                    currentFrame = vegTex.Count - 1;
                                }
                                else
                                {
                                    if (currentFrame == 0)
                                    {
                                        animationTimer = 1f;
                                    }
                                }
                                mat.mainTexture = vegTex[currentFrame];
                            }
                            else
                            {
                                if (currentMode == 3)
                                {
                                    if (currentFrame < 0 || currentFrame >= chlorTex.Count)
                                    {
                                        currentFrame = chlorTex.Count - 1;
                                    }
                                    else
                                    {
                                        if (currentFrame == 0)
                                        {
                                            animationTimer = 1f;
                                        }
                                    }
                                    mat.mainTexture = chlorTex[currentFrame];
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void OnGUI()
    {
        GUI.skin = guiSkin;
        GUI.matrix = ScreenUtility.Matrix;
        // The loading panel depends only on imagesReady and the Main mode, not on isOn.
        if (!imagesReady && Main.mode == Main.Mode.Geo)
        {
            Rect rect = new Rect(570f, 480f, 400f, 400f);
            GUI.DrawTexture(rect, black);
            GUI.Label(rect, "GEO DATA UPLINK\n" + loadingPercentage.ToString() + "% COMPLETE", "GeoStyle");
            // Any of the four fetches can set timeout, so the message shows under the panel while
            // loading stalls.
            if (timeout)
            {
                GUI.Label(new Rect(585f, 550f, 400f, 400f), "IF YOU'RE SEEING THIS,\nTHIS APP'S POPULARITY HAS\nCRASHED NASA'S GEO SERVERS.\nGIVE THEM SOME TIME AND TRY\nAGAIN LATER.", "NetworkError");
            }
        }
        // This reads the date list with the same index as the texture list, so both lists must
        // have equal length; the index wraps for the frame before Update has wrapped it.
        if (imagesReady && isOn)
        {
            Rect rect = new Rect(1008f, 597f, 80f, 100f);
            switch (currentMode)
            {
                case 0:
                    GUI.Label(rect, landDates[currentFrame % landDates.Count], "GeoStyle2");
                    break;
                case 1:
                    GUI.Label(rect, seaDates[currentFrame % seaDates.Count], "GeoStyle2");
                    break;
                case 2:
                    GUI.Label(rect, vegDates[currentFrame % vegDates.Count], "GeoStyle2");
                    break;
                case 3:
                    GUI.Label(rect, chlorDates[currentFrame % chlorDates.Count], "GeoStyle2");
                    break;
            }
        }
    }

    /// <summary>
    /// Polls the page request up to 8 times, one second apart, so it gets about 8 seconds before
    /// counting as a timeout.
    /// </summary>
    private IEnumerator GetLandTemp()
    {
        WWW www = new WWW(landTempUrl);
        int maxWait = 8;
        while (!www.isDone && maxWait > 0)
        {
            yield return new WaitForSeconds(1f);
            maxWait--;
            Debug.Log(maxWait);
        }
        // A request still running after the wait is treated like one that returned an error.
        if (!www.isDone || www.error != null)
        {
            timeout = true;
            Debug.Log("timeout");
        }
        else
        {
            yield return www;
            landTempHtml = www.text;
            // Both parsers finish before returning; yielding their bool only pauses one frame.
            bool idDone = GetSubStringsLand(landTempHtml, "addSceneImage(", ")");
            yield return idDone;
            bool dateDone = GetSubStrings(landTempHtml, "to <strong>", dateDelimiter, landDates);
            yield return dateDone;
            // A placeholder texture is added before each download, so texture i always lines up
            // with id i; the two 0.1 s waits put at least 0.2 s between image requests.
            for (int i = 0; i < landTempIds.Count; i++)
            {
                landTempTex.Add(new Texture2D(texSize, texSize, format, false));
                yield return new WaitForSeconds(0.1f);
                WWW www2 = new WWW(imageFetchUrlStart + landTempIds[i] + imageFetchUrlEnd);
                yield return www2;
                www2.LoadImageIntoTexture(landTempTex[i]);
                yield return new WaitForSeconds(0.1f);
                loadingPercentage += 25f / maxFrames;
            }
            // The other datasets start half a second apart and then run at the same time. The last
            // of the three to finish sets imagesReady.
            StartCoroutine("GetSeaTemp");
            yield return new WaitForSeconds(0.5f);
            StartCoroutine("GetVeg");
            yield return new WaitForSeconds(0.5f);
            StartCoroutine("GetChlor");
        }
    }

    /// <summary>
    /// Unlike the land fetch, this has no timeout. A failed request sets the timeout flag like it.
    /// </summary>
    private IEnumerator GetSeaTemp()
    {
        WWW www = new WWW(seaTempUrl);
        yield return www;
        // An error stops this dataset before parsing, leaving its id, date and texture lists
        // empty.
        if (www.error != null)
        {
            timeout = true;
            yield break;
        }
        seaTempHtml = www.text;
        bool idDone = GetSubStringsSea(seaTempHtml, "addSceneImage(", ")");
        yield return idDone;
        bool dateDone = GetSubStrings(seaTempHtml, "to <strong>", dateDelimiter, seaDates);
        yield return dateDone;
        for (int i = 0; i < seaTempIds.Count; i++)
        {
            seaTempTex.Add(new Texture2D(texSize, texSize, format, false));
            yield return new WaitForSeconds(0.1f);
            WWW www2 = new WWW(imageFetchUrlStart + seaTempIds[i] + imageFetchUrlEnd);
            yield return www2;
            www2.LoadImageIntoTexture(seaTempTex[i]);
            yield return new WaitForSeconds(0.1f);
            loadingPercentage += 25f / maxFrames;
        }
        // Pre-increment then compare: the first two finishers set false, the third true. If one of
        // the three stops on an error, the count never reaches 3 and the loading panel stays up.
        imagesReady = ++datasetsLoaded == 3;
    }

    private IEnumerator GetVeg()
    {
        WWW www = new WWW(vegUrl);
        yield return www;
        if (www.error != null)
        {
            timeout = true;
            yield break;
        }
        vegHtml = www.text;
        bool idDone = GetSubStringsVeg(vegHtml, "addSceneImage(", ")");
        yield return idDone;
        bool dateDone = GetSubStrings(vegHtml, "to <strong>", dateDelimiter, vegDates);
        yield return dateDone;
        for (int i = 0; i < vegIds.Count; i++)
        {
            vegTex.Add(new Texture2D(texSize, texSize, format, false));
            yield return new WaitForSeconds(0.1f);
            WWW www2 = new WWW(imageFetchUrlStart + vegIds[i] + imageFetchUrlEnd);
            yield return www2;
            www2.LoadImageIntoTexture(vegTex[i]);
            yield return new WaitForSeconds(0.1f);
            loadingPercentage += 25f / maxFrames;
        }
        imagesReady = ++datasetsLoaded == 3;
    }

    private IEnumerator GetChlor()
    {
        WWW www = new WWW(chlorUrl);
        yield return www;
        if (www.error != null)
        {
            timeout = true;
            yield break;
        }
        chlorHtml = www.text;
        bool idDone = GetSubStringsChlor(chlorHtml, "addSceneImage(", ")");
        yield return idDone;
        bool dateDone = GetSubStrings(chlorHtml, "to <strong>", dateDelimiter, chlorDates);
        yield return dateDone;
        for (int i = 0; i < chlorIds.Count; i++)
        {
            chlorTex.Add(new Texture2D(texSize, texSize, format, false));
            yield return new WaitForSeconds(0.1f);
            WWW www2 = new WWW(imageFetchUrlStart + chlorIds[i] + imageFetchUrlEnd);
            yield return www2;
            www2.LoadImageIntoTexture(chlorTex[i]);
            yield return new WaitForSeconds(0.1f);
            loadingPercentage += 25f / maxFrames;
        }
        imagesReady = ++datasetsLoaded == 3;
    }

    /// <summary>
    /// The lazy capture takes the shortest text between each start and the following end, so
    /// "addSceneImage(x)" yields x. Because "." excludes newlines, a start with no end on the same
    /// line yields nothing. Every match is appended, repeats included, and the result is always
    /// true.
    /// </summary>
    private bool GetSubStringsLand(string input, string start, string end)
    {
        Regex regex = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        MatchCollection matches = regex.Matches(input);
        foreach (Match item in matches)
        {
            landTempIds.Add(item.Groups[1].Value);
        }
        return true;
    }

    /// <summary>
    /// Same matching as GetSubStringsLand, filling seaTempIds.
    /// </summary>
    private bool GetSubStringsSea(string input, string start, string end)
    {
        Regex regex = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        MatchCollection matches = regex.Matches(input);
        foreach (Match item in matches)
        {
            seaTempIds.Add(item.Groups[1].Value);
        }
        return true;
    }

    /// <summary>
    /// Same matching as GetSubStringsLand, filling vegIds.
    /// </summary>
    private bool GetSubStringsVeg(string input, string start, string end)
    {
        Regex regex = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        MatchCollection matches = regex.Matches(input);
        foreach (Match item in matches)
        {
            vegIds.Add(item.Groups[1].Value);
        }
        return true;
    }

    /// <summary>
    /// Same matching as GetSubStringsLand, filling chlorIds.
    /// </summary>
    private bool GetSubStringsChlor(string input, string start, string end)
    {
        Regex regex = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        MatchCollection matches = regex.Matches(input);
        foreach (Match item in matches)
        {
            chlorIds.Add(item.Groups[1].Value);
        }
        return true;
    }

    /// <summary>
    /// General form used for dates: it captures each run from start to the first end, turns hyphens
    /// into line breaks as ParseDates does, and appends to the list passed in.
    /// </summary>
    private bool GetSubStrings(string input, string start, string end, List<string> list)
    {
        Regex regex = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        MatchCollection matches = regex.Matches(input);
        foreach (Match item in matches)
        {
            StringBuilder sb = new StringBuilder(item.Groups[1].Value);
            sb.Replace("-", "\n");
            list.Add(sb.ToString());
        }
        return true;
    }
}
