/*
 * Unity component declaring Start and Update, which the engine calls at startup and every frame.
 */
using UnityEngine;

public class ModelViewerCameraPosition : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}
