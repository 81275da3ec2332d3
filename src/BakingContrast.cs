/*
 * Turns the current sensor colour into a baking-contrast score and keeps a running average.
 * TestColor asks the node for a reading. TestColor2 takes nodeScript.curData, scores it, appends
 * the score and refreshes BCUAvg and readingsCount. ClearReadings empties the history.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;


public class BakingContrast : MonoBehaviour {

    NodeGUIScript nodeScript;

    float BCU;
    [NonSerialized]
    public float BCUAvg = 0;
    [NonSerialized]
    public int readingsCount = 0;
    Vector3 nodeColor = new Vector3();

    List<float> averageReadings = new List<float>();
	// Use this for initialization
	void Start () {
        nodeScript = GameObject.Find("Main Camera").GetComponent<NodeGUIScript>();
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void TestColor()
    {
        NodeWrapper.Node.GetChromaReading();
    }

    public void TestColor2()
    {
        // Each channel is multiplied by 255 and rounded, so a channel of 0.5 gives 127.5, which
        // Mathf.Round takes to the even neighbour 128.
        nodeColor = new Vector3(Mathf.Round(nodeScript.curData.r * 255), Mathf.Round(nodeScript.curData.g * 255), Mathf.Round(nodeScript.curData.b * 255));
        BCU = GetBakingContrast(nodeColor.x, nodeColor.y, nodeColor.z);
        averageReadings.Add(BCU);
        // The average covers every reading since the last ClearReadings, rounded to two decimals;
        // the Add above means the list is never empty here.
        BCUAvg = (float)Math.Round(averageReadings.Average(), 2);
        readingsCount = averageReadings.Count();
    }

    float GetBakingContrast(float r, float g, float b)
    {
        Debug.Log("RGB: " + r + ":" + g + ":" + b);

        // The weighted channels are combined as a Euclidean length, not a plain sum, so white
        // (255,255,255) gives a luma of about 170.5, not 255.
        float luma = Mathf.Sqrt(Mathf.Pow(0.299f * r, 2) + Mathf.Pow(0.587f * g, 2) + Mathf.Pow(0.114f * b, 2));
        Debug.Log("LUMA: " + luma);

        float bakingContrast = Utilities.ScaleToRange(luma, 0, 255, 0, 5.25f);
        return bakingContrast;
    }

    public void ClearReadings()
    {
        averageReadings.Clear();
        BCUAvg = 0;
        readingsCount = 0;
    }
}
