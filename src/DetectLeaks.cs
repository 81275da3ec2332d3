/*
 * Logs how many Unity objects FindObjectsOfType returns for each runtime type, most numerous
 * first, under a separator line, each time Detect is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour {

    // Use this for initialization
	void Start () {
	
	}
	
	void OnDisable () {
        
	}

    public void Detect()
    {
        Object[] firstSnapshot = Object.FindObjectsOfType(typeof(Object));

        Dictionary<string, int> dict = new Dictionary<string, int>();

        foreach (Object obj in firstSnapshot)
        {
            string key = obj.GetType().ToString();
            if (dict.ContainsKey(key)) dict[key] += 1;
            else dict[key] = 1;
        }
        List<KeyValuePair<string, int>> sorted = new List<KeyValuePair<string, int>>(dict);

        sorted.Sort(delegate(KeyValuePair<string, int> firstPair, 
                                             KeyValuePair<string, int> nextPair)
        {
            // The arguments are compared in reverse order, which sorts by descending count;
            // List.Sort is unstable, so types with equal counts have no fixed order.
            return nextPair.Value.CompareTo(firstPair.Value);
        });
        
        Debug.Log("==================================");
        foreach (KeyValuePair<string,int> kV in sorted)
        {
            Debug.Log(kV.Key +": " + kV.Value);
        }
    }
}
