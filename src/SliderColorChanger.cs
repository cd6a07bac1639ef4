/*
 * Colours a slider's fill image from a gradient asset, evaluated at the slider's value on every
 * change and once in Awake for the starting value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderColorChanger : MonoBehaviour {
    private Image fillImg;
    public GradientSO gradientSO;

    void Awake () {
		Slider slider = GetComponent<Slider> ();
		fillImg = slider.fillRect.GetComponent<Image> ();
		slider.onValueChanged.AddListener (OnValueChanged);
		OnValueChanged (slider.value);
	}

	void OnValueChanged (float _value) {
		fillImg.color = gradientSO.gradient.Evaluate (_value);
	}
}
