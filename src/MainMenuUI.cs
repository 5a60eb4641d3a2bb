/*
 * Drives the main menu. It starts the menu music, and each button plays a click sound before
 * showing the options or credits panel, loading the cutscene scene, or quitting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class MainMenuUI : MonoBehaviour
{
    [SerializeField] GameObject creditUI;
    [SerializeField] OptionUI optionUI;
    void Start()
    {
        AudioManager.Inst.PlayBGM("MainBGM");
        // The credits panel starts hidden each time the menu loads; the credits and close-credits
        // buttons toggle it.
        creditUI.gameObject.SetActive(false);
    }
    public void OnOptionButtonClick()
    {
        AudioManager.Inst.PlaySFX("Button");

        optionUI.gameObject.SetActive(true);
    }

    public void OnPlayButtonClick()
    {
        AudioManager.Inst.PlaySFX("Button");

        SceneManager.LoadScene("Cutscene");
    }

    public void OnCreditsButtonClick()
    {
        AudioManager.Inst.PlaySFX("Button");

        creditUI.gameObject.SetActive(true);
    }

    public void OnExitButtonClick()
    {
        AudioManager.Inst.PlaySFX("Button");

        // Application.Quit does nothing in the editor.
        Application.Quit();
    }

    public void OnCloseCreditButtonClick()
    {
        AudioManager.Inst.PlaySFX("Button");

        creditUI.gameObject.SetActive(false);
    }
}
