/*
 * Orbits a camera around a model behind a UI display. Pointer events record whether the pointer is
 * down and over the box, and dragging under both conditions adds the pointer delta to yaw and
 * pitch. LateUpdate then eases the camera toward that rotation and a clamped distance. Both
 * damping factors multiply a frame time capped at 0.1 s, so a slow frame cannot overshoot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

public class UIModelViewer : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
    public CameraOrbitSettings orbitSettings = new CameraOrbitSettings();
    public RectTransform modelDisplay;

    public Transform cameraTransform;
    public Transform model;

    private float m_orbitX;
    private float m_orbitY;
    private float m_orbitDistance;
    bool isOverBox = false;
    private bool isPointerDown;

    private MGInputManager instance;


    private void OnEnable()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isPointerDown && isOverBox)
        {
            m_orbitX += eventData.delta.x;
            // Horizontal drag turns yaw and vertical drag changes pitch with the sign inverted.
            // One pixel of delta equals one degree in Quaternion.Euler.
            m_orbitY -= eventData.delta.y;
        }
    }

    private void LateUpdate()
    {
        DoOribit();
    }
    
    private void DoOribit()
    {
        if (cameraTransform == null || model == null)
        {
            return;
        }

        orbitSettings.distance = Mathf.Clamp(orbitSettings.distance, orbitSettings.minDistance, orbitSettings.maxDistance);
        // m_orbitDistance starts at 0 and eases toward the target. Example: damping 5 at 0.02 s
        // closes 10% of the gap per frame.
        m_orbitDistance = Mathf.Lerp(m_orbitDistance, orbitSettings.distance, orbitSettings.distanceDamping * Mathf.Clamp(Time.deltaTime, 0, 0.1f));

        // Pitch is clamped here but yaw is not, so yaw can grow without bound.
        m_orbitY = Mathf.Clamp(m_orbitY, orbitSettings.minVerticalAngle, orbitSettings.maxVerticalAngle);

        cameraTransform.rotation = Quaternion.Slerp(cameraTransform.rotation, Quaternion.Euler(m_orbitY, m_orbitX, 0.0f), Mathf.Clamp(Time.deltaTime, 0, 0.1f) * orbitSettings.orbitDamping);
        if (model != null)
        {
            // The camera sits m_orbitDistance back along its own rotated -Z axis from the model.
            cameraTransform.position = model.position + (cameraTransform.rotation * new Vector3(0, 0, -m_orbitDistance));
        }
        else
        {
            cameraTransform.position = model.position;
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        isOverBox = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOverBox = false;
    }
}
