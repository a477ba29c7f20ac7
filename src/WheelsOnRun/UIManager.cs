/*
 * Runs a Unity menu with two customization panels, one for the cockpit and one for the car, and
 * fades between that menu and the in-game view using DOTween. Start caches the models' starting
 * positions. SwitchCustomization slides the visible model and panel out, then slides the other
 * pair in from the first tween's OnComplete and swaps the cameras there. FadeScreen fades an image
 * to opaque, rearranges cameras, panels and sprites while the screen is hidden, then fades back
 * and re-enables the buttons. The flags isInGame, isCarSelecting and gearForward are shared by all
 * of these and flip as soon as a call returns, before its tweens finish.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace WheelsOnRun
{
  public class UIManager : MonoBehaviour
  {
    public Transform cockpitModel;
    public Transform carModel;
    public Transform UICamera;
    public Transform InGameCamera;
    public Transform turnTableCamera;
    public Transform gearModel;

    public RectTransform cockpitPanel;
    public RectTransform carPanel;
    public RectTransform backButton;
    public RectTransform switchButton;
    public RectTransform wheelSprite;
    public RectTransform gearSprite;
    public RectTransform turnTableSprite;

    public TabManager cockpitTab;
    public TabManager carTab;

    /// <summary>
    /// Cached once in Start. Only the X of the cockpit and car positions is read later, as the
    /// target that slides each model back on screen.
    /// </summary>
    Vector3 cockpitOriginalPosition;
    Vector3 cockpitPanelOriginalPosition;
    Vector3 carOriginalPosition;
    Vector3 carPanelOriginalPosition;

    /// <summary>
    /// A panel shows at panelXToPosition. When hidden, the cockpit panel sits at
    /// panelXOriginalPosition and the car panel at its negative, so with a value of 800 they park
    /// at 800 and -800.
    /// </summary>
    public float panelXOriginalPosition;
    public float panelXToPosition;

    /// <summary>
    /// True while the car panel and turntable camera are showing.
    /// </summary>
    public bool isCarSelecting;
    public float switchSpeed;
    public Ease switchEaseType;

    public WobbleCameraMovement wobble;

    public Image fadeImage;
    public float fadeDuration;
    public float fadeInDelay;

    /// <summary>
    /// Starts true, so the first FadeScreen call takes the branch that leaves the game for the
    /// menu.
    /// </summary>
    public bool isInGame = true;
    public bool gearForward = true;

    /// <summary>
    /// Polled every frame from Update. E makes the in-game camera draw only the Default and UI
    /// layers. F sets the mask to 0, so that camera draws nothing.
    /// </summary>
    public void Test2()
    {
      if (Input.GetKeyDown(KeyCode.E))
        InGameCamera.GetComponent<Camera>().cullingMask = LayerMask.GetMask("Default", "UI");

      if (Input.GetKeyDown(KeyCode.F))
        InGameCamera.GetComponent<Camera>().cullingMask = 0;
    }

    void Update()
    {
      Test2();
    }
    /// <summary>
    /// The cockpit is cached in local space and the car in world space, to match the DOLocalMoveX
    /// and DOMoveX tweens that later restore them.
    /// </summary>
    void Start()
    {
      cockpitOriginalPosition = cockpitModel.localPosition;
      cockpitPanelOriginalPosition = cockpitPanel.anchoredPosition;
      carOriginalPosition = carModel.position;
      carPanelOriginalPosition = carPanel.anchoredPosition;
    }

    /// <summary>
    /// The target rotation depends only on gearForward. True tilts the gear to -45 degrees about X,
    /// false returns it to zero. The flag flips right after the tween starts.
    /// </summary>
    public void SwitchGear()
    {
      if (isInGame)
      {
        if (gearForward)
          gearModel.DOLocalRotate(new Vector3(-45f, 0, 0), switchSpeed);

        else
          gearModel.DOLocalRotate(Vector3.zero, switchSpeed);
      }

      else
      {
        if (gearForward)
          gearModel.DOLocalRotate(new Vector3(-45f, 0, 0), switchSpeed);

        else
          gearModel.DOLocalRotate(Vector3.zero, switchSpeed);
      }

      gearForward = !gearForward;
    }

    public void SwitchCustomization()
    {
      // The switch and back buttons stay disabled until the second tween's OnComplete, so a click
      // mid-transition cannot start a second switch or a fade against half-moved panels.
      switchButton.GetComponent<Button>().interactable = false;
      backButton.GetComponent<Button>().interactable = false;
      // Car to cockpit. The car panel must finish leaving before the cameras swap and the cockpit
      // slides in, so the turntable view stays on screen until the car panel is gone.
      if (isCarSelecting)
      {
        wheelSprite.gameObject.SetActive(true);
        gearSprite.gameObject.SetActive(true);
        turnTableSprite.gameObject.SetActive(false);
        carModel.DOMoveX(carOriginalPosition.x, switchSpeed).SetEase(switchEaseType);
        carPanel.DOAnchorPosX(-panelXOriginalPosition, switchSpeed).SetEase(switchEaseType).OnComplete(() =>
        {
          UICamera.gameObject.SetActive(true);
          turnTableCamera.gameObject.SetActive(false);
          cockpitModel.DOLocalMoveX(cockpitOriginalPosition.x, switchSpeed).SetEase(switchEaseType);
          cockpitPanel.DOAnchorPosX(panelXToPosition, switchSpeed).SetEase(switchEaseType).OnComplete(() => {
            switchButton.GetComponent<Button>().interactable = true;
            backButton.GetComponent<Button>().interactable = true;
          });
          wobble.enableWobble = false;
          carTab.ResetTabAlignment();
        });
      }

      else
      {
        wheelSprite.gameObject.SetActive(false);
        gearSprite.gameObject.SetActive(false);
        turnTableSprite.gameObject.SetActive(true);
        // Cockpit to car. The cockpit moves to local X -5 and the car to world X 0, which is its
        // showing position on the turntable.
        cockpitModel.DOLocalMoveX(-5f, switchSpeed).SetEase(switchEaseType);
        cockpitPanel.DOAnchorPosX(panelXOriginalPosition, switchSpeed).SetEase(switchEaseType).OnComplete(() =>
        {
          turnTableCamera.gameObject.SetActive(true);
          UICamera.gameObject.SetActive(false);
          carModel.DOMoveX(0f, switchSpeed).SetEase(switchEaseType);
          carPanel.DOAnchorPosX(panelXToPosition, switchSpeed).SetEase(switchEaseType).OnComplete(() => {
            switchButton.GetComponent<Button>().interactable = true;
            backButton.GetComponent<Button>().interactable = true;
          });
          wobble.enableWobble = true;
          cockpitTab.ResetTabAlignment();
        });
      }

      // Flips at once, while the tweens are still running. The disabled buttons are what block a
      // second call until the transition completes.
      isCarSelecting = !isCarSelecting;
    }

    public void FadeScreen()
    {
      backButton.GetComponent<Button>().interactable = false;
      switchButton.GetComponent<Button>().interactable = false;

      // True means leaving the game for the menu. Everything inside the first OnComplete runs
      // while the fade image is fully opaque.
      if (isInGame)
      {
        fadeImage.DOFade(1f, fadeDuration).OnComplete(() =>
        {
          cockpitPanel.DOAnchorPosX(panelXToPosition, switchSpeed);
          carModel.DOMoveX(carOriginalPosition.x, switchSpeed);
          carPanel.DOAnchorPosX(-panelXOriginalPosition, switchSpeed);
          // A zero duration snaps the buttons off screen. They slide back to X 718.4 only after
          // the fade-out finishes.
          backButton.DOAnchorPosX(-panelXOriginalPosition, 0f);
          switchButton.DOAnchorPosX(-panelXOriginalPosition, 0f); //switchbutton
          UICamera.gameObject.SetActive(true);
          // Depth 1 puts the UI camera above the in-game camera, and a culling mask of 0 stops the
          // in-game camera from drawing any layer.
          UICamera.GetComponent<Camera>().depth = 1f;
          InGameCamera.GetComponent<Camera>().cullingMask = 0;
          InGameCamera.GetComponent<Camera>().depth = 0f;

          gearModel.DOLocalRotate(Vector3.zero, switchSpeed);
          gearForward = true;

          // The wheel and gear sprites sit at Y 150 and 215 in the menu and at -306.5 and -207 in
          // the game branch below.
          wheelSprite.anchoredPosition = new Vector2(wheelSprite.anchoredPosition.x, 150f);
          gearSprite.anchoredPosition = new Vector2(gearSprite.anchoredPosition.x, 215f);
          fadeImage.DOFade(0f, fadeDuration).SetDelay(fadeInDelay).OnComplete(() =>
          {
            InGameCamera.gameObject.SetActive(false);
            backButton.DOAnchorPosX(718.4f, switchSpeed);
            backButton.GetComponent<Button>().interactable = true;
            // The switch button is shown only in the menu. The in-game branch hides it.
            switchButton.gameObject.SetActive(true);
            switchButton.DOAnchorPosX(718.4f, switchSpeed);
            switchButton.GetComponent<Button>().interactable = true;
          });
        });
      }

      else
      {
        fadeImage.DOFade(1f, fadeDuration).OnComplete(() =>
        {
          wobble.enableWobble = false;
          cockpitPanel.DOAnchorPosX(panelXOriginalPosition, switchSpeed);
          carModel.DOMoveX(carOriginalPosition.x, switchSpeed);
          carPanel.DOAnchorPosX(panelXOriginalPosition, switchSpeed);
          backButton.DOAnchorPosX(-panelXOriginalPosition, 0f);
          switchButton.DOAnchorPosX(-panelXOriginalPosition, 0f);

          // The car view may still be open when entering the game. The cockpit state is restored
          // directly and the flag cleared here, because SwitchCustomization is not called.
          if (isCarSelecting)
          {
            wheelSprite.gameObject.SetActive(true);
            gearSprite.gameObject.SetActive(true);
            turnTableSprite.gameObject.SetActive(false);
            cockpitModel.DOLocalMoveX(cockpitOriginalPosition.x, switchSpeed).SetEase(switchEaseType);
            isCarSelecting = false;
          }

          UICamera.GetComponent<Camera>().depth = 0f;
          InGameCamera.gameObject.SetActive(true);
          // The game camera draws only these four layers and is placed above the UI camera by
          // depth.
          InGameCamera.GetComponent<Camera>().cullingMask = LayerMask.GetMask("Default", "LineRenderer", "Vehicle", "Obstacle");
          InGameCamera.GetComponent<Camera>().depth = 1f;
          turnTableCamera.gameObject.SetActive(false);
          gearModel.DOLocalRotate(Vector3.zero, switchSpeed);
          gearForward = true;

          wheelSprite.anchoredPosition = new Vector2(wheelSprite.anchoredPosition.x, -306.5f);
          gearSprite.anchoredPosition = new Vector2(gearSprite.anchoredPosition.x, -207f);
          fadeImage.DOFade(0f, fadeDuration).SetDelay(fadeInDelay).OnComplete(() =>
          {
            // The UI camera is switched off only after the screen is visible again.
            UICamera.gameObject.SetActive(false);
            backButton.DOAnchorPosX(718.4f, switchSpeed);
            backButton.GetComponent<Button>().interactable = true;
            switchButton.gameObject.SetActive(false);
            switchButton.DOAnchorPosX(718.4f, switchSpeed);
            switchButton.GetComponent<Button>().interactable = true;
          });
        });
      }

      // Flips at once. The buttons stay disabled until the fade-back completes.
      isInGame = !isInGame;
    }

    /// <summary>
    /// Fades the image to opaque and never fades it back.
    /// </summary>
    public void TestFader()
    {
      fadeImage.DOFade(1f, fadeDuration);
    }
  }
}
