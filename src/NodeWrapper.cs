/*
 * Static bridge to native functions linked into the iOS player through "__Internal". Each public
 * method forwards only when the platform is IPhonePlayer and does nothing elsewhere. The two
 * getters allocate a fresh value, let native code fill it by ref and return it, so on other
 * platforms callers receive the unfilled default object.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class NodeWrapper {

	/// <summary>
	/// Holds the extern declarations privately so callers go only through the platform-checked
	/// wrappers below.
	/// </summary>
	public class Node
	{
		//
		// NODE interface for iOS + unity
		//

		[DllImport ("__Internal")]
		private static extern void u_getChromaReading ();

		[DllImport ("__Internal")]
		private static extern void u_sensorsOff ();

		[DllImport ("__Internal")]
		private static extern void u_startFindingDevices ();

		[DllImport ("__Internal")]
		private static extern void u_switchThermSensors (bool isOn);

		[DllImport ("__Internal")]
		private static extern void u_switchKoreSensors (bool isOn);

		[DllImport ("__Internal")]
		private static extern void u_switchClimaSensors (bool isOn);

		[DllImport ("__Internal")]
		private static extern void u_switchOxaSensors (bool isOn);

		/// <summary>
		/// Unlike the other sensor switches, this one takes no on/off argument.
		/// </summary>
		[DllImport ("__Internal")]
		private static extern void u_switchChromaSensors ();

		/// <summary>
		/// Native code writes the discovered device into the passed Peripheral through the ref
		/// parameter.
		/// </summary>
		[DllImport ("__Internal")]
		private static extern void u_getDevices (ref Peripheral _peripheral);

		[DllImport ("__Internal")]
		private static extern void u_connect(string S);

		[DllImport ("__Internal")]
		private static extern void u_getNodeData (ref NodeData _nodeData);


		//
		// FUNCTIONS
		//

		public static void GetChromaReading()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				 u_getChromaReading ();
			}

		}

		/// <summary>
		/// Called on application quit and, while reading, on pause.
		/// </summary>
		public static void SensorsOff()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_sensorsOff ();
			}
		}

		public static void ScanForDevices()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_startFindingDevices ();
			}
		}

		public static void SwitchThermSensors(bool isOn)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_switchThermSensors (isOn);
			}
		}

		public static void SwitchKoreSensors(bool isOn)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_switchKoreSensors (isOn);
			}
		}

		public static void SwitchClimaSensors(bool isOn)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_switchClimaSensors (isOn);
			}
		}

		public static void SwitchOxaSensors(bool isOn)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_switchOxaSensors (isOn);
			}
		}

		public static void SwitchChromaSensors()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_switchChromaSensors ();
			}
		}

		/// <summary>
		/// Returns a new Peripheral on every call; only on the iPhone player is it filled by native
		/// code.
		/// </summary>
		public static Peripheral GetDevices()
		{
			Peripheral _peripheral = new Peripheral();

			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_getDevices (ref _peripheral);
			}

			return _peripheral;
		}

		/// <summary>
		/// The string is handed unchanged to the native connect call.
		/// </summary>
		public static void Connect(string s)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_connect (s);
			}
		}

		/// <summary>
		/// NodeGUIScript calls this every frame while reading, so each frame makes one native call
		/// and allocates one NodeData.
		/// </summary>
		public static NodeData GetNodeData()
		{
			NodeData _nodeData = new NodeData();

			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				u_getNodeData (ref _nodeData);
			}

			return _nodeData;
		}
	}
}
