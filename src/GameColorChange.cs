using UnityEngine;
using UnityEngine.UI;

public class GameColorChange : MonoBehaviour
{
    public void SetActiveSlider(bool isActive)
    {
        GetComponent<Slider>().interactable = isActive;
    }
}
