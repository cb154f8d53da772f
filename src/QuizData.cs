/*
 * Returns a quizList entry's two strings plus its index, picked at random within a range or given
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizData : MonoBehaviour {
    [SerializeField]
    Quiz quiz;

    public (string, string, int) GetRandomQuestion(int a, int b) {
        // Integer Random.Range excludes b, so (0, 3) yields 0, 1 or 2.
        var l = UnityEngine.Random.Range(a, b);
        return (quizList[l].Item1, quizList[l].Item2, l);
    }

    public (string, string, int) GetRandomInCorrectQuestion(int random) {
        return (quizList[random].Item1, quizList[random].Item2, random);
    }
}
