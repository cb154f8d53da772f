/*
 * Shows the saved high score on the title screen and checks keys every frame: Space loads the quiz
 * scene, Q quits, and holding T while pressing U clears the saved data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Title : MonoBehaviour
{
    [SerializeField] private Text highScoreText;

    private void Start()
    {
        // A missing "HighScore" key reads as 0.
        highScoreText.text = "ハイスコア:" + PlayerPrefs.GetInt("HighScore", 0).ToString();
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SceneManager.LoadScene("MainQuizScreen");
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            Application.Quit();
        }

        // テスト用ショートカット: T + U でセーブデータをリセット
        if (Input.GetKey(KeyCode.T) && Input.GetKeyDown(KeyCode.U))
        {
            ResetSavedData();
        }
    }

    /// <summary>
    /// ハイスコアと間違えた問題リストをリセットする
    /// </summary>
    private void ResetSavedData()
    {
        PlayerPrefs.DeleteKey("HighScore");
        PlayerPrefs.DeleteKey("IncorrectIndices");
        // Writes the two deletions to storage right away instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
        highScoreText.text = "ハイスコア:0";
        Debug.Log("ハイスコアと間違えた問題リストをリセットしました");
    }
}
