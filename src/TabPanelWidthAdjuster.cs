using UnityEngine;

/// <summary>
/// Keeps the tab panel width and child X offset in step with the screen aspect ratio (width /
/// height), recomputing only when that ratio changes.
/// </summary>
public class TabPanelWidthAdjuster : MonoBehaviour
{
    public RectTransform tabPanel;  // Main Tab Panel
    public RectTransform childObject;  // Child object inside Tab Panel
    private float previousAspectRatio = -1f; // Track aspect ratio changes

    void Start()
    {
        AdjustTabPanelWidth();
        AdjustChildXPosition();
    }

    void Update()
    {
        // Check if aspect ratio has changed
        float currentAspectRatio = (float)Screen.width / Screen.height;
        if (!Mathf.Approximately(currentAspectRatio, previousAspectRatio))
        {
            AdjustChildXPosition();
            AdjustTabPanelWidth();
            previousAspectRatio = currentAspectRatio; // Update stored aspect ratio
        }
    }

    void AdjustTabPanelWidth()
    {
        float aspectRatio = (float)Screen.width / Screen.height;
        // Linear in aspect ratio; at 9:16 (0.5625) this gives about 896.94 * 0.5625 + 2496.47 =
        // 3001.0 units.
        float tabWidth = 896.94f * aspectRatio + 2496.47f;

        // Apply new width
        tabPanel.sizeDelta = new Vector2(tabWidth, tabPanel.sizeDelta.y);
    }

    void AdjustChildXPosition()
    {
        float aspectRatio = (float)Screen.width / Screen.height;
        // At 9:16 this gives about -454.36 * 0.5625 + 469.47 = 213.9, and the offset shrinks as
        // the screen gets wider.
        float childXPosition = -454.36f * aspectRatio + 469.47f;

        // Apply new X position
        childObject.anchoredPosition = new Vector2(childXPosition, childObject.anchoredPosition.y);
    }
}
