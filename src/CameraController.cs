/*
 * Moves the scene camera sideways in response to mouse drags and keeps only nearby
 * "Animations"-tagged objects active. Awake picks start and end anchors for the detected aspect
 * ratio and measures the view's world width. Init hides every tagged object and arms the per-frame
 * logic, so Update does nothing until it has been called. While MapController.Instance.isMenu is
 * false, Update turns drag deltas into a clamped x position and raises
 * MapController.Instance.isDrag once the camera has moved. The visibility sweep then runs every
 * frame with the view width plus a margin as its radius.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform m_StartPosition_16x9;
    public Transform m_StartPosition_16x10;
    public Transform m_StartPosition_4x3;
    public Transform m_EndPosition_16x9;
    public Transform m_EndPosition_16x10;
    public Transform m_EndPosition_4x3;

    /// <summary>
    /// Pointer screen position and camera position captured on the frame the button went down;
    /// every later drag frame is measured from this pair, not from the previous frame.
    /// </summary>
    private Vector3 dragOrigin;
    private Vector3 startPosition;
    public float dragSpeed = 2;
    /// <summary>
    /// World-space width of the visible area, e.g. screen edges at x = -8.9 and 8.9 give 17.8; used
    /// both to scale drags and as the visibility radius.
    /// </summary>
    private float width;
    private float m_MinX;
    /// <summary>
    /// Drag bounds; they keep these defaults (0 and 84.22) when no aspect-ratio branch matches or
    /// the matching branch sets nothing.
    /// </summary>
    private float m_MaxX = 84.22f;

    private GameObject[] ArrayOfAllAnimations;
    private List<int> ListOfActiveAnimations;
    /// <summary>
    /// Extra world units added to half the view width, so objects turn on slightly before they
    /// scroll into view.
    /// </summary>
    private float border = 3;
    private bool isInit;

    private void Awake()
    {
        // Runs before the width measurement, so the width is taken after the camera has been moved
        // to its start anchor.
        ScreenResolution();
        width = -Camera.main.ScreenToWorldPoint(Vector3.zero).x + Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
    }

    public void Init()
    {
        // Only objects active at this moment are found, and their array indices become the ids
        // stored in ListOfActiveAnimations.
        ArrayOfAllAnimations = GameObject.FindGameObjectsWithTag("Animations");
        for (int i = 0; i < ArrayOfAllAnimations.Length; i++)
        {
            ArrayOfAllAnimations[i].SetActive(false);
        }
        ListOfActiveAnimations = new List<int>();
        isInit = true;
        // Immediate sweep so objects near the start position appear without waiting for the first
        // Update.
        ChekingDisplayObject();
    }

    private void ScreenResolution()
    {
        // Aspect ratio from the rendering size, e.g. 1920 / 1080 = 1.7778 matches the 16:9 branch;
        // each branch accepts values within 0.01 of its target.
        float currentSceenResolution = 1.0f * Display.main.renderingWidth / Display.main.renderingHeight;
        if (Mathf.Abs(currentSceenResolution - 1.3333334f) < 0.01f)
        {
            ConfiguretionFor4x3();
        }
        else if (Mathf.Abs(currentSceenResolution - 1.7777778f) < 0.01f)
        {
            ConfiguretionFor16x9();
        }
        else if (Mathf.Abs(currentSceenResolution - 1.6f) < 0.01f)
        {
            ConfiguretionFor16x10();
        }
        else if (Mathf.Abs(currentSceenResolution - 1.6666666f) < 0.01f)
        {
            ConfiguretionFor5x3();
        }
    }

    private void ConfiguretionFor4x3()
    {
        gameObject.transform.position = m_StartPosition_4x3.transform.position;
        m_MinX = m_StartPosition_4x3.transform.position.x;
        m_MaxX = m_EndPosition_4x3.position.x;
    }

    private void ConfiguretionFor16x9()
    {
        gameObject.transform.position = m_StartPosition_16x9.transform.position;
        m_MinX = m_StartPosition_16x9.transform.position.x;
        m_MaxX = m_EndPosition_16x9.position.x;
    }

    private void ConfiguretionFor16x10()
    {
        gameObject.transform.position = m_StartPosition_16x10.transform.position;
        m_MinX = m_StartPosition_16x10.transform.position.x;
        m_MaxX = m_EndPosition_16x10.position.x;
    }

    private void ConfiguretionFor5x3()
    {

    }

    public void SetPosition(float x)
    {
        // Clamps the requested x into [m_MinX, m_MaxX] and keeps the current y and z.
        if (x < m_MinX)
        {
            transform.position = new Vector3(m_MinX, transform.position.y, transform.position.z);
        }
        else if (x > m_MaxX)
        {
            transform.position = new Vector3(m_MaxX, transform.position.y, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(x, transform.position.y, transform.position.z);
        }
    }

    private void Update()
    {
        if (isInit)
        {
            if (!MapController.Instance.isMenu)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    dragOrigin = Input.mousePosition;
                    startPosition = transform.position;
                    // Returning here means the press frame never moves the camera; movement begins
                    // on the next frame.
                    return;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    // Cleared before the held-button check, so the release frame itself still runs
                    // the sweep below.
                    MapController.Instance.isDrag = false;
                }

                if (!Input.GetMouseButton(0)) return;

                // Screen delta becomes a fraction of the viewport times the world width, negated
                // so the scene follows the pointer: dragging a quarter of the screen to the right
                // with width 20 gives move.x = -5.
                Vector3 move = -Camera.main.ScreenToViewportPoint(Input.mousePosition - dragOrigin) * width;
                move.z = -10;
                move.y = 1;

                if (startPosition.x + move.x < m_MinX)
                {
                    // Every drag branch writes y = 1 and z = -10 outright rather than keeping the
                    // transform's own y and z.
                    transform.position = new Vector3(m_MinX, 1, -10);
                }
                else if (startPosition.x + move.x > m_MaxX)
                {
                    transform.position = new Vector3(m_MaxX, 1, -10);
                }
                else
                {
                    transform.position = new Vector3(startPosition.x + move.x, 1, -10);
                }

                // Movement of more than 0.1 world units from the press position counts as a drag;
                // MapController reads isDrag, and it is cleared only on mouse release.
                if (Mathf.Abs(transform.position.x - startPosition.x) > 0.1f)
                {
                    MapController.Instance.isDrag = true;
                }
            }
            ChekingDisplayObject();
        }
    }

    private void ChekingDisplayObject()
    {
        // Walks backwards so RemoveAt(i) never shifts an entry that has not been checked yet.
        for (int i = ListOfActiveAnimations.Count - 1; i >= 0; i--)
        {
            // Distance is taken in x and y only, since both positions are converted to Vector2; an
            // object exactly at the radius is neither hidden nor shown.
            if (Mathf.Abs(Vector2.Distance(ArrayOfAllAnimations[ListOfActiveAnimations[i]].transform.position, transform.position)) > width / 2 + border)
            {
                ArrayOfAllAnimations[ListOfActiveAnimations[i]].SetActive(false);
                ListOfActiveAnimations.RemoveAt(i);
            }
        }
        for (int i = 0; i < ArrayOfAllAnimations.Length; i++)
        {
            // Contains keeps each index from being added twice, so an object already shown is not
            // activated again.
            if (Mathf.Abs(Vector2.Distance(ArrayOfAllAnimations[i].transform.position, transform.position)) < width / 2 + border && !ListOfActiveAnimations.Contains(i))
            {
                ArrayOfAllAnimations[i].SetActive(true);
                ListOfActiveAnimations.Add(i);
            }
        }
    }

}
