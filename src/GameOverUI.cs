/*
 * Shows the game-over screen with the run's elapsed time; its buttons play a click sound, then
 * return to the main menu or restart the game.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverUI : MonoBehaviour
{
    public TextMeshProUGUI text;
    void Start()
    {
        float time = GameManager.Instance.elapsedTime;
        // Flooring drops the fraction, so 59.9 seconds shows as 59.
        text.text = "You served tea for " + Mathf.FloorToInt(time) + " seconds!";
    }

    public void OnMainButtonClick()
    {
        AudioManager.Inst.PlaySFX("Button");
        SceneManager.LoadScene("MainMenu");
    }

    public void OnRestartButtonClick()
    {
        AudioManager.Inst.PlaySFX("Button");
        GameManager.Instance.StartGame();
    }
}
