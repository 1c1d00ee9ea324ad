using UnityEngine;
using UnityEngine.UI;

public class GeneralSimpleUiCS : MonoBehaviour
{
  public RectTransform button;

  void Start()
  {
    Debug.Log("For better examples see the 4.6_Examples folder!");

    if (button == null)
    {
      Debug.LogError("Button not assigned! Create a new button via Hierarchy->Create->UI->Button. Then assign it to the button variable");
      return;
    }

    // Move button

    LeanTween.value(button.gameObject, button.anchoredPosition, new Vector2(200, 100), 1f).setOnUpdate(
        (Vector2 val) => {
          button.anchoredPosition = val;
        }
    );

    // Animate value of Float

    LeanTween.value(gameObject, 1, 0.5f, 1f).setOnUpdate((float volume) => {
      Debug.Log("volume:" + volume);
    });

    // Animate value of Vector3

    LeanTween.value(gameObject, gameObject.transform.position, gameObject.transform.position + new Vector3(0, 1, 0), 1f).setOnUpdate(
        (Vector3 val) => {
          gameObject.transform.position = val;
        }
    );

    // Animate value of Color

    LeanTween.value(gameObject, Color.red, Color.green, 1f).setOnUpdate(
        (Color val) => {
          Image img = button.gameObject.GetComponent(typeof(Image)) as Image;
          img.color = val;
        }
    );

    // *** Preset Unity component animations by using pre-configured shortcuts

    // Move a button to the top right of the screen

    LeanTween.move(button, new Vector3(200, -100, 0f), 1f).setDelay(1f);

    // Rotate a button a full 90 degrees in Z axis

    LeanTween.rotateAround(button, Vector3.forward, 90, 1f).setDelay(2f);

    // Scale button two times its original

    LeanTween.scale(button, button.localScale * 2f, 1f).setDelay(3f);

    // Rotate a button a full 90 degrees in Z axis with an Ease type applied

    LeanTween.rotateAround(button, Vector3.forward, -90, 1f).setDelay(4f).setEase(LeanTweenType.easeInOutElastic);
  }
}
