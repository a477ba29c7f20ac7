using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WheelsOnRun.Tests
{
    public class BuildTests
    {
        [Fact]
        public void TabPanelWidthAdjusterRunsOneFrame()
        {
            Engine.NewScene();
            Screen.SetResolution(1080, 1920, true);
            GameObject menu = new GameObject("Menu", typeof(RectTransform), typeof(TabPanelWidthAdjuster));
            TabPanelWidthAdjuster adjuster = menu.GetComponent<TabPanelWidthAdjuster>();
            adjuster.tabPanel = (RectTransform)menu.transform;
            adjuster.childObject = (RectTransform)new GameObject("Tabs", typeof(RectTransform)).transform;
            Engine.Frame(1f / 60f);
            Assert.Equal(3001.0f, adjuster.tabPanel.sizeDelta.x, 0.05f);
            Assert.Equal(213.9f, adjuster.childObject.anchoredPosition.x, 0.05f);
        }
    }
}
