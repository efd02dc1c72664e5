/*
 * Places a tag and shows its note. Until the left mouse button is held, a circle follows
 * lineLength behind a cursor found on the CameraManager, joined to it by a line. After that the
 * tag stays put, and clicking the circle through the XRCamera opens a panel beside it. The panel
 * shows the object's name and the PlayerPrefs text stored under that name. Clicking anything else
 * hides the panel. Clicking nothing leaves the panel as it is.
 */
using UnityEngine;
using Vallerio.SpaceMaker;
using TMPro;

public class TagBehaviour : MonoBehaviour
{
    [SerializeField] private float lineWidth = 0.003f;
    [SerializeField] private float lineLength = 0.5f;
    [SerializeField] private float contentSpace = 0.3f;
    [SerializeField] private LineRenderer lineRenderer;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private GameObject circleGO;
    [SerializeField] private GameObject tagContentGO;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text descriptionText;
    private Transform cursorTf;
    private bool isPlaced;

    private void Awake()
    {
        // A CameraManager with a cursor must already exist in the scene.
        cursorTf = FindObjectOfType<CameraManager>().cursor.transform;
        // This picks any hue at full saturation, with brightness between 0.5 and 1.
        spriteRenderer.color = Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f);
        tagContentGO.SetActive(false);
    }

    public void Update()
    {
        if (isPlaced == false)
        {
            UpdatePosition();
            DrawLine();
        }
        else
        {
            TagRaycast();
        }

        // This runs after the branch, so on the placing frame the tag is still positioned.
        // TagRaycast begins only on the next frame, where GetMouseButtonDown is already false, so
        // the placing click does not also open the panel. Once set, isPlaced is never reset.
        if (Input.GetMouseButton(0))
        {
            isPlaced = true;
        }
    }

    private void UpdatePosition()
    {
        Vector3 tagForward = QuaternionEx.Forward(cursorTf.transform.rotation) ;
        // The circle sits lineLength (0.5 by default) behind the cursor, opposite its forward
        // direction.
        Vector3 tagPos = cursorTf.transform.position + -tagForward * lineLength;
        circleGO.transform.position = tagPos;
    }

    private void DrawLine()
    {
        lineRenderer.startWidth = lineRenderer.endWidth = lineWidth;

        lineRenderer.SetPosition(0, cursorTf.transform.position);
        lineRenderer.SetPosition(1, circleGO.transform.position);
    }

    public void TagRaycast()
    {
        if (!Input.GetMouseButtonDown(0)) return;
        var cam = GameObject.Find("XRCamera").GetComponent<Camera>();
        // The ray reaches as far as the camera's far clip plane.
        if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, cam.farClipPlane)) 
        { 
            if(hit.transform.gameObject == circleGO)
            {
                // The panel is moved contentSpace units along world +x from the circle.
                tagContentGO.transform.position = circleGO.transform.position + (Vector3.right * contentSpace);
                FillContentPanel();
                tagContentGO.SetActive(true);
            }
            else
            {
                tagContentGO.SetActive(false);
            }
        }
    }

    private void FillContentPanel()
    {
        titleText.text = gameObject.name;
        // This uses the same key that CustomizableTag.Save writes, since it names the tag object
        // after the title and stores the description under that title.
        descriptionText.text = PlayerPrefs.GetString(gameObject.name);
    }
}
