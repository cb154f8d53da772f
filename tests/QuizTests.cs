/*
 * Runs the quiz's title and quiz scenes on the stub engine, typing keys and letting simulated time
 * pass. It then checks what the named Texts show and what PlayerPrefs holds. Quiz's private
 * correctAnswer, read by reflection, lets a test answer right or wrong whatever the question is.
 * Stored data sits in the file in the test's own folder, so a scene opened after Store reads it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuizTests : Scenes
{
    private static Quiz Quiz => Object("Quiz").GetComponent<Quiz>();

    private static T Private<T>(string field)
    {
        return (T)typeof(Quiz).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Quiz);
    }

    private static string Answer => Private<string>("correctAnswer");

    // A few answers hold marks that the typing drops, so the response is set as typing builds it.
    private static void AnswerRight()
    {
        Quiz.response = Answer;
        Press("\r");
    }

    private static void AnswerWrong()
    {
        // Types zzz and Enter in one frame, which the tests take as a wrong answer.
        Press("zzz\r");
    }

    private void Store(int highScore, string mistakes)
    {
        PlayerPrefs.SetInt("HighScore", highScore);
        PlayerPrefs.SetString("IncorrectIndices", mistakes);
        PlayerPrefs.Save();
    }

    [Fact]
    public void TitleShowsTheStoredHighScore()
    {
        Open("StartScene");
        Assert.Equal("ハイスコア:0", Shown("highScoreText"));

        Store(120, "");
        Open("StartScene");
        Assert.Equal("ハイスコア:120", Shown("highScoreText"));
    }

    [Fact]
    public void SpaceOpensTheQuizScreen()
    {
        Open("StartScene");
        Press(" ");
        Assert.NotNull(Object("Quiz"));
        Assert.Null(Object("Title"));
    }

    [Fact]
    public void QQuits()
    {
        Open("StartScene");
        Press("q");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void HoldingTAndPressingUDeletesTheStoredData()
    {
        Store(50, "3");
        Open("StartScene");
        Press("u");
        Wait(1);
        // u went down a second earlier, past the 0.5 s a key counts as held, so pressing t alone
        // must leave the data in place.
        Press("t");
        Assert.Contains("HighScore", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")));

        // u now comes 0.02 s after t, while t still counts as held, so the data is deleted and an
        // empty file is saved.
        Press("u");
        Assert.Equal(-1, PlayerPrefs.GetInt("HighScore", -1));
        Assert.Null(PlayerPrefs.GetString("IncorrectIndices", null));
        Assert.Equal("", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")));
    }

    [Fact]
    public void RankModeHintsTypesChecksAndMovesOn()
    {
        Open("MainQuizScreen");
        Assert.Equal("Time: 180s", Shown("timerText"));
        // Skips to a question whose answer is only letters and spaces, so its first letter and its
        // upper-case form can be checked.
        while (!Answer.All(c => char.IsLetter(c) || c == ' '))
        {
            AnswerWrong();
            Wait(2.6f);
        }
        Assert.Equal(Answer.Substring(0, 1), Shown("firstletterText"));

        // A letter that does not match hides the hint and shows in the response with a | cursor;
        // Backspace brings the hint back.
        Press("x");
        Assert.Equal("", Shown("firstletterText"));
        Assert.Equal("x|", Shown("responseText"));
        Press("\b");
        Assert.Equal(Answer.Substring(0, 1), Shown("firstletterText"));

        // Case and outer spaces are ignored: the answer counts as right and earns +10.
        Press(" " + Answer.ToUpper() + " \r");
        Assert.Equal("正解！ (+10点)", Shown("resultText"));
        Assert.Equal("Score: 10", Shown("scoreText"));
        // The message is still up after 1.25 s and gone by 1.75 s.
        Wait(1.25f);
        Assert.Equal("正解！ (+10点)", Shown("resultText"));
        Wait(0.5f);
        Assert.Equal("", Shown("resultText"));
        Assert.Equal("", Shown("responseText"));
    }

    [Fact]
    public void TheGameEndsAtZeroStoresTheHighScoreAndQGoesBack()
    {
        Open("MainQuizScreen");
        AnswerRight();
        Wait(181);
        Assert.StartsWith("Game Over!\nAverage Time: ", Shown("resultText"));
        Assert.Equal("Time: 0s", Shown("timerText"));
        Assert.Equal("High Score: 10", Shown("highScoreText"));
        Assert.True(Object("Q").activeSelf);

        Press("q");
        // The title loads at the end of the q frame, and its Start, which sets the high score
        // text, runs only on the next frame.
        Press("");
        Assert.Equal("ハイスコア:10", Shown("highScoreText"));
    }

    [Fact]
    public void PracticeModeAsksFromItsRangeWithNoTimeLimitOrScore()
    {
        Open("MainQuizScreen", "mode=PracticeMode", "startRange=5", "endRange=6");
        var quizData = Object("Quiz").GetComponent<QuizData>();
        Assert.Equal(quizData.quizList[5].Item1, Shown("questionText"));

        AnswerRight();
        Assert.Equal("正解！", Shown("resultText"));
        // 200 s would end a timed game, yet none ends here: the score stays 0 and Q stays hidden.
        Wait(200);
        Assert.Equal("Score: 0", Shown("scoreText"));
        Assert.False(Object("Q").activeSelf);
        Assert.Equal(quizData.quizList[5].Item1, Shown("questionText"));
    }

    [Fact]
    public void MistakePracticeAsksTheStoredMistakesAndDropsTheRightOnes()
    {
        Open("MainQuizScreen", "mode=MistakePracticeMode");
        Assert.StartsWith("Game Over!", Shown("resultText"));
        Press("q");
        Assert.NotNull(Object("Title"));

        Store(0, "7");
        Open("MainQuizScreen", "mode=MistakePracticeMode");
        Assert.Equal(Object("Quiz").GetComponent<QuizData>().quizList[7].Item1, Shown("questionText"));

        AnswerRight();
        Wait(2);
        // q and p typed together in one frame end the game; question 7, answered right, is gone
        // from the stored mistakes.
        Press("qp");
        Assert.StartsWith("Game Over!", Shown("resultText"));
        Assert.Equal("", PlayerPrefs.GetString("IncorrectIndices", null));
    }

    [Fact]
    public void TheStreakBonusGrowsInTiers()
    {
        Open("MainQuizScreen");
        var gains = new List<string>();
        for (int i = 0; i < 10; i++)
        {
            AnswerRight();
            gains.Add(Shown("resultText"));
            Wait(1.6f);
        }
        // Ten right answers in a row earn 10, 10, 12, 12, five times 15, then 20: 20 + 24 + 75 +
        // 20 = 139.
        Assert.Equal(new[] { 10, 10, 12, 12, 15, 15, 15, 15, 15, 20 }, gains.ConvertAll(g => int.Parse(g.Split('+', '点')[1])));
        Assert.Equal("Score: 139", Shown("scoreText"));
    }

    [Fact]
    public void AWrongAnswerShowsTheAnswerEndsTheStreakAndIsStored()
    {
        Open("MainQuizScreen");
        for (int i = 0; i < 3; i++)
        {
            AnswerRight();
            Wait(1.6f);
        }
        string answer = Answer;
        int index = Private<int>("currentQuestionIndex");
        AnswerWrong();
        Assert.Equal(answer, Shown("resultText"));
        Wait(2.25f);
        Assert.Equal(answer, Shown("resultText"));
        Wait(0.5f);

        // Three right answers made the next one worth 12, but the wrong answer reset the streak,
        // so this one gives 10 again.
        AnswerRight();
        Assert.Equal("正解！ (+10点)", Shown("resultText"));
        Wait(1.6f);
        Press("qp");
        Assert.Equal(index.ToString(), PlayerPrefs.GetString("IncorrectIndices", null));
    }

    [Fact]
    public void TheHighScoreIsStoredOnlyWhenBeaten()
    {
        Store(1000, "");
        Open("MainQuizScreen");
        AnswerRight();
        Wait(1.6f);
        Press("qp");
        Assert.Equal(1000, PlayerPrefs.GetInt("HighScore", 0));
        Assert.Equal("High Score: 1000", Shown("highScoreText"));
    }

    [Fact]
    public void NoQuestionFollowsTheEndOfTheGame()
    {
        Open("MainQuizScreen");
        Wait(179.5f);
        string question = Shown("questionText");
        AnswerRight();
        Wait(3);
        Assert.StartsWith("Game Over!", Shown("resultText"));
        // An answer given half a second before time runs out brings no new question after the game
        // ends.
        Assert.Equal(question, Shown("questionText"));
    }

    [Fact]
    public void QGoesBackToTheTitleOnlyOnceTheGameHasEnded()
    {
        Open("MainQuizScreen");
        Press("q");
        // Before the game ends, q is typed into the response instead of going back to the title.
        Assert.Equal("q|", Shown("responseText"));
        Press("\r");
        Wait(1);
        Press("q");
        Assert.NotNull(Object("Quiz"));
    }
}
