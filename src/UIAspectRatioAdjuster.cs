/*
 * Resizes and repositions a tab menu, its child, a background, a scroll area, an action button and
 * a mask's padding to fit the screen's width-to-height ratio. Update measures the ratio every
 * frame and reruns AdjustUIForAspectRatio only when it changes; that method reads every value from
 * CalculateLinearValue using the same three ratio anchors.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAspectRatioAdjuster : MonoBehaviour
{
    [Header("UI Elements")]
    public RectTransform tapMenu;  // Tab Menu RectTransform
    public RectTransform tabChildObject;  // Child object inside TabMenu
    public RectTransform backgroundImage;  // Background Image RectTransform
    public RectTransform scrollRect;  // Scroll Rect RectTransform
    public RectTransform actionButton; // Action Button RectTransform
    public RectMask2D rectMask;

    /// <summary>
    /// Stays -1 until the first Update measures the screen; that Update never matches
    /// previousAspectRatio's -1, so it applies the layout again.
    /// </summary>
    private float currentAspectRatio = -1f;
    private float previousAspectRatio = -1f; // Track aspect ratio changes

    void Start()
    {
        // Adjust the UI elements based on the current aspect ratio
        AdjustUIForAspectRatio();
        // Replaces the padding that AdjustUIForAspectRatio just set, until the first Update sets
        // it again.
        rectMask.padding = new Vector4(10, 5, 3, 19);
    }

    void Update()
    {
        currentAspectRatio = (float)Screen.width / Screen.height;
        if (!Mathf.Approximately(currentAspectRatio, previousAspectRatio))
        {
            AdjustUIForAspectRatio();
            previousAspectRatio = currentAspectRatio; // Update stored aspect ratio
        }
    }

    void AdjustUIForAspectRatio()
    {
        // Set the width of the TabMenu and child object
        tapMenu.sizeDelta = new Vector2(CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, 2750f, 2660f, 2640f), tapMenu.sizeDelta.y);
        tabChildObject.anchoredPosition = new Vector2(CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, 240f, 280f, 290f), tabChildObject.anchoredPosition.y);

        float left = CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, -27.39999f, 19f, 29f);
        float right = CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, -48f, -1f, 9f);
        backgroundImage.offsetMin = new Vector2(left, backgroundImage.offsetMin.y);
        // offsetMax is negated, so a positive right moves the right edge inward: a right of -48
        // gives offsetMax.x of 48.
        backgroundImage.offsetMax = new Vector2(-right, backgroundImage.offsetMax.y);

        // Adjust Scroll Rect vertical position based on aspect ratio
        scrollRect.offsetMin = new Vector2(scrollRect.offsetMin.x, CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, -60f, -300f, -340f));
        
        actionButton.anchoredPosition = new Vector2(actionButton.anchoredPosition.x, CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, 30f, -180f, -200f));

        float leftP = CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, -30f, 16f, 26f);
        float rightP = CalculateLinearValue(currentAspectRatio, 9f / 16f, 0.45f, 0.4286f, -50f, -4f, 6f);

        // RectMask2D padding is ordered left, bottom, right, top, so the -500 extends the mask 500
        // units below the rect.
        rectMask.padding = new Vector4(leftP, -500, rightP, 0);
    }

    /// <summary>
    /// Piecewise linear curve through (ratio1, value1), (ratio2, value2) and (ratio3, value3), with
    /// ratio1 &gt; ratio2 &gt; ratio3. InverseLerp clamps, so ratios outside the range keep the end
    /// values. For example, 0.5 lies 0.556 of the way from 9/16 to 0.45, which gives a tab width of
    /// 2750 - 90 * 0.556 = 2700.
    /// </summary>
    float CalculateLinearValue(float currentRatio, float ratio1, float ratio2, float ratio3, float value1, float value2, float value3)
    {
        if (currentRatio >= ratio2)
            return Mathf.Lerp(value1, value2, Mathf.InverseLerp(ratio1, ratio2, currentRatio));
        else
            return Mathf.Lerp(value2, value3, Mathf.InverseLerp(ratio2, ratio3, currentRatio));
    }
}
