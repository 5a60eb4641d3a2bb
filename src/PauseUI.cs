/*
 * Handles the pause panel's buttons. Resuming, or leaving for the main menu, sets Time.timeScale
 * back to 1. IsOptionUIOn lets other code check whether the options panel is open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseUI : MonoBehaviour
{
    [SerializeField] OptionUI optionUI;
    public bool IsOptionUIOn()
    {
        return optionUI.gameObject.activeInHierarchy;
    }

    public void OnOptionButtonClicked()
    {
        AudioManager.Inst.PlaySFX("Button");

        optionUI.gameObject.SetActive(true);
    }

    public void OnResumeButtonClicked()
    {
        Time.timeScale = 1;

        AudioManager.Inst.PlaySFX("Button");
        gameObject.SetActive(false);
    }

    public void OnMainButtonClicked()
    {
        GameManager.Instance.StopGame();
        // Time.timeScale carries over between scenes, so it is reset before the menu loads.
        Time.timeScale = 1;

        AudioManager.Inst.PlaySFX("Button");
        SceneManager.LoadScene("MainMenu");
    }
}
