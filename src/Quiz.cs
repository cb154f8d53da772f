/*
 * Runs a timed typing quiz. Start sets the time limit by mode and loads the saved high score and
 * missed-question indices from PlayerPrefs, then ResetGame loads a question and starts the
 * GameTimer coroutine. While quizing is true, Update collects typed characters into response.
 * Enter starts CheckAnswer, which scores the answer, adds or removes the question's index in the
 * missed set, pauses, and loads the next question. EndGame stops all coroutines, shows the average
 * response time and saves both values. quizing is false both in the pause after a check and after
 * the game ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Quiz : MonoBehaviour
{
    public int startRange = 1;
    /// <summary>
    /// Used only in PracticeMode, as the range passed to GetRandomQuestion.
    /// </summary>
    public int endRange = 2176;
    /// <summary>
    /// Gates typing input; CheckAnswer and EndGame clear it, and LoadNewQuestion sets it again.
    /// </summary>
    private bool quizing = true;
    [SerializeField] private Text questionText;
    [SerializeField] private Text resultText;
    [SerializeField] private Text responseText;
    [SerializeField] private Text firstletterText;
    [SerializeField] private Text timerText;
    [SerializeField] private Text scoreText;
    [SerializeField] private Text highScoreText;
    /// <summary>
    /// EndGame activates this object, and Update uses its active state to tell game over apart from
    /// the pause between questions.
    /// </summary>
    [SerializeField] private GameObject Q;
    private float totalTime = 0;
    private int questionCount = 0;
    /// <summary>
    /// One entry per checked answer; GetAverageResponseTime divides the sum by questionCount.
    /// </summary>
    private List<float> responseTimes = new List<float>();
    private float questionStartTime;
    private float timeRemaining;
    private int currentQuestionIndex;
    private int score = 0, highScore;
    private int correctStreak;
    public QuizMode mode;
    private QuizData quizData;
    private string correctAnswer;
    public string response = "";
    /// <summary>
    /// The set that is saved and loaded; a correct answer removes an index and a wrong one adds it,
    /// in every mode.
    /// </summary>
    private HashSet<int> incorrectIndices = new HashSet<int>();
    /// <summary>
    /// A copy of the set taken in Start; MistakePracticeMode picks from it, so indices removed
    /// during play can still be asked until the next start.
    /// </summary>
    private List<int> incorrectIndicesList = new List<int>();
    /// <summary>
    /// Start always overwrites this: 180 seconds in RankMode, 999999 otherwise.
    /// </summary>
    public float START_TIME = 99990;
    void Start()
    {
        if ((int)mode == (int)QuizMode.RankMode)
        {
            START_TIME = 180f;
        }
        else
        {
            START_TIME = 999999f;
        }
        quizData = GetComponent<QuizData>();
        LoadHighScore(); // スタート時にハイスコアをロード
        LoadIncorrectIndices(); // スタート時に間違えた問題のリストをロード
        // Copied only after loading, because LoadIncorrectIndices may replace the set.
        incorrectIndicesList = new List<int>(incorrectIndices);
        Debug.Log(string.Join(",", incorrectIndices));
        Debug.Log(string.Join(",", incorrectIndicesList));
        ResetGame();
    }

    private void ResetGame()
    {
        // GameTimer counts this down by one each second.
        timeRemaining = START_TIME;
        score = 0;
        correctStreak = 0;

        LoadNewQuestion();
        StartCoroutine(GameTimer());
    }

    void Update()
    {
        if (quizing)
        {
            string inputText = Input.inputString;
            for (int i = 0; i < inputText.Length; i++)
            {
                char c = inputText[i];

                // char.IsLetter also accepts non-ASCII letters.
                if (char.IsLetter(c)) // 🔠 アルファベットを処理
                {
                    response += c.ToString(); // 直接結合
                }
                else if (c == '\n' || c == '\r')
                {
                    // One check per frame; what follows the Enter is dropped with the response.
                    StartCoroutine(CheckAnswer());
                    break;
                }
                else if (c == '\b' && response.Length > 0) // Backspace
                {
                    response = response.Substring(0, response.Length - 1); // サブストリングで削除
                }
                else if (char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)) // 🔤 その他の入力処理
                {
                    response += c.ToString();
                }
            }
        }
        else
        {
            // Reached in the pause after a check too, so Q goes back only once the game has ended.
            if (Input.GetKeyDown(KeyCode.Q) && Q.activeSelf) //Due to the execution order, it is necessary to process it 
            {
                SceneManager.LoadScene("StartScene");
            }
        }

        // An empty response shows the first letter of the answer as a hint, so correctAnswer must
        // hold at least one character.
        if (response == "")
        {
            firstletterText.text = correctAnswer.Substring(0, 1);
            responseText.text = response;
        }
        else
        {
            firstletterText.text = "";
            responseText.text = response + "|";
        }
        // Ceil rounds up; for example, 179.3 seconds shows as 180s.
        timerText.text = "Time: " + Mathf.Ceil(timeRemaining) + "s";
        scoreText.text = "Score: " + score;
        // 強制終了
        if ((Input.GetKey(KeyCode.Q) && Input.GetKeyDown(KeyCode.P)) || (Input.GetKeyDown(KeyCode.Q) && Input.GetKey(KeyCode.P)))
        {
            EndGame();
        }
    }

    private void LoadNewQuestion()
    {
        if ((int)mode == (int)QuizMode.RankMode)
        {
            var (question, answer, index) = quizData.GetRandomQuestion(0, quizData.quizList.Count); // ランダムな範囲

            questionText.text = question;
            correctAnswer = answer;
            response = "";
            resultText.text = "";
            quizing = true;
            questionStartTime = Time.time; // 回答開始時刻
            currentQuestionIndex = index;
        }
        else if (mode == QuizMode.PracticeMode)
        {
            var (question, answer, index) = quizData.GetRandomQuestion(startRange, endRange); // ランダムな範囲

            questionText.text = question;
            correctAnswer = answer;
            response = "";
            resultText.text = "";
            quizing = true;
            questionStartTime = Time.time; // 回答開始時刻
            currentQuestionIndex = index;
        }
        else if (mode == QuizMode.MistakePracticeMode)
        {
            Debug.Log(Random.Range(0, incorrectIndicesList.Count));
            // With no saved mistakes there is nothing to ask, so the game ends at once.
            if (incorrectIndicesList.Count == 0)
            {
                // Gives Update's Substring(0, 1) a character to read after the game ends.
                correctAnswer = " ";
                EndGame();
                return;
            }
            // The integer Random.Range excludes its maximum, so this picks from 0 to Count - 1.
            int selectedIndex = incorrectIndicesList[Random.Range(0, incorrectIndicesList.Count)];
            var (question, answer, index) = quizData.GetRandomInCorrectQuestion(selectedIndex);
            Debug.Log(question + answer + index);
            questionText.text = question;
            correctAnswer = answer;
            response = "";
            resultText.text = "";
            quizing = true;
            questionStartTime = Time.time;
            currentQuestionIndex = index;
        }
    }

    private IEnumerator CheckAnswer()
    {
        quizing = false;
        // Measured from when LoadNewQuestion showed this question.
        float responseTime = Time.time - questionStartTime;
        responseTimes.Add(responseTime);
        questionCount++;

        // Only the response is trimmed, and case is ignored; for example, " Apple " matches
        // "apple".
        if (response.Trim().ToLower() == correctAnswer.ToLower())
        {
            if ((int)mode == (int)QuizMode.RankMode)
            {
                correctStreak++;
                // For example, a 3rd straight correct answer scores 10 + 2 = 12, a 5th scores 15,
                // and a 10th or later scores 20.
                int bonus = GetStreakBonus(correctStreak);
                score += 10 + bonus;
                resultText.text = "正解！ (+" + (10 + bonus) + "点)";
            }
            else
            {
                resultText.text = "正解！";
            }
            if (incorrectIndices.Contains(currentQuestionIndex))
            {
                incorrectIndices.Remove(currentQuestionIndex);
            }

            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            resultText.text = correctAnswer;
            incorrectIndices.Add(currentQuestionIndex); // 間違えた問題のインデックスを保存

            correctStreak = 0;

            // A wrong answer gets a longer pause, so the correct answer shown in resultText can be
            // read.
            yield return new WaitForSeconds(2.5f);
        }

        // If EndGame runs during the wait, StopAllCoroutines ends this coroutine, so no new
        // question is loaded.
        LoadNewQuestion();
    }

    private int GetStreakBonus(int streak)
    {
        if (streak >= 10) return 10;
        if (streak >= 5) return 5;
        if (streak >= 3) return 2;
        return 0;
    }

    private IEnumerator GameTimer()
    {
        // In RankMode this loops 180 times, about three minutes.
        while (timeRemaining > 0)
        {
            yield return new WaitForSeconds(1);
            timeRemaining--;
        }
        EndGame();
    }

    private void EndGame()
    {
        // Stops GameTimer and any pending CheckAnswer.
        StopAllCoroutines();
        quizing = false;
        // With no answers checked, the average is 0 instead of a division by zero.
        float avgTime = questionCount > 0 ? GetAverageResponseTime() : 0;
        resultText.text = $"Game Over!\nAverage Time: {avgTime:F2}s";
        SaveHighScore(); // ゲーム終了時にハイスコアを保存
        SaveIncorrectIndices(); // 間違えた問題のリストを保存
        Debug.Log("Incorrect Questions: " + string.Join(", ", incorrectIndices));
        Q.SetActive(true);
    }


    private float GetAverageResponseTime()
    {
        float sum = 0;
        foreach (float time in responseTimes) sum += time;
        return sum / questionCount;
    }
    private void LoadHighScore()
    {
        highScore = PlayerPrefs.GetInt("HighScore", 0);
        highScoreText.text = "High Score: " + highScore;
    }

    private void SaveHighScore()
    {
        // Only a higher score is saved, and score rises only in RankMode.
        if (score > highScore)
        {
            highScore = score;
            PlayerPrefs.SetInt("HighScore", highScore);
            PlayerPrefs.Save();
            highScoreText.text = "High Score: " + highScore;
        }
    }
    private void SaveIncorrectIndices()
    {
        int[] indicesArray = incorrectIndices.ToArray();
        // Stored as comma-separated text; for example, {3, 17} becomes "3,17".
        PlayerPrefs.SetString("IncorrectIndices", string.Join(",", indicesArray));
        PlayerPrefs.Save();
    }

    private void LoadIncorrectIndices()
    {
        string savedIndices = PlayerPrefs.GetString("IncorrectIndices", "");
        if (!string.IsNullOrEmpty(savedIndices))
        {
            // int.Parse throws if a saved entry is not an integer.
            incorrectIndices = new HashSet<int>(savedIndices.Split(',').Select(int.Parse));
        }
    }
    /// <summary>
    /// Clears both saved keys, along with the in-memory set, list and high score.
    /// </summary>
    private void ResetSavedData()
    {
        PlayerPrefs.DeleteKey("HighScore");
        PlayerPrefs.DeleteKey("IncorrectIndices");
        PlayerPrefs.Save();
        highScore = 0;
        highScoreText.text = "High Score: 0";
        incorrectIndices.Clear();
        incorrectIndicesList.Clear();
        Debug.Log("ハイスコアと間違えた問題リストをリセットしました");
    }
}
