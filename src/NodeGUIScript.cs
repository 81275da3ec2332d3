/*
 * Tracks a native sensor link through handlers that each take a string message. Discovery appends
 * the device reported by NodeWrapper to peripherals, connect and disconnect toggle isReading, and
 * while isReading is set, Update polls NodeWrapper every frame into curData. A color-data message
 * turns the latest polled r, g, b into a 1x1 texture and hands it to the Munsell or
 * baking-contrast test, chosen by Main.mode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NodeGUIScript : MonoBehaviour
{
	private Peripheral firstDevice = new Peripheral();
	public List<Peripheral> peripherals = new List<Peripheral>();
	public NodeData curData;
	public Texture2D colorTex;

	[NonSerialized]
	public Color color;

	public bool isReading;
	public bool ready;
	public bool motionOn;

	public string oxaALabel;
	public string oxaBLabel;

	public Correlate correlateScript;
	public BakingContrast bakingContrast;

	void Start()
	{
		colorTex = new Texture2D (1, 1);
		color = Color.grey;
	}

	void OnApplicationQuit()
	{
		NodeWrapper.Node.SensorsOff();
	}

	/// <summary>
	/// Pausing switches sensors off only while reading; resuming does not switch them back on and
	/// leaves isReading unchanged.
	/// </summary>
	void OnApplicationPause(bool f)
	{
		if (f) {
			if (isReading) {
				NodeWrapper.Node.SensorsOff ();
			}
		}
	}

	void OnEnable()
	{
	}

	void Update()
	{

		if (isReading) {
			curData = NodeWrapper.Node.GetNodeData ();
		}
	}

	void SetOxaALabel(string msg)
	{
		oxaALabel = msg;
	}

	void SetOxaBLabel(string msg)
	{
		oxaBLabel = msg;
	}

	void DidDiscoverPeripheral(string msg)
	{
		Debug.Log ("Unity fired DidDiscoverPeripheral with msg: " + msg);
		StartCoroutine ("DidDiscoverPeripheral2");
	}

	void Ready(string msg)
	{
		ready = true;
	}

	/// <summary>
	/// Uses curData as last polled in Update, not data carried in msg.
	/// </summary>
	void DidSendColorData(string msg)
	{
		// SENDING CORRELATE DATA
		color = new Color(curData.r, curData.g, curData.b, 1f);
		Texture2D newTex = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		newTex.SetPixel (0, 0, color);
		newTex.Apply ();
		// The previous texture is destroyed before the swap so only one color texture stays alive
		// per message.
		Destroy (colorTex);
		colorTex = newTex;
		if (Main.mode == Main.Mode.Munsell) {
			correlateScript.TestColor2 ();
		}
		if (Main.mode == Main.Mode.BakingContrast) {
			bakingContrast.TestColor2 ();
		}
	}

	// IENUMERATORS

	IEnumerator DidDiscoverPeripheral2()
	{
		firstDevice = NodeWrapper.Node.GetDevices ();
		// Yielding a plain object just waits one frame; each discovery appends again, with no
		// duplicate check, and peripherals[0] always logs the first device found.
		yield return firstDevice;
		peripherals.Add (firstDevice);
		Debug.Log ("first device name: " + firstDevice.name);
		Debug.Log ("peripheral list #1 name: " + peripherals[0].name);
    }

	void DidConnect(string msg)
	{
		isReading = true;
	}

	/// <summary>
	/// Clearing isReading stops Update from polling, so curData keeps its last value.
	/// </summary>
	void DidDisconnect(string msg)
	{
		isReading = false;
		ready = false;
	}

}
