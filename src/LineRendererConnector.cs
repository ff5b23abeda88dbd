// Game component: draws the rope line between the hook and a hanging load, and hides it on request.
using UnityEngine;

/// <summary>
/// Keeps a two-point LineRenderer between startPoint (the load's connection point, this object
/// when not set) and endPoint (the hook). SwitchRenderer shows or hides it.
/// </summary>
public class LineRendererConnector : MonoBehaviour
{
	public LineRenderer lineRenderer;
	public Transform startPoint;
	public Transform endPoint;

	private void Awake()
	{
		if (lineRenderer == null)
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
	}

	public void SwitchRenderer(bool on)
	{
		if (lineRenderer == null)
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
		if (lineRenderer != null)
		{
			lineRenderer.enabled = on;
			if (on)
			{
				UpdateLine();
			}
		}
	}

	private void LateUpdate()
	{
		if (lineRenderer != null && lineRenderer.enabled)
		{
			UpdateLine();
		}
	}

	private void UpdateLine()
	{
		Transform from = startPoint != null ? startPoint : transform;
		Transform to = endPoint != null ? endPoint : from;
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetPosition(0, from.position);
		lineRenderer.SetPosition(1, to.position);
	}
}
