/*
 * Binds two sliders to the audio manager's music and sound volumes and shows each as a whole
 * percentage. Refresh runs each time the panel is enabled and after each slider change. It rereads
 * both volumes from the manager, so the sliders and labels match the stored values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionUI : MonoBehaviour
{
    [SerializeField] Slider bgmSlider;
    [SerializeField] TextMeshProUGUI bgmText;
    [SerializeField] Slider sfxSlider;
    [SerializeField] TextMeshProUGUI sfxText;

    void OnEnable()
    {
        Refresh();
    }
    void Refresh()
    {
        bgmSlider.value = AudioManager.Inst.MusicVolume;
        // Flooring the scaled value means a volume of 0.456 displays as 45%.
        bgmText.text = (Mathf.FloorToInt(AudioManager.Inst.MusicVolume * 100f)).ToString() + "%";
        sfxSlider.value = AudioManager.Inst.SoundVolume;
        sfxText.text = (Mathf.FloorToInt(AudioManager.Inst.SoundVolume * 100f)).ToString() + "%";
    }

    public void OnBGMSliderValueChanged()
    {
        AudioManager.Inst.MusicVolume = bgmSlider.value;
        Refresh();
    }

    public void OnSFXSliderValueChanged()
    {
        AudioManager.Inst.SoundVolume = sfxSlider.value;
        Refresh();
    }

    public void OnCloseButtonClicked()
    {
        AudioManager.Inst.PlaySFX("Button");
        gameObject.SetActive(false);
    }
}
