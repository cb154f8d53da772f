/// <summary>
/// Which question set the quiz screen draws from.
/// </summary>
public enum QuizMode
{
    RankMode,      // 全問ランクモード
    PracticeMode,  // 苦手克服モード
    MistakePracticeMode, // 間違えた問題を復習するモード
}
