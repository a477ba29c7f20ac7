/*
 * Runs a tab bar in which clicking a button tweens it larger, recolours it, shows its content
 * panel and sets a label's text, while the previous tab shrinks back and its content is hidden and
 * moved away. When the screen ratio changes, the content panels are laid out again, either as
 * horizontal rows of square cells or as grid heights. The horizontal layout writes
 * switchToInactivePos, which SelectTab and ResetTabAlignment then read. buttonList, tabContents
 * and textsForTabs are indexed in parallel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using DG.Tweening;


namespace WheelsOnRun
{
	public class TabManager : MonoBehaviour
	{
		[Header("Tab Buttons")]
		public List<Button> buttonList;
		public List<RectTransform> tabContents;
		public List<string> textsForTabs;
		public  RectTransform       inventoryText;
		public float tweenSpeed;
		/// <summary>
		/// Overwritten by AdjustHorizontalTabContentAndHolder; deselected content is moved here.
		/// </summary>
		public Vector2 switchToInactivePos;
		public bool horizontalRectContent;
		public bool verticalContent;
		public List<AspectRatioData> aspectRatioList;

		[Header("Tab Colors")]
		public Color selectedColor = Color.green;  
		public Color unselectedColor = Color.white; // Unselected Tab Color

		/// <summary>
		/// While this is -1, SelectTab skips deselection.
		/// </summary>
		private int currentTabIndex = -1; // Start with no tab selected
		private int newTabIndex = -1; // Start with no tab selected
		public Ease easeType = Ease.OutBounce;
		private float currentAspectRatio = 0.45f;
		/// <summary>
		/// The -1 makes the first Update lay out the content again.
		/// </summary>
		private float previousAspectRatio = -1f; 
		private void Start()
		{
			currentAspectRatio = (float)Screen.width / Screen.height;
			if (buttonList.Count > 0)
			{
				SelectTab(0); // Select the first tab by default
				tabContents[0].gameObject.SetActive(true);
			}

			// If both flags are set, only the horizontal layout runs.
			if(horizontalRectContent)
			{
				AdjustHorizontalTabContentAndHolder();
			}
			else if(verticalContent)
			{
				AdjustGridTabHolder();
			}
		}

		void Update()
		{
			currentAspectRatio = (float)Screen.width / Screen.height;
			if (!Mathf.Approximately(currentAspectRatio, previousAspectRatio))
			{
				if(horizontalRectContent)
				{
					AdjustHorizontalTabContentAndHolder();
				}
				else if(verticalContent)
				{
					AdjustGridTabHolder();
				}
				
				previousAspectRatio = currentAspectRatio; // Update stored aspect ratio
			}
		}

		public void ResetTabAlignment()
		{
			tabContents[currentTabIndex].anchoredPosition = switchToInactivePos;
		}
		
		private void AdjustGridTabHolder()
		{

			foreach (RectTransform tab in tabContents)
			{
				float spacing = 0f;

				GridLayoutGroup grid = tab.GetComponent<GridLayoutGroup>();

				if (grid != null)
				{
					spacing = grid.spacing.y;
				}
				else
				{
					continue;
				}

				// cellSize.x is used as the row height.
				float cellSize = grid.cellSize.x;

				// Example: 10 cells with constraintCount 4 gives 3 rows.
				int cellCount = grid.transform.childCount;
				int constraintCount = grid.constraintCount;
				int rows =  Mathf.CeilToInt(cellCount / (float) constraintCount);
				// With cellSize 200, spacing 20, 10 cells and constraintCount 4, there are 3 rows:
				// 220 * 3 + 200 + 40 = 900.
				float totalHeight = (cellSize + spacing) * rows + cellSize + spacing * 2;

				// An x of 0 leaves the width equal to the span of the anchors.
				tab.sizeDelta = new Vector2(0, totalHeight);
				tab.anchoredPosition = Vector2.zero;
			}
		}
		
		private void AdjustHorizontalTabContentAndHolder()
		{
			float maxWidth = 0f; 

			float switchToInactiveTabHeight = CalculateYPosition(currentAspectRatio);

			foreach (RectTransform tab in tabContents)
			{
 				float spacing = 0f;
				float cellWidth = 0f;
                float totalWidth = 0f;
				float tabContentHeight = 0f;

				tabContentHeight = tab.rect.height;

				HorizontalOrVerticalLayoutGroup layout = tab.GetComponent<HorizontalOrVerticalLayoutGroup>();

				if (layout != null)
				{
					spacing = layout.spacing;
				}

				cellWidth = CalculateHorizontalCellDims(currentAspectRatio) + spacing;

				foreach (RectTransform tabChild in tab.transform)
				{
					tabChild.sizeDelta = new Vector2(cellWidth, cellWidth);

					// Only direct grandchildren are resized, not deeper descendants.
					foreach (RectTransform tabChildChild in tabChild.transform)
					{
						tabChildChild.sizeDelta = new Vector2(cellWidth, cellWidth);
					}

					totalWidth += cellWidth + spacing;
				}

				// The 20 adds a margin to the width, and the height is kept from the current rect.
				tab.sizeDelta = new Vector2(totalWidth + 20, tabContentHeight);
				// Each content panel is shifted right by its own total width.
				tab.anchoredPosition = new Vector2(totalWidth, switchToInactiveTabHeight);
				if (totalWidth > maxWidth)
				{
					maxWidth = totalWidth;
				}
			}

			// The widest panel sets the shared position where inactive content is parked.
			switchToInactivePos = new Vector2(maxWidth, switchToInactiveTabHeight);
		}

		private float CalculateHorizontalCellDims(float aspectRatio)
		{
			// The quadratic gives about 550 at 9/16, 700 at 0.45 and 750 at 0.42857.
			return 7465.43f * Mathf.Pow(aspectRatio, 2) - 8892.08f * aspectRatio + 3189.69f;
		}
		
		private float CalculateYPosition(float aspectRatio)
		{
			// Gives 550 at 9/16, 570 at 0.45 and 580 at 0.42857, clamped outside that range.
			if (aspectRatio >= 0.45f)
				return Mathf.Lerp(550f, 570f, Mathf.InverseLerp(9f/16f, 0.45f, aspectRatio));
			else
				return Mathf.Lerp(570f, 580f, Mathf.InverseLerp(0.45f, 0.42857f, aspectRatio));
		}
		
		public void OnTabClicked(Button clickedTab)
		{
			// Find the index of the clicked tab
			newTabIndex = buttonList.IndexOf(clickedTab);
			// IndexOf returns -1 for a button that is not in buttonList, so that click is ignored.
			if (newTabIndex != -1)
			{
				SelectTab(newTabIndex);
			}
		}

		/// <summary>
		/// Clicking the current tab again skips deselection and only replays the selection tweens.
		/// Each button needs a first child for the icon tweens.
		/// </summary>
		private void SelectTab(int tabIndex)
		{
			// Deselect the current tab if it's not the initial state
			if (currentTabIndex != -1 && currentTabIndex != tabIndex)
			{
				// Deselect the current tab
				SetTabColor(buttonList[currentTabIndex], unselectedColor);
				// Deselect Tab Button
				RectTransform tabRect = buttonList[currentTabIndex].GetComponent<RectTransform>();
				// Deselected buttons tween to a height of 300, with the icon at scale 1 and y
				// -110; selected buttons use 400, 1.4 and -140.
				tabRect.DOSizeDelta(new Vector2(tabRect.sizeDelta.x, 300f), 0.3f).SetEase(easeType);
				RectTransform tabChildRect = tabRect.transform.GetChild(0).GetComponent<RectTransform>();
				tabChildRect.DOScale(Vector3.one, 0.3f).SetEase(easeType);
				tabChildRect.DOAnchorPosY(-110f, 0.3f).SetEase(easeType);
				// Deselect Tab Content
				tabContents[currentTabIndex].gameObject.SetActive(false);
				tabContents[currentTabIndex].anchoredPosition = switchToInactivePos;
				
				// Every descendant is shrunk to zero so it grows back when the tab is selected
				// again.
				List<RectTransform> oldChildRects = GetAllChildRects(tabContents[currentTabIndex]);
				
				foreach (RectTransform child in oldChildRects)
				{
					child.DOScale(Vector3.zero, tweenSpeed).SetEase(easeType);
				}
			}
			
			currentTabIndex = tabIndex;
			// Select the new tab and change its color
			SetTabColor(buttonList[currentTabIndex], selectedColor);
			// Select Tab Button
			RectTransform newTabRect = buttonList[currentTabIndex].GetComponent<RectTransform>();
			newTabRect.DOSizeDelta(new Vector2(newTabRect.sizeDelta.x, 400f), 0.3f).SetEase(easeType);
			RectTransform newTabChildRect = newTabRect.transform.GetChild(0).GetComponent<RectTransform>();
			newTabChildRect.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.3f).SetEase(easeType);
			newTabChildRect.DOAnchorPosY(-140f, 0.3f).SetEase(easeType);

			//Choose text for inventoryjuice meter
			TextMeshProUGUI textMeshJuice = inventoryText.GetComponent<TextMeshProUGUI>();
			// textsForTabs needs an entry for every tab index.
			textMeshJuice.text = textsForTabs[currentTabIndex];
			// Select Tab Content
			tabContents[currentTabIndex].gameObject.SetActive(true);

			var childRects = GetAllChildRects(tabContents[currentTabIndex]);
			
			foreach (RectTransform child in childRects)
			{
				child.DOScale(Vector3.one, tweenSpeed).SetEase(easeType);
			}
			
			// Searches this object and its ancestors, so the nearest ScrollRect now scrolls the
			// selected content.
			ScrollRect scrollRect = tabContents[currentTabIndex].gameObject.GetComponentInParent<ScrollRect>();
			
			if(scrollRect != null)
			{
				scrollRect.content = tabContents[currentTabIndex];
			}
		}

		/// <summary>
		/// All five states get the same colour, so the button shows it however it is interacted
		/// with.
		/// </summary>
		private void SetTabColor(Button tab, Color color)
		{
			// Update the button's color
			ColorBlock colors = tab.colors;
			colors.normalColor = color;
			colors.highlightedColor = color;
			colors.pressedColor = color;
			colors.selectedColor = color;
			colors.disabledColor = color;
			tab.colors = colors;
		}

		/// <summary>
		/// Depth-first, each child followed by its descendants, without parentRect itself: A with
		/// children B (which holds C) and D gives B, C, D.
		/// </summary>
		public List<RectTransform> GetAllChildRects(RectTransform parentRect)
		{

			List<RectTransform> childRects = new List<RectTransform>();

			foreach (RectTransform child in parentRect)
			{
				childRects.Add(child);
				childRects.AddRange(GetAllChildRects(child));
			}


			return childRects;
		}

		[Serializable]
		public class AspectRatioData
		{
			public float aspectRatio;
			public float targetWidth;
		}

	}
}
