using UnityEngine;

/// <summary>
/// Turns a model to match device orientation. It uses the gyroscope attitude once gyro input
/// reports enabled, otherwise accelerometer plus compass.
/// </summary>
public class Gyro : MonoBehaviour
{
	private Transform gyrObj;
	private Transform gyrPoint2;
	private Vector3 relativeVect2;
	private bool isGyro;
	private Gyroscope gyro;

    private void Start()
    {
        gyrPoint2 = GameObject.Find("GyrPoint2").transform;
        gyrObj = GameObject.Find("Gyro").transform;
        // The offset is captured once at start. Each frame the point is placed at that offset
        // rotated by the model, taken from the model's position.
        relativeVect2 = gyrPoint2.position - gyrObj.position;
        Input.gyro.enabled = true;
        Input.compensateSensors = true;
    }

    private void Update()
    {
        if (isGyro)
        {
            Quaternion q = gyro.attitude;
            // The sensor's attitude is right-handed; Unity is left-handed.
            gyrObj.rotation = new Quaternion(q.x, q.y, -q.z, -q.w);
        }
        else
        {
            if (!isGyro && Input.gyro.enabled)
            {
                isGyro = true;
                gyro = Input.gyro;
            }
            gyrObj.rotation = Utilities.RealWorldScreenUp(Utilities.GetAccel(), Utilities.GetCompassRaw());
        }
        gyrPoint2.position = gyrObj.position + gyrObj.rotation * relativeVect2;
    }
}
