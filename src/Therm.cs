/*
 * Every frame recomputes the freezing and boiling points of the chosen element from the Utilities
 * table, adjusted for local pressure. The device reading from NodeGUIScript is used when nonzero,
 * otherwise the weather pressure string, otherwise the standard points. Results are converted to
 * the selected units and rounded to two decimals. It needs NodeGUIScript and Weather on the same
 * GameObject.
 */
using UnityEngine;
using System;

public class Therm : MonoBehaviour {

	/// <summary>
	/// Units cycle 0 for K, 1 for C and 2 for F.
	/// </summary>
	public int curUnits = 0;
	public string units = "K";
	public string curElement;

	public float freezing;
	public float boiling;
	public float displayPress = 0f;

	public string name;
	public float therm;

	public bool pickerOn;

	private NodeGUIScript nodeScript;
	private Weather weatherScript;
	
	// Use this for initialization
	void Start () {
		nodeScript = this.GetComponent<NodeGUIScript> ();
		weatherScript = this.GetComponent<Weather> ();
		curElement = "water";
	}

	// Update is called once per frame
	void Update () {
		UpdateElement (curElement);
	}

	public void TogglePicker()
	{
		pickerOn = !pickerOn;
	}

	public void SwitchUnits()
	{
		curUnits++;
		// Wraps from 2 back to 0.
		if (curUnits > 2) {
			curUnits = 0;
		}
	}

	public void SwitchElements(string e)
	{
		curElement = e;
		pickerOn = false;

	}

	public void UpdateElement(string e)
	{
		// Looks up the name in the element table; an unknown name throws KeyNotFoundException.
		Utilities.nElement element = Utilities.elements [e];
		freezing = element.normalFreezingPointK;
		boiling = element.normalBoilingPointK;

		name = e;

		if (nodeScript.curData.pressure != 0f) {
			// The reading is treated as pascals: dividing by 100 gives hPa, the factor gives mmHg,
			// and dividing by 760 gives atmospheres. For example, 101325 becomes 760 mmHg and a
			// display of 1.0.
			boiling = Utilities.GetBoilingPoint (name, nodeScript.curData.pressure / 100f * .7500638f );
			freezing = Utilities.GetFreezingPoint (name, nodeScript.curData.pressure / 100f * .7500638f);
			displayPress = (float)Math.Round(nodeScript.curData.pressure / 100f * .7500638f / 760f, 4);
		} else if (weatherScript.pressure != string.Empty) {
			// The weather string is parsed with the invariant culture and used without the
			// division by 100. Its display is rounded to two decimals instead of four.
			float tempPress = float.Parse(weatherScript.pressure, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			boiling = Utilities.GetBoilingPoint (name, tempPress * .7500638f);
			freezing = Utilities.GetFreezingPoint (name, tempPress * .7500638f);
			displayPress = (float)Math.Round (tempPress * .7500638f / 760f, 2);
		} else {
			// With no pressure source, the table's standard points stay and the display shows 1
			// atmosphere.
			displayPress = 1f;
		}

		if (curUnits == 1) {
			freezing = Utilities.KtoC (freezing);
			boiling = Utilities.KtoC (boiling);
			units = "C";
		} else if (curUnits == 2) {
			freezing = Utilities.KtoF (freezing);
			boiling = Utilities.KtoF (boiling);
			units = "F";
		} else {
			units = "K";
		}

		// Rounding happens after unit conversion, so it applies in the displayed unit.
		freezing = (float)Math.Round (freezing, 2);
		boiling = (float)Math.Round (boiling, 2);

	}
}
