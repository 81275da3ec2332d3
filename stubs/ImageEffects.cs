// Stand-in for the engine's image effects (noise and vignetting): plain behaviours, as nothing is
// rendered here.
using UnityEngine;

public class NoiseEffect : MonoBehaviour
{
}

public class Vignetting : MonoBehaviour
{
}
