using UnityEngine;

/// <summary>
/// This script can be used to shrink down the viewport that the camera renders into, essentially scaling it down like this is an
/// easy way to support UI of different DPIs (as Unity UI is based on orthogonal camera).
/// The script maintains the same orthogonal size of the camera by taking the relative screen ratio of the corner widget to the screen and
/// multiplying by a base full orthogonal size specified in the fullSize parameter.
///
/// The corner widgets are projected into the source camera's screen space and scaled into 0 - 1 range to form the viewport rect.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    /// <summary>
    /// Camera that dictates what the viewport is relative to when computing rendering screenspace.
    /// Usually your main game camera.
    /// </summary>
    public Camera sourceCamera;

    /// <summary>
    /// Widget which denotes where the TOP LEFT corner of the viewport should be relative to.
    /// </summary>
    public Transform topLeft;

    /// <summary>
    /// Widget which denotes where the BOTTOM RIGHT corner of the viewport should be relative to.
    /// </summary>
    public Transform bottomRight;

    /// <summary>
    /// The ortho size that this viewport should be when the two corner transforms specify a viewport that takes up the whole screen.
    /// </summary>
    public float fullSize = 1f;

    private Camera mCam;

    /// <summary>
    /// Cache camera reference and fall back to the main camera when no source camera is set.
    /// </summary>

    private void Start()
    {
        mCam = camera;

        if (sourceCamera == null)
            sourceCamera = Camera.main;
    }

    /// <summary>
    /// Update the camera's viewport rect using the two transform anchor points provided.
    /// </summary>

    private void LateUpdate()
    {
        // Without both corners the rect and ortho size keep whatever values they last had.
        if (topLeft != null && bottomRight != null)
        {
            // This runs in LateUpdate, so the corner widgets have already moved this frame.
            Vector3 topLeftPoint = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 bottomRightPoint = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Screen y grows upward, so x comes from the top-left corner and y from the
            // bottom-right one. On 1024x768 with corners at (256,576) and (768,192), the rect is
            // (0.25, 0.25, 0.5, 0.5).
            Rect currentRect = new Rect(topLeftPoint.x / Screen.width, bottomRightPoint.y / Screen.height,
                                      (bottomRightPoint.x - topLeftPoint.x) / Screen.width, (topLeftPoint.y - bottomRightPoint.y) / Screen.height);

            // Scaling by rect height keeps world units per pixel equal to a full-screen camera of
            // size fullSize. The rect above gives fullSize * 0.5.
            float orthoSize = fullSize * currentRect.height;

            // Writes happen only on change, so a layout that does not move leaves the camera
            // untouched.
            if (currentRect != mCam.rect)
            {
                mCam.rect = currentRect;
            }

            if (mCam.orthographicSize != orthoSize)
            {
                mCam.orthographicSize = orthoSize;
            }
        }
    }
}
