/*
 * Matches a measured colour to the nearest entry of a Munsell colour table and shows both as
 * one-pixel textures. Start parses munsellTable into controlD and its list copy, control.
 * GetMunsellValue scores a colour against every entry and leaves sortedCorrelations ordered best
 * first. TestColor2 reads nodeScript.curData, runs that match and fills tex1, tex2, munsellColor
 * and munsellValueNumber from the top entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Correlate : MonoBehaviour {

    public TextAsset munsellTable;

    public Texture2D tex1, tex2;

    int curResult;

    NodeGUIScript nodeScript;

    List<KeyValuePair<string,List<float>>> control = new List<KeyValuePair<string,List<float>>>();
    Dictionary<string, List<float>> controlD = new Dictionary<string, List<float>>();
    List<float> testData = new List<float>();
    /// <summary>
    /// Scores keyed by table name; each match overwrites the existing entries rather than clearing
    /// the dictionary.
    /// </summary>
    Dictionary<string, float> correlations = new Dictionary<string, float>();
    List<KeyValuePair<string,float>> sortedCorrelations = new List<KeyValuePair<string,float>>();

    [System.NonSerialized]
    public Color munsellColor = Color.gray;
    [System.NonSerialized]
    public string munsellValueNumber = "0.00 0/0";
    public string munsellValueName = " ";

    public Vector3 nodeColor = new Vector3();
	// Use this for initialization
	void Start () {
        tex1 = new Texture2D(2, 2);
        tex2 = new Texture2D(2, 2);
        nodeScript = GameObject.Find("Main Camera").GetComponent<NodeGUIScript>();
        ReadMunsellTable();
    }

    public void TestColor()
    {
        NodeWrapper.Node.GetChromaReading();
    }

    public void TestColor2()
    {
        // Channels are scaled by 255 and rounded to share the 0–255 scale of the table's RGB
        // values, which are divided back by 255 below.
        nodeColor = new Vector3(Mathf.Round(nodeScript.curData.r * 255), Mathf.Round(nodeScript.curData.g * 255), Mathf.Round(nodeScript.curData.b * 255));
        Debug.Log(nodeColor);
        GetMunsellValue(nodeColor.x, nodeColor.y, nodeColor.z);
        Debug.Log("GetMunsellValue fired");

        // The previous textures are destroyed before being replaced, so repeated readings do not
        // keep creating new textures that stay alive.
        Destroy(tex1);
        tex1 = MakeTexFromColor(new Color(nodeColor.x / 255, nodeColor.y / 255, nodeColor.z / 255, 1));

        

        // Index 0 holds the highest score, the closest colour; this needs the table to have
        // produced at least one entry.
        float r = controlD[sortedCorrelations[0].Key][0];
        float g = controlD[sortedCorrelations[0].Key][1];
        float b = controlD[sortedCorrelations[0].Key][2];

        Color tempColor = new Color(r / 255, g / 255, b / 255, 1);
        Destroy(tex2);
        tex2 = MakeTexFromColor(tempColor);

        munsellColor = tempColor;

        munsellValueNumber = sortedCorrelations[0].Key.ToString();
    }

    Texture2D MakeTexFromColor(Color c)
    {
        Texture2D tempTex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        tempTex.SetPixel(0, 0, c);
        tempTex.Apply();
        return tempTex;
    }

    void ChangeResult()
    {
        curResult++;
        float r = controlD[sortedCorrelations[curResult].Key][0];
        float g = controlD[sortedCorrelations[curResult].Key][1];
        float b = controlD[sortedCorrelations[curResult].Key][2];
    }

	// Update is called once per frame
	void Update () {
        // Space runs a match against the fixed colour (100,40,200); this only updates
        // sortedCorrelations, not the textures or labels.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            GetMunsellValue(100, 40, 200);
        }
	}

    void ReadMunsellTable()
    {
        // Records are separated by '|', and each needs at least six comma-separated fields: three
        // name parts, then R, G and B. For example, 5R,4,14,180,70,80 becomes the key "5R 4/14".
        string[] lines = munsellTable.text.Split(new string[] { "|" }, System.StringSplitOptions.None);
        for (int i = 0; i < lines.Length; i++)
        {

            string[] words = lines[i].Split(new string[] { "," }, System.StringSplitOptions.None);
            string name = words[0] + " " + words[1] + "/" + words[2];
            float r = System.Convert.ToSingle(words[3]);
            float g = System.Convert.ToSingle(words[4]);
            float b = System.Convert.ToSingle(words[5]);
            List<float> tempList = new List<float>();
            tempList.Add(r);
            tempList.Add(g);
            tempList.Add(b);

            // Dictionary.Add throws on a repeated name, so every record must yield a distinct
            // name.
            controlD.Add(name, tempList);
        }
        // control follows the dictionary's enumeration order, and GetMunsellValue walks this list
        // rather than the dictionary.
        control = ToListAOT(controlD);
    }

    List<KeyValuePair<string, List<float>>> ToListAOT(Dictionary<string, List<float>> d)
    {
        var result = new List<KeyValuePair<string, List<float>>>();
        foreach (var pair in d)
        {
            result.Add(pair);
        }
        return result;
    }

    void GetMunsellValue(float r, float g, float b)
    {
        testData.Clear();
        testData.Add(r);
        testData.Add(g);
        testData.Add(b);
        
        for (int i = 0; i < control.Count; i++)
        {
            float correlation = CorrelateData(testData, control[i].Value);
            string name = control[i].Key;
            if (!correlations.ContainsKey(name))
            {
                correlations.Add(name, correlation);
            }
            else correlations[name] = correlation;
        }

        sortedCorrelations = correlations.ToList();

        // Sorting ascending by score and then reversing puts the highest score, the smallest
        // colour distance, at index 0.
        sortedCorrelations.Sort(delegate(KeyValuePair<string, float> firstPair,
                                             KeyValuePair<string, float> nextPair)
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        });
        sortedCorrelations.Reverse();
    }

    /// <summary>
    /// With the offsets left at 0 the score is minus the squared distance over all channels, so the
    /// nearest colour, lightness included, scores highest.
    /// </summary>
    float CorrelateData(List<float> input, List<float> controlSet)
    {
        List<float> xMultY = new List<float>();
        List<float> xSq = new List<float>();
        List<float> ySq = new List<float>();

        List<float> resultList = new List<float>();
        // The sums are recomputed after each channel, and only the last result, covering all
        // channels, is returned. For input (100,40,200) against (100,40,190), that is 2·49,600 −
        // 51,600 − 47,700 = −100.
        for (int i = 0; i < input.Count; i++)
        {
            float x = input[i];
            float xIn = 0;

            float y = controlSet[i];
            float yIn = 0;

            xMultY.Add((x - xIn) * (y - yIn));
            xSq.Add(Mathf.Pow((x - xIn), 2));
            ySq.Add(Mathf.Pow((y - yIn), 2));

            float sumMult = xMultY.Sum();
            float sumSqTest = xSq.Sum();
            float sumSqControl = ySq.Sum();
            float result = 2 * sumMult - sumSqTest - sumSqControl;
            resultList.Add(result);
        }
        float finalResult = resultList.Last();
        return finalResult;
    }
}
