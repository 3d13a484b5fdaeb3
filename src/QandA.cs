/*
 * Serializable record of a question, its answers and an int, TheAnswer.
 */
using UnityEngine;

[System.Serializable]
public class QandA
{
    public string Question;
    public string[] Answers;
    public int TheAnswer;
}
